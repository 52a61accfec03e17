/*
 * Turns a weapon lying in the world into a pickup that can be highlighted, collected, thrown,
 * shattered, or attached to an enemy. Init moves it onto the pickup layer and folder and adds a
 * child trigger sphere, and GunPickupCollider on that child destroys itself if its parent has no
 * GunPickup. Hover code calls AvailablePickupEffectFadeIn, while Update always fades the highlight
 * out, so the glow lasts only while fade-in keeps being called. Collisions are stored in
 * OnCollisionEnter and handled in LateUpdate, and shatter requests wait for the next FixedUpdate,
 * which breaks the weapon into debris once. AttachToEnemy saves the rigidbody settings in a
 * RigidBodyDefinition and removes the body, and DetachFromEnemy rebuilds it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class GunPickupCollider : MonoBehaviour
{
    public GunPickup pickupScript;

    /// <summary>
    /// Tags the child the same way as the parent, so its trigger reads as a ground gun too.
    /// </summary>
    void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("Pickups");
        gameObject.tag = "GroundGun";

        pickupScript = transform.parent.gameObject.GetComponent<GunPickup>();
        // A trigger without a GunPickup parent has nothing to report to, so the child object
        // removes itself.
        if (pickupScript == null)
        {
            Destroy(gameObject);
            return;
        }

        // The trigger sphere is added only when the object has no collider of its own, and it uses
        // the shared 0.5 radius.
        if (gameObject.GetComponent<Collider>() == null)
        {
            var col = gameObject.AddComponent<SphereCollider>();
            col.radius = GunPickup.colliderRadius;
            col.isTrigger = true;
        }
    }
}

/// <summary>
/// Is the pickup that has an attached Gun script. Contains sound that is started when weapon is shot off the wall,
/// fancy progressive shader when moused overed and the weapon can be picked up while still alive.
/// </summary>
public class GunPickup : Pickup
{
    public Action OnDestroy;

    [SerializeField, Header("VR Pickup")]
    private Transform _attachmentPoint;

    /// <summary>
    /// item that is spawned when shattering the weapon
    /// </summary>
    [Header("Pickup")]
    public GameObject gunPrefab;

    public GameObject enemyGunPrefab;
    public GameObject shatteredInstance;
    public AudioClip SFXPickup;
    public AudioClip SFXPickupUnscaled;
    public AudioClip SFXThrow;
    /// <summary>
    /// Counts up in Update and stops once it reaches pickupDelay.
    /// </summary>
    private float pickupTimer;
    public bool used;
    public bool unshatterable;
    protected bool shattered;

    /// <summary>
    /// hilight effect intesity to be set to material
    /// </summary>
    private float pickupEffectIntensity;

    /// <summary>
    /// signal for updater, that the intensity has been updated
    /// </summary>
    private bool pickupEffectIntensityChanged;

    /// <summary>
    /// prefab to be spawned upon shatter
    /// </summary>
    public GameObject ShatterSoundPrefab;

    /// <summary>
    /// audio prefab to be spawned when flipping the weapon off a wall
    /// </summary>
    public GameObject BounceSoundPrefab;

    public bool unpickableByEnemy;
    public bool destroyOnEnemyPickup;
    public bool stunsOnEnemyCollision;
    public bool isKiller;
    public bool IsGun;
    public bool IsKatana;
    public string Layer = "Pickups";

    private Quaternion lastRotation;
    private Vector3 lastPosition;

    private Renderer[] renderers;
    protected Rigidbody body;

    /// <summary>
    /// for weapons laying on the body
    /// </summary>
    protected bool attachToEnemy;

    public Collider MainCollider;

    /// <summary>
    /// This weapon is attached to a killed enemy, and he will be attempting to shoot this weapon into his hand
    /// </summary>
    public bool IsReserved;

    private float pickupDelay = 0.05f;
    public int ammoCount = -1;

    /// <summary>
    /// time before a pickup can pe shattered with a collision
    /// </summary>
    private float shatterSafeTime = -0.3f;

    public int OwnerID = -1;

    public Vector3 oldVelocity = Vector3.zero;

    /// <summary>
    /// Counts down every frame. JustThrownByPlayer is true only while it is above zero.
    /// </summary>
    private float justThrownByPlayerTime = -1f;

    /// <summary>
    /// add spherical collider that automatically triggers this pickup
    /// </summary>
    protected bool AddSphericalPickupCollider = true;

    public static float colliderRadius = 0.5f;

    public bool deactivateShatteredInstance = true;
    public Vector3 StartPosition;

    public bool shattersOnEnemyHit = true;
    public bool PickedByPlayer;
    public bool UsedByPlayer;
    public bool GrabbedFromAliveEnemy;
    public bool SlicneBullets;

    /// <summary>
    /// should the pickup be attached to Folders.Pickups?
    /// </summary>
    public bool SetPickupParent = true;

    protected virtual void SetParentToFolderPickups()
    {
        if (SetPickupParent)
        {
            transform.SetParent(Folders.Pickups);
        }
    }

    private float pickupFadeInSpeed = 16f;
    private float pickupFadeOutSpeed = 2f;

    private Gun GunScript;
    private MeleeWeapon cachedMelee;

    /// <summary>
    /// Set to 1 by RevertPosition and lowered by one each FixedUpdate, so another revert can happen
    /// only after two physics steps.
    /// </summary>
    private int positionHasBeenRevertedCounter = -1;
    private int MaxParticleCount = 3;
    private int playerLayer;

    public Gun Gun
    {
        get
        {
            return GunScript;
        }
    }

    public MeleeWeapon Melee
    {
        get
        {
            return cachedMelee;
        }
    }

    public Transform AttachmentPoint
    {
        get { return _attachmentPoint; }
    }

    public bool IsInPickupAnimation { get; set; }

    public bool ResetLocalPosition { get; set; }

    /// <summary>
    /// Looked up on enable so HandleCollision can compare layers without a name lookup on each
    /// collision.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        playerLayer = LayerMask.NameToLayer("Player");
    }

    public override void Awake()
    {
        base.Awake();
        GunScript = GetComponent<Gun>();
        cachedMelee = GetComponent<MeleeWeapon>();
        InitSoundsPrefabs();
        ResetLocalPosition = true;
    }

    /// <summary>
    /// Inspector values take priority, and the shared AudioManager prefabs are used only for slots
    /// left empty.
    /// </summary>
    protected virtual void InitSoundsPrefabs()
    {
        if (ShatterSoundPrefab == null)
        {
            ShatterSoundPrefab = AudioManager.AudioClipsGameObjects["Sounds/shatterable_shatter"];
        }
        if (BounceSoundPrefab == null)
        {
            BounceSoundPrefab = AudioManager.AudioClipsGameObjects["Sounds/gun_bounce_off_wall"];
        }
    }

    public bool Initialized { get; protected set; }

    public virtual void Start()
    {
        Init();
    }

    protected virtual int GetPickupLayer()
    {
        return LayerMask.NameToLayer(Layer);
    }

    /// <summary>
    /// Can be called more than once. The Initialized flag lets only the first call run, whether it
    /// comes from Start or from another caller.
    /// </summary>
    public void Init()
    {
        if (Initialized)
            return;

        Initialized = true;

        if (deactivateShatteredInstance)
        {
            if (shatteredInstance != null)
            {
                shatteredInstance.SetActive(false);
            }
        }
        // Weapons held by or attached to enemies keep their current parent. All others move into
        // the shared pickups folder.
        if (!unpickableByEnemy && !attachToEnemy && !GrabbedFromAliveEnemy)
        {
            SetParentToFolderPickups();
        }
        // An attached weapon keeps the layer AttachToEnemy gave it, and can have its local pose
        // zeroed so it sits at the parent's origin.
        if (!attachToEnemy)
        {
            gameObject.layer = GetPickupLayer();
        }
        else if (ResetLocalPosition)
        {
            transform.ResetLocalTransform();
        }
        gameObject.tag = "GroundGun";
        if (AddSphericalPickupCollider)
        {
            // Reuses an existing child trigger, so calling Init on a pooled or prebuilt pickup
            // does not add a second one.
            GunPickupCollider collider = GetComponentInChildren<GunPickupCollider>();
            if (collider == null)
            {
                var go = new GameObject();
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.name = "Collider";
                go.AddComponent<GunPickupCollider>();
            }
        }
        pickupEffectIntensity = 0;
        renderers = GetComponentsInChildren<Renderer>();
        IsReserved = false;
        body = GetComponent<Rigidbody>();
        // Seeds the FixedUpdate snapshot so that a revert before the first physics step returns to
        // the spawn pose.
        StartPosition = transform.position;
        lastPosition = transform.position;
        lastRotation = transform.rotation;

    }

    /// <summary>
    /// Clears the highlight right away instead of fading it. Renderers are fetched here if Init has
    /// not run yet.
    /// </summary>
    public void AvailablePickupEffectReset()
    {
        pickupEffectIntensity = 0f;
        if (renderers == null)
        {
            renderers = GetComponentsInChildren<Renderer>();
        }
        for (int i = 0; i < renderers.Length; i++)
        {
            Renderer r = renderers[i];
            // Renderer.materials gives this renderer's own material instances, so _Focus changes
            // only this weapon and not the shared material.
            for (int j = 0; j < r.materials.Length; j++)
            {
                Material m = r.materials[j];
                m.SetFloat("_Focus", pickupEffectIntensity);
            }
        }
    }

    /// <summary>
    /// PickedByPlayer follows inHand both ways, but UsedByPlayer is only ever set to true here. The
    /// Gun component runs only while the weapon is in hand.
    /// </summary>
    public void MarkUsedByPlayer(bool inHand)
    {
        PickedByPlayer = inHand;
        if (inHand)
        {
            UsedByPlayer = inHand;
        }
        if (GunScript == null)
        {
            GunScript = GetComponent<Gun>();
        }
        if (GunScript != null)
        {
            GunScript.enabled = inHand;
        }
    }

    /// <summary>
    /// Adds 16 per second of unscaled time, so the highlight works during slow motion. At 60 fps
    /// one call adds about 0.27, so it reaches 1 in about four frames.
    /// </summary>
    public override void AvailablePickupEffectFadeIn()
    {
        if (pickupEffectIntensity < 1)
        {
            pickupEffectIntensity += Time.unscaledDeltaTime * pickupFadeInSpeed;
            pickupEffectIntensityChanged = true;
        }
        else
        {
            pickupEffectIntensity = 1f;
            pickupEffectIntensityChanged = false;
        }
    }

    /// <summary>
    /// Takes off 2 per second, so a full highlight fades out in about half a second once fade-in
    /// calls stop.
    /// </summary>
    public void AvailablePickupEffectFadeOut()
    {
        if (pickupEffectIntensity > 0)
        {
            pickupEffectIntensity -= Time.unscaledDeltaTime * pickupFadeOutSpeed;
            pickupEffectIntensityChanged = true;
        }
        else
        {
            pickupEffectIntensity = 0f;
            pickupEffectIntensityChanged = false;
        }
    }

    public virtual void Update()
    {
        // Materials are written only after a fade call has changed the intensity, which avoids
        // touching every material on each frame.
        if (pickupEffectIntensityChanged)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer r = renderers[i];
                for (int j = 0; j < r.materials.Length; j++)
                {
                    Material m = r.materials[j];
                    m.SetFloat("_Focus", pickupEffectIntensity);
                }
            }
        }
        // Runs every frame, so fade-in has to beat it. The net rise while hovering is about 14 per
        // second.
        AvailablePickupEffectFadeOut();

        if (body != null)
        {
            // Keeps the last velocity from before physics resolves the next contact.
            oldVelocity = body.velocity;
        }

        if (pickupTimer < pickupDelay)
        {
            pickupTimer += Time.deltaTime;
        }

        if (used)
        {
            shatterSafeTime -= Time.deltaTime;
        }

        justThrownByPlayerTime -= Time.deltaTime;

        // Only timed attachments count down here. When the timer runs out the weapon detaches and
        // the timer is cleared.
        if (detachTimer)
        {
            detachTime -= Time.deltaTime;
            if (detachTime <= 0)
            {
                DetachFromEnemy();
                detachTimer = false;
                detachTime = 0;
            }
        }
    }

    /// <summary>
    /// Handles the stored collision after the frame's physics and Update have run.
    /// </summary>
    void LateUpdate()
    {
        if (collisionToBeHandled != null)
        {
            HandleCollision(collisionToBeHandled);
            collisionToBeHandled = null;
        }
    }

    private Collision collisionToBeHandled;

    private bool shatterOnNextFixedUpdate;
    private Vector3 shatterOnNextFixedUpdateCenter = Vector3.zero;

    void FixedUpdate()
    {
        if (shatterOnNextFixedUpdate)
        {
            // The shatter runs here, inside the physics step, and the flag is cleared only after
            // ShatterInternal returns.
            ShatterInternal(shatterOnNextFixedUpdateCenter);
            shatterOnNextFixedUpdate = false;
        }
        // Saves the pose at each physics step for RevertPosition.
        lastPosition = transform.position;
        lastRotation = transform.rotation;
        positionHasBeenRevertedCounter -= 1;
    }

    private void RevertPosition()
    {
        if (positionHasBeenRevertedCounter < 0)
        {
            transform.position = lastPosition;
            transform.rotation = lastRotation;
            positionHasBeenRevertedCounter = 1;
        }
    }

    /// <summary>
    /// Keeps only the first contact until LateUpdate handles it. Any other contacts in the same
    /// frame are dropped.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        if (collisionToBeHandled == null)
        {
            collisionToBeHandled = col;
        }
    }

    private void HandleCollision(Collision col)
    {
        if (col.collider == null)
        {
            return;
        }
        if (IsInPickupAnimation)
        {
            return;
        }
        if (aerodynamic)
        {
            Rigidbody.useGravity = true;
        }
        // Bounce volume is relative speed/40 + 0.1, with a floor of 0.2. At speed 4 this gives
        // 0.2, and at speed 20 it gives 0.6.
        if (col.relativeVelocity.magnitude > 1 && col.collider.gameObject.layer == LayerMask.NameToLayer("Environment"))
        {
            var spawnedSound = MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(BounceSoundPrefab, transform.position, 0, 128, false);
            if (spawnedSound != null)
            {
                spawnedSound.volume = Mathf.Max(col.relativeVelocity.magnitude / 40.0f + 0.1f, 0.2f);
            }
        }

        // A bullet hit is handled on its own, either by slicing the bullet or by spawning up to
        // three shatter particles, and then returns with no shatter or settling.
        Bullet bullet = col.gameObject.GetComponent<Bullet>();
        if (bullet != null)
        {
            if (SlicneBullets)
            {
                MeleePickup meleePickup = (MeleePickup)this;
                bullet.SliceInHalf(-transform.right.normalized, meleePickup);
                AchievementsSystem.StartRecording(AchievementId.SliceAndDice);
                AchievementsSystem.IncrementAchievementProgress(AchievementId.SliceAndDice, 1);
            }
            else
            {
                var particle = MonoBehaviourSingleton<StaticParticles>.Instance.BlackCrystalShatterParticles;
                var point = col.contacts[0].point;
                var rotation = Quaternion.FromToRotation(Vector3.up, col.contacts[0].normal);
                int maxParticleCount = MaxParticleCount;
                StaticParticles.InstantiateParticles(particle, point, rotation, null, maxParticleCount);
            }
            return;
        }

        var rigidBody = GetComponent<Rigidbody>();
        VRHeadset headset = col.gameObject.GetComponent<VRHeadset>();

        // Only a weapon already marked used can shatter on impact. It must be faster than the
        // player controller's threshold and must not hit the headset or the player layer.
        if (headset == null && used)
        {
            if (rigidBody.velocity.magnitude > MonoBehaviourSingleton<PlayerControllerBase>.Instance.MinShatterSpeedForObjects)
            {
                if (shatterSafeTime < 0 && col.collider.gameObject.layer != playerLayer)
                {
                    Shatter(col.contacts[0].point);
                    var evneTiaBodyPart = col.collider.GetComponent<EvneTiaBodyPart>();
                    // With the headshot-only modifier on, a body hit away from the head still
                    // shatters the weapon but gets no particles or reaction.
                    if (VRModifiers.Instance.HeadshotOnly && evneTiaBodyPart != null && !evneTiaBodyPart.isHead)
                    {
                        return;
                    }

                    if (evneTiaBodyPart != null)
                    {
                        SpawnParticles(crashOnThrowParticles, col.contacts[0].normal);
                        evneTiaBodyPart.ExploadReaction(rigidBody.velocity);
                    }
                }
            }
        }
        if (rigidBody != null)
        {
            // Slow contacts with anything except the player stop the body and switch it back to
            // discrete collision detection.
            if (rigidBody.velocity.magnitude < 2 && col.collider.gameObject.layer != playerLayer)
            {
                rigidBody.velocity = Vector3.zero;
                rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            }
        }
    }

    /// <summary>
    /// Returns false if the object is inactive or a shatter is already queued. A first pickup marks
    /// the weapon used and starts the pickup animation. A second pickup shakes the player's glow
    /// and breaks the weapon.
    /// </summary>
    public virtual bool Pickup()
    {
        if (!isActiveAndEnabled)
        {
            return false;
        }
        if (shatterOnNextFixedUpdate)
        {
            return false;
        }
        pickupEffectIntensity = 0;

        if (!used)
        {
            var playersObject = GameObject.FindWithTag("Player");

            used = true;

            // The sequence holds only the completion callback. DOTween plays it on its own, so
            // OnWeaponPickupAnimationComplete runs without any further call.
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(OnWeaponPickupAnimationComplete);

            IsInPickupAnimation = true;

            var thisCollider = GetComponent<Collider>();

            if (thisCollider != null)
            {
                // Colliders and this component are switched off, so the weapon stops colliding and
                // updating while it waits to be destroyed.
                thisCollider.enabled = false;
            }

            if (MainCollider != null)
            {
                MainCollider.enabled = false;
            }

            enabled = false;
            return true;
        }
        else
        {
            MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction();
            Shatter(false);
            return false;
        }
    }

    public void SetAmmoCount(int count)
    {
        ammoCount = count;
    }

    /// <summary>
    /// Break this and spawn pieces.
    /// </summary>
    public void Shatter(bool forceShatter = false)
    {
        if (VRModifiers.Instance.DestroyableWeapons || !unshatterable || forceShatter)
        {
            Shatter(transform.position);
        }
    }

    private bool detachTimer;
    private float detachTime;

    /// <summary>
    /// Runs the OnDestroy listeners once and clears them. It then queues the break for the next
    /// FixedUpdate, where the first queued center wins.
    /// </summary>
    public void Shatter(Vector3 center)
    {
        if (OnDestroy != null)
        {
            OnDestroy.Invoke();
            OnDestroy = null;
        }
        if (!shatterOnNextFixedUpdate)
        {
            shatterOnNextFixedUpdateCenter = center;
            shatterOnNextFixedUpdate = true;
        }
    }

    /// <summary>
    /// Break this and spawn pieces.
    /// </summary>
    protected virtual void ShatterInternal(Vector3 origin)
    {
        // The shattered flag keeps the debris from being spawned twice.
        if (shattered == false)
        {
            origin = (origin + transform.position) / 2;

            if (shatteredInstance != null)
            {
                shatteredInstance.SetActive(true);

                // The debris root and each piece are moved under Folders.Debris before this object
                // is destroyed, so the pieces outlive it.
                shatteredInstance.transform.parent = Folders.Debris;

                Rigidbody parentBod = GetComponent<Rigidbody>();

                if (parentBod == null && attachToEnemy == false)
                {
                    Shatter(false);
                    return;
                }
                // Pieces start at a tenth of the weapon's velocity. For example, a body moving at
                // (20,0,0) gives each piece (2,0,0).
                Vector3 forward = parentBod != null ? parentBod.velocity : Vector3.zero;

                Rigidbody[] rbs = shatteredInstance.GetComponentsInChildren<Rigidbody>();

                //calculate center
                Vector3 center = Vector3.zero;
                int count = 0;
                foreach (Rigidbody r in rbs)
                {
                    count++;
                    center += r.transform.position;
                }
                if (count != 0)
                {
                    center /= count;
                }

                foreach (Rigidbody r in rbs)
                {
                    r.velocity = forward / 10f;
                    r.mass = 0.15f;
                    r.angularDrag = 0.0f;
                    r.interpolation = RigidbodyInterpolation.Interpolate;

                    // Each piece is pushed away from the average position of all pieces with an
                    // impulse of 0.25, and is given a random spin.
                    var force = r.transform.position - center;
                    r.AddForce(force.normalized * 0.25f, ForceMode.Impulse);
                    r.AddTorque(Random.insideUnitSphere * 1);

                    if (r.gameObject.GetComponent<AnimHDRPhase>() == null)
                    {
                        // Pieces that don't already have an AnimHDRPhase get one that destroys the
                        // piece when its animation ends.
                        var animPhase = AnimHDRPhase.AddAnimHDRPhaseComponent(r.gameObject, 0, 2, 0.125f, null);
                        animPhase.DestroyOnAnimEnd = true;
                    }

                    r.transform.parent = Folders.Debris;
                }
                MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(ShatterSoundPrefab, transform.position, 0, 128, false);
                shattered = true;

            }
            Destroy(gameObject, 0);
            Destroy(shatteredInstance, 0);
        }
    }

    /// <summary>
    /// Stun enemies around
    /// </summary>
    /// <param name="point"></param>
    /// <param name="radius"></param>
    public void StunEnemiesAround(Vector3 point, float radius)
    {
        // Each body is stunned only once, even when several of its parts fall inside the sphere.
        // The stun points from the center toward the part that was found.
        Collider[] cols = Physics.OverlapSphere(point, radius);
        List<EvneTiaBody> hitted = new List<EvneTiaBody>();
        for (int i = 0; i < cols.Length; i++)
        {
            EvneTiaBodyPart b = cols[i].gameObject.GetComponent<EvneTiaBodyPart>();
            if (b != null)
            {
                if (hitted.Contains(b.GetBody()))
                {
                    continue;
                }
                b.GetBody().Stun(b.transform.position - point);
                // Clears stunnedThisFrame right after the stun is applied.
                b.GetBody().stunnedThisFrame = false;
                hitted.Add(b.GetBody());
            }
        }
    }

    public virtual void OnWeaponPickupAnimationComplete()
    {
        IsInPickupAnimation = false;
        Destroy(gameObject, 0f);
    }

    /// <summary>
    /// With justThrownByPlayerTime at zero, JustThrownByPlayer returns false right away.
    /// </summary>
    public void MakeInstantlyPickable()
    {
        pickupDelay = 0.01f;
        justThrownByPlayerTime = 0;
    }

    /// <summary>
    /// Marking the weapon used means a later Pickup call takes the shatter branch instead of
    /// collecting it.
    /// </summary>
    public void MakeUnpickable()
    {
        ammoCount = 0;
        used = true;
    }

    public virtual void StripToUseAsAWeapon()
    {
        gameObject.layer = LayerMask.NameToLayer("Weapon");
        gameObject.tag = "Untagged";	//to be sure the trigger has also this tag
        Destroy(GetComponentInChildren<GunPickupCollider>());
        Rigidbody rigidbody = GetComponent<Rigidbody>();
        if (rigidbody != null)
        {
            rigidbody.interpolation = RigidbodyInterpolation.None;
        }
        used = true;
    }

    /// <summary>
    /// Returns false only for the owner's instance ID. The default OwnerID of -1 lets any body
    /// shatter the weapon.
    /// </summary>
    public bool CanShatterWithEvneTiaBody(int InstanceID)
    {
        return InstanceID != OwnerID;
    }

    /// <summary>
    /// Passing true makes JustThrownByPlayer return true for the next 0.3 seconds of scaled time
    /// and turns on continuous collision detection. Passing false pushes the timer far below zero.
    /// </summary>
    public void SetJustThrownByPlayer(bool v = true)
    {
        if (v)
        {
            GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            justThrownByPlayerTime = 0.3f;
            stunsOnEnemyCollision = true;
        }
        else
        {
            justThrownByPlayerTime = -100.3f;
            stunsOnEnemyCollision = true;
        }
    }

    public bool JustThrownByPlayer()
    {
        return justThrownByPlayerTime > 0;
    }

    public virtual void EnableColliders()
    {
        Collider col = gameObject.GetComponent<Collider>();

        if (col != null)
        {
            col.enabled = true;
        }

        if (MainCollider != null)
        {
            MainCollider.enabled = true;
        }
    }

    public virtual void OnEnemyPickup()
    {
    }

    protected RigidBodyDefinition rigidBodyDefinition;

    /// <summary>
    /// Reports the detach timer, so it is true only for attachments made with a nonzero detachTime
    /// that has not yet run out.
    /// </summary>
    public bool IsAttachedToEnemy
    {
        get
        {
            return detachTimer;
        }
    }

    public bool OverrideDetachVelocity { get; set; }

    public Vector3 DetachVelocityOverride { get; set; }

    public Vector3 DetachAngularVelocityOverride { get; set; }

    /// <summary>
    /// Holds a copy of the rigidbody settings, so the body can be destroyed while attached and
    /// rebuilt the same way afterwards.
    /// </summary>
    protected class RigidBodyDefinition
    {
        public RigidBodyDefinition()
        {
            Mass = 1;
            Drag = 0;
            AngularDrag = 0;
            IsKinematic = false;
            UseGravity = true;
            Interpolation = RigidbodyInterpolation.Interpolate;
            CollisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }

        public RigidBodyDefinition(Rigidbody rb)
        {
            Mass = rb.mass;
            Drag = rb.drag;
            AngularDrag = rb.angularDrag;
            IsKinematic = rb.isKinematic;
            UseGravity = rb.useGravity;
            Interpolation = rb.interpolation;
            CollisionDetectionMode = rb.collisionDetectionMode;
        }

        public float Mass { get; set; }
        public float Drag { get; set; }
        public float AngularDrag { get; set; }
        public bool IsKinematic { get; set; }
        public bool UseGravity { get; set; }
        public RigidbodyInterpolation Interpolation { get; set; }
        public CollisionDetectionMode CollisionDetectionMode { get; set; }

        /// <summary>
        /// Reuses a rigidbody already on the object or adds a new one, then applies all seven saved
        /// settings.
        /// </summary>
        public Rigidbody AddRigidbody(GameObject gameObject)
        {
            var rb = gameObject.GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb = gameObject.AddComponent<Rigidbody>();
            }

            rb.mass = Mass;
            rb.drag = Drag;
            rb.angularDrag = AngularDrag;
            rb.isKinematic = IsKinematic;
            rb.useGravity = UseGravity;
            rb.interpolation = Interpolation;
            rb.collisionDetectionMode = CollisionDetectionMode;

            return rb;
        }
    }

    /// <summary>
    /// Attach to enemy, so it is not dettached if enemy is killed
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    /// <param name="detachTime"></param>
    public virtual void AttachToEnemy(Transform parent, Vector3 position, Quaternion rotation, float detachTime = 0f, bool tricky = false)
    {
        // ensures the gun faces the parents forward direction
        if (tricky)
        {
            transform.SetParent(parent);
            transform.localPosition = position;
            transform.localRotation = rotation;
        }
        else
        {
            transform.position = position;
            transform.rotation = rotation;
            transform.SetParent(parent);
        }
        attachToEnemy = true;

        // The rigidbody is saved and then removed, so the weapon moves with the enemy instead of
        // simulating on its own.
        var rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rigidBodyDefinition = new RigidBodyDefinition(rb);
            Destroy(rb);
        }
        gameObject.SetLayerRecursively(LayerMask.NameToLayer("DeadEnemies"));

        // A detachTime of zero means no automatic detach, so something else must call
        // DetachFromEnemy.
        if (detachTime != 0f)
        {
            this.detachTimer = true;
            this.detachTime = detachTime;
        }
        OverrideDetachVelocity = false;
    }

    public delegate void DetachEventDelegate(GunPickup gunPickup);

    public DetachEventDelegate OnDetachEventDelegate;

    /// <summary>
    /// The body is rebuilt only if one was saved at attach time. The new velocity comes from the
    /// override when it is set, or else from the parent's body, with angular velocity scaled by 10.
    /// For example, a parent spin of (0,1,0) gives (0,10,0).
    /// </summary>
    public virtual void DetachFromEnemy()
    {
        if (rigidBodyDefinition != null)
        {
            var restoredBody = rigidBodyDefinition.AddRigidbody(gameObject);

            if (OverrideDetachVelocity)
            {
                restoredBody.angularVelocity = DetachAngularVelocityOverride;
                restoredBody.velocity = DetachVelocityOverride;
            }
            else
            {
                // Reads the parent before SetParentToFolderPickups below changes it. If the parent
                // has no rigidbody, the restored body keeps zero velocity.
                var parentBody = transform.parent.GetComponent<Rigidbody>();
                if (parentBody != null)
                {
                    restoredBody.angularVelocity = parentBody.angularVelocity * 10f;
                    restoredBody.velocity = parentBody.velocity;
                }
            }
        }
        SetParentToFolderPickups();
        var col = GetComponent<Collider>();
        if (col != null)
        {
            col.enabled = true;
        }
        gameObject.SetLayerRecursively(LayerMask.NameToLayer("Pickups"));
        detachTimer = false;
        if (OnDetachEventDelegate != null)
        {
            OnDetachEventDelegate(this);
        }
    }
}
