/*
 * Holds the data other scripts read for each item: an ItemId, a display name, a physics body, a
 * pickup sound, and the center, angle and distance PhotoBooth uses to frame the item for its
 * camera.
 */
using UnityEngine;

public class GameItem : MonoBehaviour
{
    /// <summary>
    /// None is -1, so real items number from 0. GameOfficial casts these values to and from int.
    /// </summary>
    public enum ItemId
    {
        None = -1,
        BaseballBat,
        PuzzleCube,
        BeachBall,
        SodaCan,
        SodaBottle,
        ToyPlane,
        RedACube,
        GreenBCube,
        YellowCCube,
        Purse,
        DollHouse,
        Gameboy,
        ToyTrain,
        ToySoldier,
        Webcam,
        Backpack,
        RubberDuck,
        Books,
        Lantern,
        Kettle
    }


    public string itemName;
    public ItemId itemId = ItemId.None;
    public Vector3 center;
    public Vector3 cameraAngle;
    public float cameraDistance;
    public Rigidbody body;
    public PickupSound pickupSound;


    /// <summary>
    /// Serializable so that the clip, volume and pitch are saved and edited as one nested group.
    /// </summary>
    [System.Serializable]
    public class PickupSound
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
    }
}
