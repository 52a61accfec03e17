using UnityEngine;

/// <summary>
/// A blade held by its grip. Its WeaponCollider is a capsule along its local x axis. While held
/// and swung faster than minSwingSpeed it strikes the enemy parts along that capsule itself, so the
/// punching system leaves a hand that holds it alone. isKnife is handed on to an enemy that picks
/// it up.
/// </summary>
public class MeleePickup : GunPickup
{
    [Header("Melee")]
    public Collider WeaponCollider;
    public bool isKnife;
    public float minSwingSpeed = 1.5f;

    /// <summary>
    /// Unscaled seconds after a strike before the blade strikes again.
    /// </summary>
    public float strikeCooldown = 0.5f;

    private float cooldown;
    private int enemiesMask;

    public override void Awake()
    {
        base.Awake();
        enemiesMask = 1 << LayerMask.NameToLayer("Enemies");
    }

    /// <summary>
    /// How a strike breaks the enemy part it lands on.
    /// </summary>
    protected virtual ShardsChunk.DamageMode StrikeDamage
    {
        get { return ShardsChunk.DamageMode.Cut; }
    }

    public override void Update()
    {
        base.Update();
        if (cooldown > 0f)
        {
            cooldown -= Time.unscaledDeltaTime;
            return;
        }
        if (IsPickedUp && Holder != null && Holder.physics.velocity.magnitude > minSwingSpeed)
        {
            Strike(Holder.physics.velocity);
        }
    }

    /// <summary>
    /// Every living enemy part touching the capsule is struck along the swing.
    /// </summary>
    private void Strike(Vector3 swingVelocity)
    {
        CapsuleCollider blade = (CapsuleCollider)WeaponCollider;
        Transform t = blade.transform;
        Vector3 center = t.TransformPoint(blade.center);
        Vector3 half = t.right * (blade.height * Mathf.Abs(t.lossyScale.x) * 0.5f);
        RaycastHit[] hits = Physics.SphereCastAll(new Ray(center - half, half), blade.radius, half.magnitude * 2f, enemiesMask);
        bool struck = false;
        for (int i = 0; i < hits.Length; i++)
        {
            EvneTiaBodyPart part = hits[i].collider.GetComponent<EvneTiaBodyPart>();
            if (part == null)
            {
                part = CustomEnemyHead.GetBodyPartFromCustomHeadCollider(hits[i].collider.gameObject);
            }
            if (part != null && !part.GetBody().controller.IsDead)
            {
                part.MeleeeAttackReaction(StrikeDamage, swingVelocity.normalized);
                struck = true;
            }
        }
        if (struck)
        {
            cooldown = strikeCooldown;
            TimeControl.GetNewSimplifiedTimeShifter(0.3f, 0.6f);
            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip("Sounds/Source/katana_hit", transform.position);
        }
    }
}
