using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A bullet from the player's guns (no owner) or an enemy's (owner set). It flies straight at its
/// launch velocity in game time, moved by the physics steps, so it stands still while time does.
/// What it hits decides its end: glass breaks and lets it through, enemy parts and simple AI parts
/// take it themselves, a weapon blade may slice it, anything else stops it with an impact. A bullet
/// that is done goes back to its pool, or is destroyed when it has none.
/// </summary>
public class Bullet : MonoBehaviour
{
    public EvneTiaWeapon owner;
    public Gun Weapon;

    /// <summary>
    /// Shot the bullet belongs to, -1 for none; an uzi gives every bullet of one trigger pull the
    /// same id.
    /// </summary>
    public int ShotId = -1;
    public float punchingPower = 1f;

    /// <summary>
    /// Also checks ahead along each physics step, so a fast bullet cannot pass through thin
    /// colliders between two steps.
    /// </summary>
    public bool additionalContinousCheck;
    public GameObject enemyImpactParticlesPrefab;
    public GameObject wallImpactParticlesPrefab;

    /// <summary>
    /// Shards spawned when the bullet shatters.
    /// </summary>
    public GameObject shatterPrefab;

    /// <summary>
    /// Game seconds after the launch until a bullet that hit nothing is taken away.
    /// </summary>
    public float lifeTime = 10f;

    /// <summary>
    /// Game seconds the bullet and its trail stay hidden after DelayBulletAndTrailAppearance.
    /// </summary>
    public float appearanceDelay = 0.02f;

    /// <summary>
    /// Speed at which the two halves of a sliced bullet part.
    /// </summary>
    public float halvesSpeed = 1f;

    private const float SliceDelay = 0.025f;

    private Rigidbody body;
    private Collider ownCollider;
    private Vector3 preservedVelocity;
    private int parentWeaponId;
    private float launchTime;
    private float appearTime = -1f;
    private int playerLayer;

    public Rigidbody BulletRigidbody
    {
        get
        {
            if (body == null)
            {
                body = GetComponent<Rigidbody>();
            }
            return body;
        }
    }

    private void Awake()
    {
        ownCollider = GetComponent<Collider>();
        playerLayer = LayerMask.NameToLayer("Player");
    }

    /// <summary>
    /// A bullet that was only given a velocity, as the simple AI guns do, is launched with it.
    /// </summary>
    private void Start()
    {
        if (preservedVelocity == Vector3.zero && BulletRigidbody.velocity != Vector3.zero)
        {
            LaunchInDirectionWithSpeed(BulletRigidbody.velocity, BulletRigidbody.velocity.magnitude);
        }
    }

    /// <summary>
    /// Hits on the weapon that fired it, or on anything under that weapon, are ignored.
    /// </summary>
    public void SetParentWeaponId(GameObject weapon)
    {
        parentWeaponId = weapon.GetInstanceID();
    }

    /// <summary>
    /// Starts a new flight, also for a bullet taken again from its pool.
    /// </summary>
    public void LaunchInDirectionWithSpeed(Vector3 direction, float speed)
    {
        enabled = true;
        ownCollider.enabled = true;
        preservedVelocity = direction.normalized * speed;
        BulletRigidbody.useGravity = false;
        BulletRigidbody.velocity = preservedVelocity;
        launchTime = Time.time;
    }

    public Vector3 GetPreservedVelocity()
    {
        return preservedVelocity;
    }

    /// <summary>
    /// Hides the bullet and its trail sockets for appearanceDelay, so it shows up ahead of the
    /// muzzle instead of inside the gun.
    /// </summary>
    public void DelayBulletAndTrailAppearance()
    {
        SetVisible(false);
        appearTime = Time.time + appearanceDelay;
    }

    private void SetVisible(bool visible)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = visible;
        }
        foreach (TrailSocket socket in GetComponentsInChildren<TrailSocket>())
        {
            socket.enabled = visible;
        }
    }

    private void Update()
    {
        if (appearTime >= 0f && Time.time >= appearTime)
        {
            SetVisible(true);
            appearTime = -1f;
        }
        if (Time.time - launchTime > lifeTime)
        {
            DestroyBullet();
        }
    }

    /// <summary>
    /// The launch velocity is given back every step, whatever a contact did to it. With the
    /// continuous check, a hit found ahead within this step shortens the step so the bullet ends it
    /// inside what it hits, halfway through the stretch of it on the way: touching it even when it
    /// moves away within the step (a stunned enemy sliding off), never through it.
    /// </summary>
    private void FixedUpdate()
    {
        BulletRigidbody.velocity = preservedVelocity;
        if (!additionalContinousCheck)
        {
            return;
        }
        float step = preservedVelocity.magnitude * Time.fixedDeltaTime;
        RaycastHit[] hits = Physics.RaycastAll(transform.position, preservedVelocity, step, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider == ownCollider || IsFromParentWeapon(hits[i].collider.transform) || hits[i].collider.gameObject.layer == playerLayer)
            {
                continue;
            }
            // Where the flight would leave it again within this step, by a ray cast back from the step's end.
            Vector3 direction = preservedVelocity.normalized;
            RaycastHit exit;
            float through = hits[i].collider.Raycast(new Ray(transform.position + direction * step, -direction), out exit, step - hits[i].distance) ? step - exit.distance : step;
            BulletRigidbody.velocity = direction * ((hits[i].distance + through) / 2f / Time.fixedDeltaTime);
            return;
        }
    }

    private bool IsFromParentWeapon(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            if (t.gameObject.GetInstanceID() == parentWeaponId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The player's body is left to the player's own collider, which tells a hit from a near miss.
    /// </summary>
    private void OnCollisionEnter(Collision col)
    {
        if (!enabled)
        {
            return;
        }
        Collider other = col.collider;
        if (IsFromParentWeapon(other.transform) || other.gameObject.layer == playerLayer)
        {
            Physics.IgnoreCollision(ownCollider, other);
            return;
        }
        Vector3 point = col.contacts.Length > 0 ? col.contacts[0].point : transform.position;
        Vector3 normal = col.contacts.Length > 0 ? col.contacts[0].normal : -preservedVelocity.normalized;

        BreakGlass glass = other.GetComponent<BreakGlass>();
        if (glass != null)
        {
            glass.Break();
            glass.InitRadialScattering(point, preservedVelocity);
            Physics.IgnoreCollision(ownCollider, other);
            return;
        }
        if (TakesBulletsItself(other))
        {
            return;
        }
        Shatterable shatterable = other.GetComponentInParent<Shatterable>();
        if (shatterable != null)
        {
            ShatterableScheduler.Add(new ShatterOrder().ShatterNoForce(shatterable));
        }
        GunPickup gunPickup = other.GetComponentInParent<GunPickup>();
        if (gunPickup != null)
        {
            // A blade that slices bullets does it from its own collision handling.
            if (!gunPickup.SlicneBullets)
            {
                Shatter(Vector3.Reflect(preservedVelocity, normal) * 0.1f, false);
                MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(AudioManager.AudioClipsGameObjects["Sounds/bullet_hit_gun"], point, 0.1f);
            }
            return;
        }
        DestroyBullet();
        if (wallImpactParticlesPrefab != null)
        {
            StaticParticles.InstantiateParticles(wallImpactParticlesPrefab, point, Quaternion.FromToRotation(Vector3.up, normal));
        }
        MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(AudioManager.AudioClipsGameObjects["Sounds/bullet_hit_wall"], point, 0.1f);
    }

    /// <summary>
    /// Enemy parts, and the parts of simple AI enemies, react to a bullet in their own collision
    /// handling and take it away there.
    /// </summary>
    private static bool TakesBulletsItself(Collider other)
    {
        GameObject target = other.attachedRigidbody != null ? other.attachedRigidbody.gameObject : other.gameObject;
        return target.GetComponent<EvneTiaBodyPart>() != null
            || target.GetComponent<SimpleAIBodyPartBulletAbsorber>() != null
            || other.GetComponent<SimpleAIBulletAbsorber>() != null;
    }

    /// <summary>
    /// Leaves the trails behind where the bullet ended and takes the bullet away.
    /// </summary>
    public void DestroyBullet()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        foreach (TrailSocket socket in GetComponentsInChildren<TrailSocket>())
        {
            socket.Unpin();
        }
        ownCollider.enabled = false;
        if (PoolerScript.Instance != null && GetComponent<PoolableObject>() != null)
        {
            PoolerScript.Instance.PoolObject(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Bursts into shards that fly off along direction.
    /// </summary>
    public void Shatter(Vector3 direction, bool playSound)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (shatterPrefab != null)
        {
            GameObject shards = Instantiate(shatterPrefab, transform.position, transform.rotation);
            shards.transform.SetParent(Folders.Debris);
            foreach (Rigidbody shard in shards.GetComponentsInChildren<Rigidbody>())
            {
                shard.velocity = direction + Random.insideUnitSphere;
            }
        }
        DestroyBullet();
        if (playSound)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(AudioManager.AudioClipsGameObjects["Sounds/shatterable_shatter"], transform.position, 0.2f);
        }
    }

    /// <summary>
    /// Cuts the bullet in two along the plane with the given normal: its two half models part to
    /// either side and fade. Sliced by a blade, it is first slowed and cut a moment later by
    /// DelayedBulletSlice, which calls this again without the blade.
    /// </summary>
    public void SliceInHalf(Vector3 tangent, MeleePickup slicer = null)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (slicer != null)
        {
            if (GetComponent<DelayedBulletSlice>() == null)
            {
                gameObject.AddComponent<DelayedBulletSlice>().Setup(tangent, SliceDelay);
            }
            return;
        }
        List<GameObject> halves = MonoBehaviourSingleton<StaticParticles>.Instance.InstantiateBulletFragments(transform);
        for (int i = 0; i < halves.Count; i++)
        {
            halves[i].transform.SetParent(Folders.Debris);
            Rigidbody half = halves[i].GetComponent<Rigidbody>();
            if (half != null)
            {
                half.useGravity = false;
                half.velocity = BulletRigidbody.velocity + tangent.normalized * (i % 2 == 0 ? halvesSpeed : -halvesSpeed);
            }
            halves[i].AddComponent<FadeAndDestroyBullet>();
        }
        DestroyBullet();
        MonoBehaviourSingleton<AudioManager>.Instance.PlaySound(AudioManager.AudioClipsGameObjects["Sounds/swordsliceAudio"], transform.position, 0.1f);
    }
}
