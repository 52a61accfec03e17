/*
 * Parents this object to the VR avatar's head and places it at EarOffset in the head's local
 * space.
 */
using UnityEngine;

public class HackerRoomVRPhonePlayerEar : MonoBehaviour
{
    public Vector3 EarOffset = Vector3.zero;

    public void AttachToPlayer()
    {
        transform.SetParent(VrTrackingSystem.Avatar.Head);
        transform.ResetLocalTransform();
        transform.localPosition = EarOffset;
    }
}
