/*
 * Head object that exposes a camera and snaps a free headset to itself while one stays inside its
 * trigger.
 */
using DG.Tweening;
using UnityEngine;

public class VrHmdController : MonoBehaviour
{
    public Transform SnapTarget;
    public Transform TeleportTarget;
    [SerializeField] Camera camera;
    public bool IgnoreNextTriggerEnter;

    public Camera Camera { get { return camera; } }

    private void Awake()
    {
        // Uses the assigned camera first, then one on this object, and adds a new one only if
        // neither exists.
        if (camera == null)
        {
            camera = GetComponent<Camera>();
            if (camera == null)
            {
                camera = gameObject.AddComponent<Camera>();
            }
        }
    }

    public void OnTriggerStay(Collider other)
    {
        var headset = other.GetComponent<VRHeadset>();
        // IgnoreNextTriggerEnter blocks snapping until the headset leaves the trigger, where
        // OnTriggerExit clears the flag.
        if (headset != null && headset.Snap == null && !headset.IsPickedUp && !IgnoreNextTriggerEnter)
        {
            headset.OnSnap(this);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        var headset = other.GetComponent<VRHeadset>();
        if (headset != null)
        {
            IgnoreNextTriggerEnter = false;
        }
    }
}
