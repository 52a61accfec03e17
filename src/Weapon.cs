/*
 * Base MonoBehaviour for held weapons, tracking a shared WeaponState, the last attack time and the
 * pickup time that together decide when attacking or throwing is allowed. Awake resets the state,
 * creates an instant time shifter, records the Container child's pose and collects child mesh
 * filters. Pickup moves the weapon into Drawing, OnWeaponDrawUpdate promotes it to Ready once the
 * launch tween passes 5%, and Attack only acts when isWeaponReady agrees. Throw switches to Thrown
 * once and plays sound, time shift and feedback. Subclasses override the empty virtual hooks such
 * as TriggerRealased, ThrowNoAmmo and ReportKill.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Base attack mapping object.
///
/// Manages weapon animations,
/// timeshifting during attack and throw,
/// spawns respective throwawayModel prefab on request
/// </summary>
public class Weapon : MonoBehaviour
{

    /// <summary>
    /// Awake sets None, Pickup sets Drawing, OnWeaponDrawUpdate sets Ready and Throw sets Thrown;
    /// both readiness checks reject Drawing, and Throw does nothing once Thrown.
    /// </summary>
    [Header("Weapon")]
    [SerializeField]
    public WeaponState state;

    public Pickup throwawayModel;
    public Vector3 desiredHandPosition;
    public float desiredLookAtFocusDistance;

    protected Sequence weaponDrawSequence;

    protected Sequence weaponLaunchSequence;
   


    /// <summary>
    /// Seconds after the last attack before isThrowReady returns true, tested the same way
    /// attackDelay is tested in isWeaponReady.
    /// </summary>
    public float canThrowDelay;

    /// <summary>
    /// The x and y values are passed to GetNewSimplifiedTimeShifter on each accepted Attack; Start
    /// multiplies y by TimeShiftModifier when FasterTimescale is on.
    /// </summary>
    public Vector2 attackTimeShiftDurationAmount;
    protected InstantTimeShifter attackTimeShifter;

    [SerializeField] protected AudioClip SFXAttack;
    [SerializeField] protected AudioClip SFXNoAmmo;
    [SerializeField] protected AudioClip SFXPickup;
    [SerializeField] protected AudioClip SFXPickupUnscaled;
    [SerializeField] protected AudioClip SFXThrow;
    [SerializeField] protected AudioClip SFXReadyToShoot;
    /// <summary>
    /// Created in Awake and filled only through RegisterAnimationController; every animation helper
    /// loops over all registered animators.
    /// </summary>
    protected List<Animator> AnimationControllers;

    protected float pickupDuration = 0.4f;
    /// <summary>
    /// Example: with 0.5 and a last attack at 10.0, isWeaponReady becomes true after 10.5 and
    /// getWeaponReadyState returns 0.5 at 10.25.
    /// </summary>
    public float attackDelay = 0.5f;
    /// <summary>
    /// Start pushes this far into the past so the first attack passes the timing check at once.
    /// </summary>
    protected float lastAttackTime = -1999;
    /// <summary>
    /// Set true by Pickup and cleared by each accepted Attack.
    /// </summary>
    public bool requiresReclick = true;

    public Transform throwAwaySpawnTransform;

    public Vector3 throwawayPickupRotation = Vector3.zero;
    protected float throwAwaySpawnDistance = 0.3f;

   //TRANSFORMS
    protected Transform Container;
    protected Vector3 defaultContainerPosition;
    protected Quaternion defaultContainerRotation;

    private List<MeshFilter> weaponRenderers = new List<MeshFilter>();

    /// <summary>
    /// Uses realtimeSinceStartup, so the 0.4 second lockout after pickup ignores Time.timeScale.
    /// </summary>
    protected float PickupRealTime;

    public AnimationCurve RecoilForce = new AnimationCurve();
    public float RecoilForceScale = 1f;
    public float RecoilHorizontalMax = 0f;
    public float RecoilTimeScale = 1f;

    private Transform camTransform;

    public bool UseCustomAngularVelocity;
    public Vector3 CustomAngularVelocity = Vector3.zero;
    public bool UseCustomThrowRotation;
    public Vector3 CustomThrowRotationAxis = Vector3.zero;

    public Func<bool> AdditionalShootingCheck;

    private bool recoilAnim = false;
    private float recoilAnimElapsedTime = 0;
    private float recoilForcePrevValue = 0;
    private float recoilHorizontal = 0;

    protected List<Sequence> animationTweens = new List<Sequence>();

    /// <summary>
    /// 1 by default, 5 after SpeedupWeaponDraw, 5555 after InstantWeaponDraw; copied onto the
    /// launch sequence in OnWeaponDrawUpdate.
    /// </summary>
    protected float weaponDrawTimescale = 1;

    protected virtual void Awake()
    {
        state = WeaponState.None;
        attackTimeShifter = TimeControl.GetNewInstantTimeShifter();
        AnimationControllers = new List<Animator>();

        SetupContainer();

        weaponRenderers = GetComponentsInChildren<MeshFilter>().ToList();
    }

    protected void SetupContainer()
    {
        // When no child named Container exists the field stays null and the default pose fields
        // are left unset.
        Container = transform.FindChild("Container");
        if (Container != null)
        {
            // Stores world-space position and rotation, not local values.
            defaultContainerPosition = Container.position;
            defaultContainerRotation = Container.rotation;
        }
    }

    protected virtual void Start()
    {
        lastAttackTime = -19999;
        if (VRModifiers.Instance.FasterTimescale)
            attackTimeShiftDurationAmount.y *= VRModifiers.Instance.TimeShiftModifier;
    }

    protected virtual void Update()
    {
    }

    public void RegisterAnimationController(Animator animator)
    {
        AnimationControllers.Add(animator);
    }

    public void LaunchAnimationTrigger(string trigger)
    {
        for (int i = 0; i < AnimationControllers.Count; i++)
        {
            AnimationControllers[i].SetTrigger(trigger);
        }
    }

    public void CancelStandardAnimations()
    {
        for (int i = 0; i < AnimationControllers.Count; i++)
            AnimationControllers[i].StopPlayback();
    }

    public void SetStandardAnimationsEnabled(bool v)
    {
        for (int i = 0; i < AnimationControllers.Count; i++)
            AnimationControllers[i].enabled = v;
    }

    protected void SolidifyRigidbodies(float range = 1)
    {
        // Search radius is 1.5 times range, so the default gives 1.5 units around the weapon.
        Collider[] cols = Physics.OverlapSphere(transform.position, range * 1.5f);

        for (int i = 0; i < cols.Length; i++)
        {
            // Only colliders carrying both a Bullet and a Rigidbody are touched; their Rigidbody
            // position is snapped to the transform position.
            if (cols[i].gameObject.GetComponent<Bullet>() != null)
                if (cols[i].GetComponent<Rigidbody>() != null)
                {
                    cols[i].GetComponent<Rigidbody>().position = cols[i].transform.position;
                }
        }
    }

    public virtual void KeepUpdating()
    {
    }

    public virtual void TriggerRealased()
    {
    }

    public virtual void WeaponDroped()
    {
    }

    public virtual void Pickup( GunPickup pickup, bool silent = false )
    {
        // Starts the 0.4 second lockout checked by isWeaponReady and isThrowReady.
        PickupRealTime = Time.realtimeSinceStartup;
        state = WeaponState.Drawing;
        requiresReclick = true;
        if( !silent )
        {
            // Sound priority: the pickup's unscaled clip at half volume on the unscaled mixer,
            // then the pickup's own clip, then this weapon's SFXPickup; silent skips all three.
            if( pickup != null && pickup.SFXPickupUnscaled != null)
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(pickup.SFXPickupUnscaled, transform.position, 0.5f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxUnscaledEnvironment, 128, false, false, true, true);
            else if (pickup != null && pickup.SFXPickup != null)
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(pickup.SFXPickup, transform.position, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxEnvironment, 128, false, false, true, true);
            else
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(SFXPickup, transform.position, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxEnvironment, 128, false, false, true, true);
        }
    }

    public virtual void Throw()
    {
        // Makes Throw one-shot; repeat calls do nothing until something such as Pickup changes the
        // state away from Thrown.
        if( state != WeaponState.Thrown )
        {
            if( throwawayModel != null )
            {
                GunPickup gunThrowPickup = throwawayModel.GetComponent<GunPickup>();
                if (gunThrowPickup != null && gunThrowPickup.SFXThrow != null)
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(gunThrowPickup.SFXThrow, transform.position, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxEnvironment, 128, false, false, true, true);
                else
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(SFXThrow, transform.position, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxEnvironment, 128, false, false, true, true);

            }
            else
                MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(SFXThrow, transform.position, 1f, MonoBehaviourSingleton<AudioManager>.Instance.mixerSfxEnvironment, 128, false, false, true, true);

            state = WeaponState.Thrown;
            // Fixed short time shift on every throw, independent of attackTimeShiftDurationAmount.
            TimeControl.GetNewSimplifiedTimeShifter(0.05f, 0.5f);
            MonoBehaviourSingleton<PlayerActionsBase>.Instance.ShakeGlowReaction();

            TutorialManager.CURRENT.SetPlayerKnowledge("weaponthrow", true);
        }


    }

    public virtual void ThrowForced()
    {
        Throw();
    }

    public virtual void ThrowNoAmmo()
    {
    }

    public virtual Pickup GetThrowawayGameObject()
    {
        // Returns a new instance of the prefab, or null when none is assigned.
        return throwawayModel == null ? null : Instantiate(throwawayModel);
    }

    public virtual void Attack(Ray ray, LayerMask mask)
    {
        // A rejected attack has no effect at all, so no time shift, timestamp or reclick change
        // happens.
        if (isWeaponReady())
        {
            lastAttackTime = Time.time;
            requiresReclick = false;

            // Raises the draw timescale, which OnWeaponDrawUpdate applies on its next call, so the
            // remaining draw tween finishes faster.
            SpeedupWeaponDraw();


            TimeControl.GetNewSimplifiedTimeShifter(attackTimeShiftDurationAmount.x, attackTimeShiftDurationAmount.y);
            MonoBehaviourSingleton<PlayerVR>.Instance.HasShotAtLeastOnce = true;
        }
    }

    protected void ClearAnimationTweens()
    {
        for (int n = 0; n < animationTweens.Count; n++)
        {
            Sequence animTween = animationTweens[n];
            animTween.Kill();
        }

        animationTweens.Clear();
    }

    public void LaunchHideWeaponAnimationHackHackHack()
    {

        if (weaponDrawSequence != null)
        {
            weaponDrawSequence.Kill();
        }

        // Fixed local hide pose reached over 1.6 seconds with InBack easing; any running draw
        // sequence is killed first so two tweens don't drive the same transform.
        var endPos = new Vector3(-0.65f, -0.8f, -0.1f);
        var endRot = Quaternion.Euler(0, -90, 45);

        weaponDrawSequence = DOTween.Sequence();
        weaponDrawSequence.Append(transform.DOLocalMove(endPos, 1.6f).SetEase(Ease.InBack).SetUpdate(UpdateType.Normal).SetAutoKill());
        weaponDrawSequence.Join(transform.DOLocalRotateQuaternion(endRot, 1.6f).SetEase(Ease.InBack).SetUpdate(UpdateType.Normal).SetAutoKill());

    }
    protected void OnWeaponDrawStart()
    {
        gameObject.SetActive(true);
    }

    protected virtual void SpeedupWeaponDraw()
    {
        weaponDrawTimescale = 5;
    }
    public virtual void InstantWeaponDraw()
    {
        weaponDrawTimescale = 5555;
        if(weaponLaunchSequence != null)
        {
            // Jumps the launch sequence to its 100-second mark, which is past the end of any
            // shorter tween.
            weaponLaunchSequence.Goto(100);
            weaponLaunchSequence.timeScale = 5555;
        }
    }

    protected void OnWeaponDrawUpdate()
    {
        // Compares elapsed to full duration including loops; for a 0.4 second sequence the weapon
        // becomes Ready after 0.02 seconds.
        if( ( weaponLaunchSequence.Elapsed( true ) / weaponLaunchSequence.Duration( true ) ) > 0.05f )
        {
            state = WeaponState.Ready;
            weaponLaunchSequence.timeScale = weaponDrawTimescale;
        }
    }

    public virtual bool isWeaponReady()
    {
        // Checks run in order: Drawing state, the real-time pickup lockout, then the scaled-time
        // attack delay.
        if( state == WeaponState.Drawing )
            return false;

        if (Time.realtimeSinceStartup - PickupRealTime < 0.4f)
            return false;

        // Equivalent to Time.time - lastAttackTime > attackDelay, so an elapsed time exactly equal
        // to the delay still fails.
        if (Time.time - attackDelay > lastAttackTime)
            return true;

        return false;
    }

    public bool isThrowReady()
    {
        if( state == WeaponState.Drawing )
            return false;

        if (Time.realtimeSinceStartup - PickupRealTime < 0.4f)
            return false;

        if (Time.time - canThrowDelay > lastAttackTime)
            return true;

        return false;
    }

    public float getWeaponReadyState()
    {
        // Progress of the attack cooldown from 0 to 1; example: attackDelay 0.5 and 0.2 seconds
        // elapsed gives 0.4.
        float value = Mathf.Clamp( ( Time.time - lastAttackTime ) / attackDelay, 0, 1 );
        return value;
    }

    protected void UpdateTweensTimescale()
    {
    }

    public void Recoil()
    {
        // The curve needs at least two keys; with zero or one key no recoil starts.
        if (RecoilForce.length > 1)
        {
            recoilAnim = true;
            recoilAnimElapsedTime = 0;
            recoilForcePrevValue = 0;
            if (RecoilHorizontalMax != 0)
            {
                // Picks a value in the range from -RecoilHorizontalMax to RecoilHorizontalMax;
                // with a max of 0 the previous horizontal value is kept.
                recoilHorizontal = UnityEngine.Random.RandomRange(-RecoilHorizontalMax, RecoilHorizontalMax);
            }
        }
    }

    public virtual void ReportKill(int shotId = -1)
    {
        
    }
}
