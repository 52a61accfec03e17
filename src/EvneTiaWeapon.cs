using UnityEngine;

/// <summary>
/// Weapon held by an enemy. Alertness (0 lowered, 1 raised and aimed) rises and falls at
/// AlertnessSpeed per second while the controller asks for it; an attack needs full alertness
/// and an elapsed attack delay. Attacks come in series of AttacksInSeries, SeriesDelay apart, then
/// AttackDelay passes before the next series; both delays run WeaponSpeedMultiplier times faster.
/// ShootHappened tells the enemy's animator that an attack is to be shown.
/// </summary>
public class EvneTiaWeapon : MonoBehaviour
{
    public GameObject pickupPrefab;
    public float AttackDelay = 1f;
    public int AttacksInSeries = 1;
    public float SeriesDelay = 0.1f;
    public float AlertnessSpeed = 2f;
    public float DropSpeed = 2f;
    public float WeaponSpeedMultiplier = 1f;
    public bool isKnife;
    public bool ShootHappened;

    [HideInInspector]
    public EvneTiaBodyPart _bodyPart;
    [HideInInspector]
    public GameObject GrabCollider;

    private float alertness;
    private float attackTimer;
    private int attacksInCurrentSeries;
    private int ammoCount = -1;

    public float Alertness
    {
        get { return alertness; }
    }

    /// <summary>
    /// Called by the controller before its OnPickupWeapon listeners run. The weapon keeps the ammo
    /// of the gun pickup it was made from, to hand it back on Drop, and gets a grab proxy when it
    /// can be dropped, so the player can pull it out of the enemy's hand.
    /// </summary>
    public void Setup(Pickup weaponPickup, EvneTiaController controller)
    {
        _bodyPart = controller._animator.RightHand.GetComponentInParent<EvneTiaBodyPart>();
        GunPickup gunPickup = weaponPickup != null ? weaponPickup.GetComponent<GunPickup>() : null;
        ammoCount = gunPickup != null ? gunPickup.ammoCount : -1;
        if (pickupPrefab != null)
        {
            GrabCollider = VREnemyWeaponGrabProxy.CreateProxy(this);
        }
    }

    private void Update()
    {
        attackTimer -= Time.deltaTime * WeaponSpeedMultiplier;
    }

    public void SetWeaponAlertness(bool rising)
    {
        alertness = Mathf.Clamp01(alertness + (rising ? 1f : -1f) * AlertnessSpeed * Time.deltaTime);
    }

    public void ForceMaxWeaponAlertness()
    {
        alertness = 1f;
    }

    public void ForceMinWeaponAlertness()
    {
        alertness = 0f;
    }

    public void SetFullyAlerted()
    {
        ForceMaxWeaponAlertness();
    }

    public bool IsAttackReady()
    {
        return alertness >= 1f && attackTimer <= 0f;
    }

    /// <summary>
    /// Seconds until IsAttackReady, the longer of the remaining delay and the time left to raise
    /// the weapon; 0 when ready.
    /// </summary>
    public float GetTimeToReady()
    {
        return Mathf.Max(0f, attackTimer / WeaponSpeedMultiplier, (1f - alertness) / AlertnessSpeed);
    }

    public bool IsInMiddleOfSeries()
    {
        return attacksInCurrentSeries > 0;
    }

    public void SetAttackReady()
    {
        alertness = 1f;
        attackTimer = 0f;
    }

    /// <summary>
    /// Ends any series and starts the full delay, with up to a tenth of it added so enemies with
    /// equal weapons fall out of step.
    /// </summary>
    public void ResetAttackDelay()
    {
        attacksInCurrentSeries = 0;
        attackTimer = AttackDelay + Random.Range(0f, AttackDelay / 10f);
    }

    /// <summary>
    /// Does nothing until the weapon is ready.
    /// </summary>
    public void Attack(Vector3 target)
    {
        if (!IsAttackReady())
        {
            return;
        }
        ShootHappened = true;
        Fire(target);
        attacksInCurrentSeries++;
        if (attacksInCurrentSeries >= AttacksInSeries)
        {
            ResetAttackDelay();
        }
        else
        {
            attackTimer = SeriesDelay;
        }
    }

    protected virtual void Fire(Vector3 target)
    {
    }

    /// <summary>
    /// Leaves a pickup of this weapon where it is, moving along direction at DropSpeed, owned by
    /// ownerId so the enemy it came from is not hit by it; with ignoreEnemyColliders it also passes
    /// through the given colliders.
    /// </summary>
    public Pickup Drop(Vector3 direction, int ownerId, Collider[] enemyColliders, bool ignoreEnemyColliders)
    {
        GameObject dropped = Instantiate(pickupPrefab, transform.position, transform.rotation);
        GunPickup gunPickup = dropped.GetComponent<GunPickup>();
        if (gunPickup != null)
        {
            gunPickup.OwnerID = ownerId;
            gunPickup.ammoCount = ammoCount;
        }
        if (ignoreEnemyColliders)
        {
            Collider[] droppedColliders = dropped.GetComponentsInChildren<Collider>();
            for (int i = 0; i < droppedColliders.Length; i++)
            {
                for (int j = 0; j < enemyColliders.Length; j++)
                {
                    Physics.IgnoreCollision(droppedColliders[i], enemyColliders[j]);
                }
            }
        }
        Rigidbody rigidbody = dropped.GetComponent<Rigidbody>();
        if (rigidbody != null)
        {
            rigidbody.velocity = direction.normalized * DropSpeed;
        }
        return dropped.GetComponent<Pickup>();
    }

    /// <summary>
    /// A takedown blow on the weapon knocks the enemy holding it off balance, which makes it drop
    /// the weapon.
    /// </summary>
    public void TakeDownReaction(Vector3 pushDirection)
    {
        _bodyPart.GetBody().Stun(pushDirection);
    }
}
