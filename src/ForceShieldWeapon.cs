/*
 * Gives a weapon a short area push when it attacks. When the weapon is ready, Attack stamps
 * lastAttackTime, starts a time shift and plays the attack sound. For the next ForceAddingDuration
 * seconds, Update calls ForceHit every frame, and ForceHit pushes nearby rigidbodies outward.
 */
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Weapons that allow the blocking of bullets and projectiles.
/// </summary>
public class ForceShieldWeapon : Weapon
{
     private float ForceAddingDuration = 0.2f;

    protected override void Awake ()
    {
        base.Awake();
    }

    public override void Attack(Ray ray, LayerMask mask)
    {
        if (isWeaponReady())
        {
            lastAttackTime = Time.time;
            SpeedupWeaponDraw();
            TimeControl.GetNewSimplifiedTimeShifter(attackTimeShiftDurationAmount.x, attackTimeShiftDurationAmount.y);
            AudioManager.Instance.PlayClip(SFXAttack, GameObject.FindWithTag("Player").transform.position, 1f, AudioManager.Instance.mixerSfxEnvironment, 128, false, false, true, true);
        }
    }

    protected override void Update()
    {
        // ForceHit runs once per frame inside this window, so a higher frame rate means more
        // impulses in total.
        if (Time.time - lastAttackTime < ForceAddingDuration)
            ForceHit();
        base.Update();
    }

    void ForceHit()
    {   
        Collider[] colliders = Physics.OverlapSphere(this.transform.position, 5);
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].GetComponent<Rigidbody>() != null)
            {
                // Each hit is a small impulse with zero upward modifier, centred on the weapon and
                // reaching 15 units, while only colliders within 5 units are gathered.
                colliders[i].GetComponent<Rigidbody>().AddExplosionForce(0.05f, transform.position, 15, 0, ForceMode.Impulse);
            }
        }
    }
}
