using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UziGun spawns a series of bullets when shot is pressed, spreading them between shots.
/// </summary>
public class UziGun : Gun
{
    // many settings are implemented in the unity inspector-values

    private int currentBulletInSerie = 0; // counting how much shots were instantiated in one series

    private bool triggerIsPressed; // trigger is currently pressed
    public bool TriggerPressed
    {
        get { return triggerIsPressed; }
    }

    private bool attacking; // attack is on

    public float seriesLength = 5f;

    private LayerMask mask; // to track the last mask

    public float maxBulletSpread = 0.3f; // maximum spread of bullets (0.0f - forward)
    public int bulletsInSeries = 5;
    public float timeShift = 0.15f;
    private bool shotWaveStarted;
    static int counter;

    private float lastSeriesStart = -1000f;
    private int lastSeriesId = 1000;

    public int LastShotId
    {
        get   { return lastSeriesId;  }
    }

    protected override void Start()
    {
        lastAttackTime = -19999;
        // The upper bound of the int overload of Random.Range is exclusive, so ammoMax itself is
        // never rolled.
        ammoCount = UnityEngine.Random.Range(ammoMin, ammoMax); // generate random ammo count

        // NoAmmo takes precedence over OneShoot when both modifiers are set.
        if (VRModifiers.Instance.NoAmmo)
        {
            ammoCount = 0;
        }
        else if (VRModifiers.Instance.OneShoot)
        {
            ammoCount = bulletsInSeries;
        }
        // startingAmmo divides the spread in ShootUziBullets, which counts it as at least one, so
        // an infinite-ammo Uzi given none still fires straight.
        startingAmmo = ammoCount;
        
    }

    protected override void Update()
    {
        base.Update();
        // if trigger is pressed, start a new series unless one is running
        if (triggerIsPressed )
        {
            if (!shotWaveStarted)
            {
                // The id changes once per trigger press, not once per series, so every bullet of a
                // held trigger shares one id for ReportKill.
                ++lastSeriesId;
                shotWaveStarted = true;
            }
                
            // The attacking flag stops a second coroutine from starting while a series is still
            // running or in its closing pause.
            if ( !attacking)
            {
                attacking = true;
                StartCoroutine(ShootSeries());
            }
        }
    }
    /// <summary>
    ///     Shoots the bullets of a series over time
    /// </summary>
    IEnumerator ShootSeries()
    {
        TimeControl.GetNewSimplifiedTimeShifter(attackTimeShiftDurationAmount.x, attackTimeShiftDurationAmount.y);
        currentBulletInSerie = 0;

        // With <= the loop fires bulletsInSeries + 1 shots, because ShootUziBullets increments the
        // counter before the test; with 5 that gives 6 bullets.
        while (currentBulletInSerie <= bulletsInSeries)
        {
            // A frame that falls inside attackDelay just yields and fires nothing, so attackDelay
            // sets the gap between bullets.
            if (Time.time - lastAttackTime > attackDelay )
            {
                // The test is != 0 rather than > 0, so a negative count keeps firing and keeps
                // falling.
                if (ammoCount != 0)
                {
                    ShootUziBullets();
                    lastAttackTime = Time.time;
                }
                else
                {
                    lastSeriesStart = lastSeriesStart - 10000;
                    break;

                }
            }
            yield return null;
        }

        if (bulletsInSeries == currentBulletInSerie)
        {
            currentBulletInSerie = 0;
        }

        // This short pause after the series keeps attacking true, which delays the next series
        // even while the trigger is held.
        yield return new WaitForSeconds(0.05F);
        attacking = false;
    }

    public override void TriggerRealased()
    {
        shotWaveStarted = false;
        triggerIsPressed = false;
        base.TriggerRealased();
    }

    protected override void Fire(Ray ray, LayerMask mask, Gun weapon = null)
    {
        if (ammoCount > 0)
        {
            currentBulletInSerie = 0;
            lastSeriesStart = Time.time;
        }
        else
        {
            ThrowNoAmmo();
        }

        triggerIsPressed = true;
        this.mask = mask;

        // Fire can be called with zero ammo; the count then becomes 1 for one frame until
        // ShootSeries fires and takes it back to 0.
        ammoCount++; // it will be decreased by called shooting
    }

    private void ShootUziBullets()
    {
        currentBulletInSerie++;

        EvneTiaManager.CURRENT.AlertInRadius(transform.position, 10);

        // Spread grows linearly with the shot index: the first bullet has no offset, and with
        // maxBulletSpread 0.3 and startingAmmo 30 the fifth bullet gets a radius of 4 * 0.3 / 30 =
        // 0.04.
        var randomOffset = UnityEngine.Random.insideUnitCircle * ((currentBulletInSerie - 1) * maxBulletSpread / Mathf.Max(startingAmmo, 1));
        // The offset is added to the world-space x and y of the muzzle direction, so its effect
        // depends on how the gun is facing.
        Vector3 newForward = new Vector3(muzzle.forward.x + randomOffset.x, muzzle.forward.y + randomOffset.y, muzzle.forward.z);
        

        var uziRay = new Ray(muzzle.position, newForward);

        SpawnPooledBullet(uziRay.direction, bulletPrefab, false, this, lastSeriesId);


        // The counter is static, so every UziGun shares one muzzle-flash cadence: one flash for
        // every four bullets across all instances.
        counter %= 4;
        if (counter == 0)
        {
            SpawnMuzzleFlash();
        }
        counter++;

        MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(SFXAttack, null, 1, MonoBehaviourSingleton<AudioManager>.Instance.mixerGunshots, 1, false, false, true, true);

        // This decrement offsets the increment made in Fire.
        ammoCount -= 1;

        Recoil();
    }
}
