/*
 * Holds inspector references to the headset snap transform and the head collider.
 */
using UnityEngine;

public class VRHeadController : MonoBehaviour
{
    public Transform HeadsetSnap;
    public Collider Collider;
}
