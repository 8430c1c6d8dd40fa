using UnityEngine;

/// <summary>
/// Puts a single item in front of a camera that renders to a texture, for a preview.
/// </summary>
public class PhotoBooth : MonoBehaviour
{
    public Camera camera;
    public GameObject subject;

    public void SetItem(GameItem subjectItem)
    {
        item = subjectItem;
        // Kinematic, so physics does not move the item while it is shown.
        item.body.isKinematic = true;
        item.gameObject.transform.parent = subject.transform;

        // If the body is on the root, the first child of the item's transform becomes the inner
        // object. An item with no children leaves inner null.
        if (item.body.gameObject == item.gameObject)
        {
            foreach (Transform child in item.transform)
            {
                inner = child.gameObject;
                break;
            }
        } else
        {
            inner = item.body.gameObject;
        }
        SetRotationFromItem();
    }

    public void ClearItem()
    {
        item = null;
        inner = null;
    }

    private void SetRotationFromItem()
    {
        GameObject outer = item.gameObject;
        inner.transform.localPosition = item.center;
        inner.transform.localRotation = Quaternion.identity;
        // The outer object moves back by cameraDistance and rotates. The inner object offsets by
        // the center so the item turns around its own center.
        outer.transform.localPosition = new Vector3(0f, 0f, -item.cameraDistance);
        outer.transform.localRotation = Quaternion.Euler(item.cameraAngle);
    }

    public void SetTarget(RenderTexture target)
    {
        camera.targetTexture = target;
    }

    private void Update()
    {
    }

    private GameItem item;
    private GameObject inner;

}
