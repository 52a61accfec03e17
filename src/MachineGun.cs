/*
 * One fire starts a timed burst. Fire records when the series started, and Update keeps the
 * attacking flag and attack time modifier set for seriesLength seconds, moving lastAttackTime
 * forward each attackDelay while ammo lasts. Attack ignores new input during a series.
 */
using UnityEngine;

public class MachineGun : Gun
{
    public float seriesLength = 0.2f;
    private float lastSeriesStart = -1000f;
    private bool attacking = false;
    private LayerMask mask;
    public float SeriesTimeModifier = 0.2f;

    private static int ShotId = 0;

    public override void ReportKill(int shotId = -1)
    {
    }

    protected override void Update()
    {
        base.Update();

        if (Time.time - lastSeriesStart < seriesLength)
        {
            attackTimeShifter.CurrentTimeModifier = SeriesTimeModifier;
            if (Time.time - lastAttackTime > attackDelay)
            {
                if (ammoCount > 0)
                {
                    lastAttackTime = Time.time;
                }
                else
                {
                    // Moving the start far into the past ends the series on the next check.
                    lastSeriesStart -= 10000;
                }
            }
            attacking = true;
        }
        else
        {
            attacking = false;
            attackTimeShifter.CurrentTimeModifier = 0;
        }
    }

    protected override void Fire(Ray ray, LayerMask mask, Gun weapon = null)
    {
        if (ShotId > 9)
        {
            ShotId = 0;
        }

        if (state != WeaponState.Drawing)
        {
            if (ammoCount > 0)
            {
                lastSeriesStart = Time.time;

                // Sets the last attack 1000 seconds back, so the first delay check in Update
                // passes right away.
                lastAttackTime = Time.time - 1000;
            }
            else if (ammoCount == 0)
            {
                // Drops ammo from 0 to -1, so the first empty fire only clicks, and the next one
                // takes the throw branch.
                ammoCount--;

                lastSeriesStart -= 10000;
                attackTimeShifter.CurrentTimeModifier = 0;
                attacking = false;

                FireNoAmmo();
            }
            else
            {
                attackTimeShifter.CurrentTimeModifier = 0;
                ThrowNoAmmo();
            }
        }
        this.mask = mask;
    }

    public override void Attack(Ray ray, LayerMask mask)
    {
        if (state != WeaponState.Thrown && !attacking)
        {
            lastAttackTime = Time.time;
            requiresReclick = false;

            SpeedupWeaponDraw();
            TimeControl.GetNewSimplifiedTimeShifter(attackTimeShiftDurationAmount.x, attackTimeShiftDurationAmount.y);
            if (!MonoBehaviourSingleton<GameplayModifiers>.Instance.NoShooting)
            {
                Fire(ray, mask, this);
                AnalProbe.ActionListBuilder.Append("3");
            }
            else
            {
                Throw();
            }
        }
    }

    protected override void SpeedupWeaponDraw()
    {
        // Sets the draw time scale to 9.
        weaponDrawTimescale = 9;
    }
}
