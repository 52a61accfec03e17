using UnityEngine;

/// <summary>
/// A point that an enemy's IK follows (the arm's aim, the head's look). Each frame it turns around
/// Pivot toward TargetPosition by at most Speed degrees per second, or jumps there in
/// ImmidiateMode. The target is in sight while it lies within MaxAngle of Body's facing on the
/// ground plane; otherwise OnTargetPositionCorrect gets the signed angle, positive to the left,
/// so the owner can turn toward it.
/// </summary>
public class EvneTiaTarget : MonoBehaviour
{
    public Transform pivot;
    public Transform Body;
    public float Speed = 180f;
    public float MaxAngle = 60f;
    public bool ImmidiateMode;
    public Vector3 TargetPosition;
    public bool isTargetInSight;

    public virtual Transform Pivot
    {
        get { return pivot; }
    }

    public bool IsTargetInSight()
    {
        return isTargetInSight;
    }

    protected virtual void OnTargetPositionCorrect(float angle)
    {
    }

    private void LateUpdate()
    {
        Transform p = Pivot;
        if (p == null)
        {
            return;
        }
        Vector3 toTarget = TargetPosition - p.position;
        Vector3 flatTarget = new Vector3(toTarget.x, 0f, toTarget.z);
        Vector3 flatForward = new Vector3(Body.forward.x, 0f, Body.forward.z);
        float angle = Vector3.SignedAngle(flatTarget, flatForward, Vector3.up);
        isTargetInSight = Mathf.Abs(angle) <= MaxAngle;
        if (!isTargetInSight)
        {
            OnTargetPositionCorrect(angle);
        }

        if (ImmidiateMode)
        {
            transform.position = TargetPosition;
            return;
        }
        // The distance to the pivot follows the target's at once; only the direction is turned at
        // Speed, e.g. 1.5 degrees in a 1/60 s frame at 90 degrees per second.
        Vector3 current = transform.position - p.position;
        if (current == Vector3.zero)
        {
            current = toTarget;
        }
        Quaternion turn = Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(current, toTarget), Speed * Time.deltaTime);
        transform.position = p.position + turn * current.normalized * toTarget.magnitude;
    }
}
