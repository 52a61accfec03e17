using UnityEngine;

/// <summary>
/// A held weapon that strikes what is in front of it. Its attacking plane is a box attackingPlaneRange
/// deep, attackingPlaneWidth by attackingPlaneHeight across, rolled by attackingPlaneAngle; whatever
/// the plane touches is passed to AttackGameObject.
/// </summary>
public class MeleeWeapon : Weapon
{
    [Header("Melee Weapon")]
    public float attackingPlaneRange = 1f;
    public float attackingPlaneWidth = 0.5f;
    public float attackingPlaneHeight = 0.5f;
    public float attackingPlaneAngle;

    /// <summary>
    /// Direction a strike pushes what it hits.
    /// </summary>
    public virtual Vector3 GetPushDirection()
    {
        return transform.forward;
    }

    /// <summary>
    /// Breaks glass, cuts a living enemy's part, slices a bullet across the plane and shatters a
    /// weapon lying about.
    /// </summary>
    public void AttackGameObject(GameObject target, Vector3 point, GameObject planeGameObject)
    {
        Vector3 push = GetPushDirection();
        BreakGlass glass = target.GetComponent<BreakGlass>();
        if (glass != null)
        {
            glass.Break();
            glass.InitRadialScattering(point, push.normalized * 20f);
        }
        EvneTiaBodyPart part = target.GetComponent<EvneTiaBodyPart>();
        if (part != null && !part.GetBody().controller.IsDead)
        {
            part.MeleeeAttackReaction(ShardsChunk.DamageMode.Cut, push);
            TimeControl.GetNewSimplifiedTimeShifter(attackTimeShiftDurationAmount.x, attackTimeShiftDurationAmount.y);
        }
        Bullet bullet = target.GetComponent<Bullet>();
        if (bullet != null)
        {
            bullet.SliceInHalf(planeGameObject.transform.right);
        }
        GunPickup gunPickup = target.GetComponent<GunPickup>();
        if (gunPickup != null)
        {
            gunPickup.Shatter(false);
        }
    }
}
