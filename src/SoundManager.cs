/*
 * Keeps one persistent sound player for item pickup effects, played when EventManager reports
 * AddedToInventory, and controls global mute. Muting pauses and silences the AudioListener, so it
 * affects every audio source, music included.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private AudioSource source;


    public static SoundManager instance { get; private set; }


    void Awake() {   
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Initialize();
        } else if (instance != this) {
            Destroy(gameObject);
        }   
    }

    void Initialize() {
        source = GetComponent<AudioSource>();
    }


    public void SetMute(bool isMute) {
        AudioListener.pause = isMute;
        AudioListener.volume = isMute ? 0.0f : 1.0f;
    }


    void Start()
    {
        EventManager.instance.gameItemEvents.Subscribe("AddedToInventory", PlayItemPickup);
    }

    /// <summary>
    /// Items without a pickup sound make none. Each pickup replaces whatever clip the shared source
    /// was playing.
    /// </summary>
    private void PlayItemPickup(GameItem item) {
        if (item.pickupSound != null) {
            PlaySound(item.pickupSound.clip, item.pickupSound.volume, item.pickupSound.pitch);
        }
    }
    private void PlaySound(AudioClip clip, float volume, float pitch) {
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
    }
}
