using UnityEngine;

/// <summary>
/// What a hand holds: one of the pickup kinds seen through one interface. A proxy made for an
/// enemy's weapon pulls the weapon out of the enemy's hand on its first Pickup and from then on
/// stands for the dropped weapon.
/// </summary>
public class PickupProxy
{
    private Pickup pickup;
    private GunPickup gunPickup;
    private MeleePickup meleePickup;
    private SimplePickup simplePickup;
    private VREnemyWeaponGrabProxy enemyWeapon;

    public PickupProxy(GunPickup pickup)
    {
        Wrap(pickup);
    }

    public PickupProxy(MeleePickup pickup)
    {
        Wrap(pickup);
    }

    public PickupProxy(SimplePickup pickup)
    {
        Wrap(pickup);
    }

    public PickupProxy(VREnemyWeaponGrabProxy pickup)
    {
        this.pickup = pickup;
        enemyWeapon = pickup;
    }

    private void Wrap(Pickup target)
    {
        pickup = target;
        gunPickup = target as GunPickup;
        meleePickup = target as MeleePickup;
        simplePickup = target as SimplePickup;
        enemyWeapon = null;
    }

    public Pickup GetPickup()
    {
        return pickup;
    }

    public GameObject GameObject
    {
        get { return pickup.gameObject; }
    }

    public Rigidbody Rigidbody
    {
        get { return pickup.Rigidbody; }
    }

    public SimplePickup PickupObject
    {
        get { return simplePickup; }
    }

    public GunPickup GunPickupObject
    {
        get { return gunPickup; }
    }

    public MeleePickup MeleePickupObject
    {
        get { return meleePickup; }
    }

    public Gun Gun
    {
        get { return gunPickup != null ? gunPickup.Gun : null; }
    }

    public bool IsPickedUp
    {
        get { return pickup.IsPickedUp; }
    }

    /// <summary>
    /// False once the object is destroyed (shattered) or switched off.
    /// </summary>
    public bool IsAlive
    {
        get { return pickup != null && pickup.gameObject.activeInHierarchy; }
    }

    public bool IsEnemyWeapon
    {
        get { return enemyWeapon != null; }
    }

    public bool IsGunPickup
    {
        get { return gunPickup != null; }
    }

    /// <summary>
    /// An object with no rigidbody of its own is moved only by what it hangs on, so it has no throw
    /// to shape: Throw just lets go of it where it is.
    /// </summary>
    public bool IsPhysicPickupObject
    {
        get { return Rigidbody == null; }
    }

    /// <summary>
    /// Only weapons can shatter, and only those not marked unshatterable.
    /// </summary>
    public bool Unshatterable
    {
        get { return gunPickup == null || gunPickup.unshatterable; }
    }

    /// <summary>
    /// For a gun the Gun component comes on, with the ammo the pickup carries when it carries a
    /// count, and the pickup counts as used, so it shatters when thrown against something hard.
    /// </summary>
    public void Pickup(TouchController controller)
    {
        if (enemyWeapon != null)
        {
            Wrap(enemyWeapon.GrabWeapon());
            return;
        }
        if (gunPickup != null)
        {
            gunPickup.used = true;
            gunPickup.IsReserved = false;
            gunPickup.MarkUsedByPlayer(true);
            if (Gun != null)
            {
                if (gunPickup.ammoCount >= 0)
                {
                    Gun.ammoCount = gunPickup.ammoCount;
                }
                Gun.OnWeaponPickup();
            }
        }
        pickup.OnPickup(controller);
    }

    /// <summary>
    /// Lets go of the pickup as it is; the dropping system has already given a body the hand's
    /// velocity. An object without one is only taken off the hand, which shows again.
    /// </summary>
    public void Throw()
    {
        if (IsPhysicPickupObject)
        {
            pickup.transform.SetParent(Folders.Pickups);
            if (pickup.Holder != null)
            {
                pickup.Holder.SetHandVisibility(true);
            }
        }
        Release(true);
    }

    /// <summary>
    /// Takes the pickup out of the hand without a throw: it falls from where it is.
    /// </summary>
    public void Drop()
    {
        pickup.transform.SetParent(pickup is VRHeadset ? null : Folders.Pickups);
        if (Rigidbody != null)
        {
            Rigidbody.isKinematic = false;
            Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        }
        if (pickup.Holder != null)
        {
            pickup.Holder.SetHandVisibility(true);
        }
        Release(false);
    }

    private void Release(bool thrown)
    {
        if (gunPickup != null)
        {
            gunPickup.MarkUsedByPlayer(false);
            if (Gun != null)
            {
                Gun.TriggerRealased();
                Gun.OnWeaponDrop();
                gunPickup.ammoCount = Gun.ammoCount;
            }
            if (thrown && Rigidbody != null)
            {
                gunPickup.SetJustThrownByPlayer(true);
            }
        }
        pickup.OnDrop();
    }

    public void Shatter(bool forceShatter)
    {
        if (gunPickup != null)
        {
            gunPickup.Shatter(forceShatter);
        }
    }

    /// <summary>
    /// The grab proxy of an enemy's weapon has its own highlight, which does not override the
    /// pickup's one, so it is called on its own type.
    /// </summary>
    public void AvailablePickupEffect()
    {
        if (enemyWeapon != null)
        {
            enemyWeapon.AvailablePickupEffectFadeIn();
        }
        else
        {
            pickup.AvailablePickupEffectFadeIn();
        }
    }

    /// <summary>
    /// Fires the held gun along its muzzle.
    /// </summary>
    public void Attack()
    {
        Transform muzzle = Gun.muzzle != null ? Gun.muzzle : Gun.transform;
        Gun.Attack(new Ray(muzzle.position, muzzle.forward), Physics.DefaultRaycastLayers);
    }

    public void TriggerRealased()
    {
        Gun.TriggerRealased();
    }
}
