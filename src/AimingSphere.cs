/*
 * Keeps AimTransform on a sphere of Radius around this object, pointing toward Target each frame,
 * and draws that sphere as a green gizmo. Without a Target, AimTransform keeps its last placement.
 */
using UnityEngine;

public class AimingSphere : MonoBehaviour
{
    public Transform AimTransform;

    public Transform Target;

    public PuppetController PuppetController;

    public float Radius = 1.0f;

    public float MaxVerticalAngle = 90f;
    public float MaxHorizontalAngle = 90;

    private Vector3 basePosition = Vector3.zero;

    private void Start ()
    {
        // The world point Radius ahead of this object is assigned as AimTransform's local
        // position.
        basePosition = gameObject.transform.position + gameObject.transform.forward * Radius;
        AimTransform.position = Vector3.zero;
        AimTransform.localPosition = basePosition;
    }

    private void Update ()
    {
        //placing aiming sphere
        if (Target != null)
        {
            var direction = (Target.position - gameObject.transform.position).normalized;
            AimTransform.position = gameObject.transform.position + direction * Radius;
        }
    }

    private void OnDrawGizmos ()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(gameObject.transform.position, Radius);
    }

    /// <summary>
    /// Rotates point about pivot by the given Euler angles, returning the moved point.
    /// </summary>
    public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        var dir = point - pivot; // get point direction relative to pivot
        dir = Quaternion.Euler(angles) * dir; // rotate it
        point = dir + pivot; // calculate rotated point
        return point; // return it
    }
}
