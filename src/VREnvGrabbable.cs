/*
 * Marks a rigidbody object as grabbable and supplies its pivot and axis: the HingeJoint's anchor
 * and axis when hinged, otherwise its position and up direction.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class VREnvGrabbable : MonoBehaviour
{
    [SerializeField]
    private bool _isHinged;

    public bool IsHinged { get { return _isHinged; } }

    public Vector3 GetPivot()
    {
        return _isHinged ? GetComponent<HingeJoint>().anchor : transform.position;
    }

    public Vector3 GetPivotDirection()
    {
        return _isHinged ? GetComponent<HingeJoint>().axis : transform.up;
    }
}
