using UnityEngine;

/// <summary>
/// Melee weapon (bat, knife, katana) swung by an enemy that attacks from AttackDistance. During
/// the animator's damage window CheckDamage tells whether the blade touches the player's hit
/// sphere.
/// </summary>
public class MeleeWeaponEvneTiaWeapon : EvneTiaWeapon
{
    public float AttackDistance = 1.5f;

    /// <summary>
    /// The blade is this weapon's own colliders; the grab proxy's is left out.
    /// </summary>
    public bool CheckDamage(CustomCollider playerCollider)
    {
        Collider[] colliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].gameObject != GrabCollider && Vector3.Distance(colliders[i].ClosestPoint(playerCollider.Center), playerCollider.Center) <= playerCollider.radius)
            {
                return true;
            }
        }
        return false;
    }
}
