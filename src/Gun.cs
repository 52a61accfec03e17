/*
 * Handles the shared shooting logic for firearms: ammo setup, the attack gate, bullet spawning and
 * recoil tweens. Start and Pickup set ammoCount. Attack checks thrown state, readiness, headset
 * presence, an optional extra check and ammo, then calls Fire or, when empty, FireNoAmmo. Fire
 * records whether the shot points back at the player's head. When it doesn't and a headshot is
 * awaited, it dry-fires. Otherwise it spawns a bullet, plays the sound, shows the muzzle flash and
 * recoils. Three fire-animation helpers, each timed from attackDelay, are available to subclasses.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Audio;

public abstract class Gun : Weapon
{
    public enum PooledBulletType
    {
        ShotGunBullet,
        NormalGunBullet
    }


    public Transform muzzle;
    public Transform muzzleFlash;
    public Transform ShellSpawn;
    public GameObject ShellPrefab;
    public int ammoCount;
    public int ammoMin;
    public int ammoMax;
    public int startingAmmo;
    public float bulletSpeed = 28;

    public GameObject bulletPrefab;
    public GameObject muzzleFlashPrefab;

    [HideInInspector]
    public bool HasBeenShot;
    [HideInInspector]
    public bool IsAimingAtPlayer;

    public float particleScale;
    public bool InfiniteAmmo;

    [SerializeField]
    private Transform _lockObject;

    [Header("Gun lock")]
    [SerializeField]
    private float _lockFallbackAmount = 0.3f;

    [SerializeField]
    private Transform _triggerObject;

    [SerializeField]
    private Vector3 _triggerRotation;

    bool firstShot = true;

    public Action OnPlayerNotAimingAtHead;

    protected override void Awake()
    {
        base.Awake();
        muzzle = transform.FindChild("Muzzle");
        muzzleFlash = transform.FindChild("MuzzleFlash");
    }

    protected override void Start()
    {
        base.Start();
        // The integer overload of Random.Range excludes its upper bound, so ammoMin 3 and ammoMax
        // 6 give 3, 4 or 5.
        ammoCount = UnityEngine.Random.Range(ammoMin, ammoMax);

        // NoAmmo wins over OneShoot when both are set.
        if (VRModifiers.Instance.NoAmmo)
        {
            ammoCount = 0;
        }
        else if (VRModifiers.Instance.OneShoot)
        {
            ammoCount = 1;
        }

        // startingAmmo is recorded after the modifiers, so it holds 0 or 1 when one of them
        // applies.
        startingAmmo = ammoCount;
    }

    protected override void Update()
    {
        base.Update();
        DebugText.WriteFloat("Ammo: ", ammoCount);
    }

    public override void Pickup(GunPickup pickup, bool silent = false)
    {
        base.Pickup(pickup, silent);
        TutorialManager.CURRENT.SetPlayerKnowledge("gunpickup", true);

        // Without a pickup the count is rolled again. A pickup carries over the ammo left in the
        // dropped gun.
        if (pickup == null)
        {
            ammoCount = UnityEngine.Random.Range(ammoMin, ammoMax);
        }
        else
        {
            ammoCount = pickup.ammoCount;
        }
    }

    public virtual void OnWeaponPickup()
    {
    }

    public virtual void OnWeaponDrop()
    {
    }

    public override void Attack(Ray ray, LayerMask mask)
    {
        // The time shift starts on every call, including calls that return early below.
        TimeControl.GetNewSimplifiedTimeShifter(attackTimeShiftDurationAmount.x, attackTimeShiftDurationAmount.y);
        if (state == WeaponState.Thrown || !isWeaponReady() || !OmniVRMainScene.Instance.IsHeadSetOnPlayersHead)
            return;

        if (AdditionalShootingCheck != null)
        {
            if (! AdditionalShootingCheck())
            {
                return;
            }
        }

        // InfiniteAmmo lets the gun fire at zero ammo and skips the decrement below.
        if (ammoCount > 0 || InfiniteAmmo)
        {
            // Because firstShot is cleared only after this test, the "shooting" knowledge is set
            // from the second successful shot on.
            if (! firstShot && TutorialManager.CURRENT != null)
            {
                TutorialManager.CURRENT.SetPlayerKnowledge("shooting", true);
            }

            if (firstShot) firstShot = false;

            if (EvneTiaManager.CURRENT != null)
                EvneTiaManager.CURRENT.AlertInRadius(transform.position, 10);
            Fire(ray, mask, this);

            if (!InfiniteAmmo)
                ammoCount--;
            // The ready sound is scheduled attackDelay seconds ahead. PlayReadyToShootSound skips
            // it if the gun has been thrown by then.
            if (SFXReadyToShoot != null)
                Invoke("PlayReadyToShootSound", attackDelay);
            PlayLockRecoilAnim();
            base.Attack(ray, mask);
            lastAttackTime = Time.time;
        }
        else
        {
            FireNoAmmo();
        }
    }

    private void PlayLockRecoilAnim()
    {
        if (_lockObject)
        {
            // The lock slides back by _lockFallbackAmount and yoyos home. For example, attackDelay
            // 0.2 and fallback 0.3 move it 0.3 back in 0.1 s and return it in the next 0.1 s.
            _lockObject.transform.DOLocalMoveZ(_lockObject.transform.localPosition.z - _lockFallbackAmount, attackDelay / 2, false).SetLoops(2, LoopType.Yoyo);
        }
    }


    public void UseTrigger(float pressure)
    {
        if (_triggerObject)
        {
            // Pressure scales the rotation linearly: 0 gives zero angles, 1 gives the full
            // _triggerRotation.
            _triggerObject.localEulerAngles = _triggerRotation * pressure;
        }
    }

    public void SwitchWeaponPositionToThrowing()
    {
        foreach (var script in transform.GetComponentsInChildren<ThrowingRotationSwitcher>())
        {
            script.SwitchToThrowing();
        }
    }

    protected virtual void Fire(Ray ray, LayerMask mask, Gun weapon = null)
    {
        // The test measures the angle between the shot direction and the line from a point 0.25
        // behind the ray origin to the avatar's head. Under 10 degrees counts as aiming at the
        // player, and the bullet still fires.
        if (Vector3.Angle(VrTrackingSystem.Avatar.Head.position - (ray.origin - ray.direction * 0.25f), ray.direction) < 10)
        {
            IsAimingAtPlayer = true;
        }
        else
        {
            IsAimingAtPlayer = false;

            if (OnPlayerNotAimingAtHead != null)
            {
                OnPlayerNotAimingAtHead();
            }

            // While a headshot is awaited, a shot that misses the head only plays the empty-gun
            // response.
            if ((PlayerActionsBase.Instance as PlayerActionsVR).WaitingForHeadshot)
            {
                FireNoAmmo();
                return;
            }
        }

        HasBeenShot = true;
        // useRandom is false, so the bullet starts exactly at the muzzle.
        SpawnPooledBullet(ray.direction, bulletPrefab, false, weapon);
        AudioManager.Instance.PlayClip(SFXAttack, transform.position, 1, AudioManager.Instance.mixerGunshots, 1, false, false, true, true).gameObject.AddComponent<RandomizePitchOnStart>().PitchRandomization = 0.2f;
        SpawnMuzzleFlash();
        Recoil();
    }

    protected virtual void FireNoAmmo()
    {
        TimeControl.GetNewSimplifiedTimeShifter(attackTimeShiftDurationAmount.x, attackTimeShiftDurationAmount.y);
        AudioManager.Instance.PlayClip(SFXNoAmmo, transform.position, 1f, AudioManager.Instance.mixerSfxEnvironment, 128, false, false, true, true);
        AnalProbe.ActionListBuilder.Append("a");

    }

    protected Vector3 GetVirtualMuzzlePosition()
    {
        return muzzle.position;
    }

    protected GameObject SpawnPooledBullet(Vector3 bulletVector, GameObject bullet, bool useRandom, Gun weapon = null, int shotId = -1)
    {
        Quaternion rotation = Quaternion.LookRotation(bulletVector);
        GameObject goBullet = null;
        // Without a pooler the bullet is instantiated fresh, and OnPoolExit is called on it here.
        if (PoolerScript.Instance != null)
        {
            goBullet = PoolerScript.Instance.GetObject(bullet);
        }
        else
        {
            goBullet = Instantiate(bullet) as GameObject;
            goBullet.GetComponent<PoolableObject>().OnPoolExit();
        }
        // Stops the new bullet from colliding with the first collider found under this gun.
        Physics.IgnoreCollision(goBullet.GetComponent<Collider>(), GetComponentInChildren<Collider>());
        Bullet bulletBullet = goBullet.GetComponent<Bullet>();
        goBullet.transform.SetParent(Folders.Bullets);
        bulletBullet.SetParentWeaponId(gameObject);
        if (useRandom)
        {
            goBullet.transform.position = GetVirtualMuzzlePosition() + UnityEngine.Random.insideUnitSphere * 0.02f;
        }
        else
        {
            goBullet.transform.position = GetVirtualMuzzlePosition();
        }
        // Every bullet spawned here is named and tagged PlayerBullet, with no owner set.
        goBullet.name = "PlayerBullet";
        goBullet.tag = "PlayerBullet";
        goBullet.transform.rotation = rotation;

        // Rotation is frozen before launch, so the bullet keeps the LookRotation set above while
        // it travels.
        bulletBullet.BulletRigidbody.freezeRotation = true;
        bulletBullet.LaunchInDirectionWithSpeed(bulletVector, bulletSpeed);
        bulletBullet.DelayBulletAndTrailAppearance();
        bulletBullet.additionalContinousCheck = true;

        bulletBullet.owner = null;
        bulletBullet.Weapon = weapon;
        // shotId defaults to -1 when the caller gives none.
        bulletBullet.ShotId = shotId;

        SolidifyRigidbodies();

        if (PlayerActionsBase.Instance != null)
        {
            PlayerActionsBase.Instance.customCollider.RegisterBody(goBullet);
        }

        return goBullet;
    }


    protected void SpawnMuzzleFlash()
    {
        if (muzzleFlashPrefab != null)
        {
            GameObject go = StaticParticles.InstantiateParticles(muzzleFlashPrefab, muzzleFlash.position, muzzleFlash.rotation, transform);
            // A particleScale of 0 keeps the prefab's own scale.
            if (particleScale != 0)
            {
                go.transform.localScale = new Vector3(particleScale, particleScale, particleScale);
            }
        }
    }

    protected void GenericFireAnimation(float amountScale = 1f, float durationScale = 1f)
    {
        LaunchAnimationTrigger("Attack");

        ClearAnimationTweens();

        float amount = amountScale;
        // Two sequences run side by side. The first kicks the container up, right and back and
        // pitches it by -30 times amount, with a random roll of up to 20 times amount, over half
        // the duration. The second waits that half, then eases home with InOutBack. With
        // attackDelay 0.4 this gives 0.2 s out and 0.2 s back.
        float duration = attackDelay * durationScale;

        var s = DOTween.Sequence();
        // The -0.1 backward offset is not scaled by amount.
        s.Join(Container.DOLocalMove(defaultContainerPosition + new Vector3(0.1f * amount, 0.15f * amount, -0.1f), duration / 2).SetEase(Ease.Linear));
        s.Join(Container.DOLocalRotateQuaternion(Quaternion.Euler(-30 * amount, 0 * amount, UnityEngine.Random.Range(-20 * amount, 20 * amount)) * defaultContainerRotation, duration / 2).SetEase(Ease.Linear));
        animationTweens.Add(s);

        s = DOTween.Sequence();
        s.PrependInterval(duration / 2);
        s.Append(Container.DOLocalMove(defaultContainerPosition, duration / 2).SetEase(Ease.InOutBack));
        s.Join(Container.DOLocalRotateQuaternion(defaultContainerRotation, duration / 2).SetEase(Ease.InOutBack));
        animationTweens.Add(s);
    }

    protected void ShootGunFireAnimation(float amountScale = 1f, float durationScale = 1f)
    {
        PlayerActionsBase.Instance.ShakeGlowReaction(2f);
        LaunchAnimationTrigger("Attack");

        ClearAnimationTweens();

        float amount = amountScale;
        float duration = attackDelay * durationScale;
        // Only a fifteenth of the duration is spent kicking back. For example, a 0.3 s duration
        // gives a 0.02 s kick and a 0.28 s return.
        float attackDuration = duration / 15;
        float returnDuration = duration - attackDuration;

        var s = DOTween.Sequence();
        s.Join(Container.DOLocalMove(defaultContainerPosition + new Vector3(0, 0, -0.5f * amount), attackDuration).SetEase(Ease.Linear));
        s.Join(Container.DOLocalRotateQuaternion(Quaternion.Euler(3 * amount, 0 * amount, UnityEngine.Random.Range(-20 * amount, 20 * amount)) * defaultContainerRotation, attackDuration).SetEase(Ease.Linear));
        animationTweens.Add(s);

        s = DOTween.Sequence();
        s.PrependInterval(attackDuration);
        s.Append(Container.DOLocalMove(defaultContainerPosition, returnDuration).SetEase(Ease.InOutBack));
        s.Join(Container.DOLocalRotateQuaternion(defaultContainerRotation, returnDuration).SetEase(Ease.InOutBack));
        animationTweens.Add(s);
    }

    protected void MachineGunFireAnimation(float amountScale = 1f, float durationScale = 1f)
    {
        LaunchAnimationTrigger("Attack");

        ClearAnimationTweens();

        // amount is fixed at 1 here, so amountScale only scales the backward kick and not the
        // rotation.
        float amount = 1f;
        float duration = attackDelay * durationScale;
        float attackDuration = duration / 15;
        float returnDuration = duration - attackDuration;

        var s = DOTween.Sequence();
        // The random vertical jitter of up to 0.02 makes repeated shots differ slightly.
        s.Join(Container.DOLocalMove(defaultContainerPosition + new Vector3(0, UnityEngine.Random.Range(0, 0.02f), -0.1f * amountScale), attackDuration).SetEase(Ease.Linear));
        s.Join(Container.DOLocalRotateQuaternion(Quaternion.Euler(1 * amount, 0 * amount, UnityEngine.Random.Range(-5 * amount, 5 * amount)) * defaultContainerRotation, attackDuration).SetEase(Ease.Linear));
        animationTweens.Add(s);

        s = DOTween.Sequence();
        s.PrependInterval(attackDuration);
        s.Append(Container.DOLocalMove(defaultContainerPosition, returnDuration).SetEase(Ease.InOutBack));
        s.Join(Container.DOLocalRotateQuaternion(defaultContainerRotation, returnDuration).SetEase(Ease.InOutBack));
        animationTweens.Add(s);
    }

    private void PlayReadyToShootSound()
    {
        if (state != WeaponState.Thrown)
            AudioManager.Instance.PlayClip(SFXReadyToShoot, transform.position, 1f, AudioManager.Instance.mixerSfxEnvironment, 128, false, false, true, true);
    }
}
