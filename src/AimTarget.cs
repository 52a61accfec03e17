/*
 * Aims toward a target from the animator's muzzle: IsReady and GetAngleBetweenArmAndTarget compare
 * the muzzle-to-target and muzzle-to-this-object directions. Position corrections are turned into
 * animator turns.
 */
using UnityEngine;

public class AimTarget : EvneTiaTarget
{
    public EvneTiaAnimator Animator;

    public override Transform Pivot
    {
        get
        {
            return Animator != null ? Animator.GetMuzzleTransform() : null;
        }
    }

    public bool IsReady()
    {
        if (isTargetInSight)
        {
            // Ready only when the target is in sight and both directions from the muzzle differ by
            // under 5 degrees.
            var tpos = (TargetPosition - Pivot.position).normalized;
            var aimPos = (transform.position - Pivot.position).normalized;
            var angleBetweenAimAndTarget = Vector3.Angle(tpos, aimPos);
            return angleBetweenAimAndTarget < 5f;
        }
        return false;
    }

    protected override void OnTargetPositionCorrect(float angle)
    {
        if (Animator != null)
        {
            // Mathf.Sign returns 1 for zero, so an angle of exactly 0 turns left.
            if (Mathf.Sign(angle) > 0)
            {
                Animator.TurnLeft();
            }
            else
            {
                Animator.TurnRight();
            }
        }
    }

    public float GetAngleBetweenArmAndTarget()
    {
        var tpos = (TargetPosition - Pivot.position).normalized;
        var aimPos = (transform.position - Pivot.position).normalized;
        return Vector3.Angle(tpos, aimPos);
    }
}
