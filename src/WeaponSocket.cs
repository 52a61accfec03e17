/*
 * Holds a weapon under this object and steps an AimIK solver, plus an optional CCDIK left hand, by
 * hand. AttachWeapon activates the socket, parents the weapon, hooks the left-hand solve onto
 * AimIK's post-update, and starts at zero weight. OnDropWeapon starts a fade that Update runs
 * until the weight reaches zero. The fade then unhooks the left hand and fires OnDeactiveIK. The
 * socket is hidden only once both the fade and the gun's detach event are done, whichever comes
 * last.
 */
using RootMotion.FinalIK;
using UnityEngine;

public class WeaponSocket : MonoBehaviour
{
    public AimIK AimIK;
    public WeaponType WeaponType;
    public CCDIK LeftHandIK;

    /// <summary>
    /// This is the grip the left hand reaches for. It is cleared when the drop fade ends, and
    /// LeftHandIKUpdate then holds the last recorded position.
    /// </summary>
    private Transform leftHandTarget;

    public bool dropWeaponIKWeightBlend { get; private set; }
    /// <summary>
    /// Weight removed per second during a drop fade, so a full weight of 1 fades in 0.5 seconds.
    /// </summary>
    private float dropWeaponIKWeightBlendSpeed = 2f;
    public OnDeactiveIKDelegate OnDeactiveIK;
    /// <summary>
    /// True while the dropped gun has not yet raised its detach event, which keeps the socket
    /// active until then.
    /// </summary>
    private bool detachWeaponWait = false;

    private Vector3 prevLeftHandTargetPosition = Vector3.zero;

    public float IKWeight
    {
        get
        {
            return AimIK.GetIKSolver().GetIKPositionWeight();
        }
        set
        {
            // Setting the weight writes both AimIK and, if present, the left-hand CCDIK, keeping
            // them in step; the getter reads AimIK only.
            AimIK.GetIKSolver().SetIKPositionWeight(value);

            if (LeftHandIK != null)
                LeftHandIK.GetIKSolver().SetIKPositionWeight(value);
        }

    }

    public void AttachWeapon(EvneTiaWeapon weapon, Transform leftHandGrip = null)
    {
        gameObject.SetActive(true);
        weapon.transform.SetParent(gameObject.transform);

        if (LeftHandIK != null && leftHandGrip != null)
        {
            LeftHandIK.gameObject.SetActive(true);
            leftHandTarget = leftHandGrip;
            // Hooked to AimIK's post-update, so the left hand is solved each time the aim solver
            // updates.
            AimIK.GetIKSolver().OnPostUpdate += LeftHandIKUpdate;
        }

        // A freshly attached weapon starts with zero IK weight.
        IKWeight = 0f;
    }

    public void OnDropWeapon(Pickup droppedWeapon)
    {
        dropWeaponIKWeightBlend = true;

        if (droppedWeapon != null)
        {
            // Cast to GunPickup so the socket can wait for the gun's detach event before hiding
            // itself.
            GunPickup gunPickup = (GunPickup)droppedWeapon;
            gunPickup.OnDetachEventDelegate += OnDetachWeapon;
            detachWeaponWait = true;
        }
    }

    public void OnDetachWeapon(GunPickup gunPickup)
    {
        // If the fade has already finished, the socket is hidden here; otherwise Update hides it
        // once the weight reaches zero.
        if (!dropWeaponIKWeightBlend)
            gameObject.SetActive(false);

        detachWeaponWait = false;
    }

    public void UpdateIK()
    {
        AimIK.GetIKSolver().DoUpdate = true;
        AimIK.GetIKSolver().Update();
        AimIK.GetIKSolver().DoUpdate = false;
    }



    private void LeftHandIKUpdate()
    {
        if (LeftHandIK != null && leftHandTarget != null)
        {
            LeftHandIK.GetIKSolver().SetIKPosition(leftHandTarget.position);
            LeftHandIK.GetIKSolver().DoUpdate = true;
            LeftHandIK.GetIKSolver().Update();
            LeftHandIK.GetIKSolver().DoUpdate = false;
            prevLeftHandTargetPosition = leftHandTarget.position;
        }
        else if (LeftHandIK != null)
        {
            LeftHandIK.GetIKSolver().SetIKPosition(prevLeftHandTargetPosition);
            LeftHandIK.GetIKSolver().SetIKPositionWeight(IKWeight);
            LeftHandIK.GetIKSolver().DoUpdate = true;
            LeftHandIK.GetIKSolver().Update();
            LeftHandIK.GetIKSolver().DoUpdate = false;
        }
    }

    public void OnKill()
    {
        IKWeight = 0f;
        AimIK.enabled = false;
        if(LeftHandIK != null)
            LeftHandIK.enabled = false;
    }

    public void Update()
    {
        if (dropWeaponIKWeightBlend == true)
        {
            // For example, weight 0.5 at 60 fps drops by about 0.033 a frame and reaches zero
            // after 0.25 seconds.
            float newIKWeightValue = this.IKWeight - Time.deltaTime * dropWeaponIKWeightBlendSpeed;

            // The weight is clamped to exactly zero, then the fade ends and the left hand is
            // unhooked.
            if (newIKWeightValue <= 0f)
            {
                IKWeight = 0f;
                if (!detachWeaponWait)
                    gameObject.SetActive(false);

                dropWeaponIKWeightBlend = false;
                if (LeftHandIK != null)
                {
                    LeftHandIK.gameObject.SetActive(false);
                    leftHandTarget = null;
                    AimIK.GetIKSolver().OnPostUpdate -= LeftHandIKUpdate;
                }

                // Invoked once per completed drop fade, after the socket state has been reset.
                if (OnDeactiveIK != null)
                    OnDeactiveIK();
            }
            else
                IKWeight = newIKWeightValue;
        }
    }
    public delegate void OnDeactiveIKDelegate();

    /// <summary>
    /// Checks run in order, so a weapon matching an earlier type never reaches a later branch;
    /// anything else gives WeaponType.None.
    /// </summary>
    public static WeaponType CheckWeaponType(EvneTiaWeapon weapon)
    {
        WeaponType weaponType = WeaponType.None;
        if (weapon is MachineGunEvneTiaWeapon)
        {
            weaponType = WeaponType.Machinegun;
        }
        else if (weapon is UziEvneTiaWeapon)
        {
            weaponType = WeaponType.Uzi;
        }
        else if (weapon is ShotGunEvneTiaWeapon)
        {
            weaponType = WeaponType.Shotgun;
        }
        else if (weapon is GunEvneTiaWeapon && !(weapon is MachineGunEvneTiaWeapon))
        {
            weaponType = WeaponType.Pistol;
        }
        return weaponType;
    }
}
