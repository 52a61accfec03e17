using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// J9 pick up, drop and throw; J10 punching; J11 shooting; J24 explosives; J25 glass breaking; J26 slicing and
/// shattering. Each test builds what a level would hold and watches the log for errors thrown in the game's code.
/// </summary>
public class WeaponTests : GameTest
{
    private readonly List<string> errors = new List<string>();

    public WeaponTests()
    {
        Application.logMessageReceived += OnLog;
    }

    /// <summary>The scene singletons a level holds (the player rig makes its own AudioManager).</summary>
    private static StaticParticles Level(bool withAudio = true)
    {
        if (withAudio)
        {
            new GameObject("AudioManager").AddComponent<AudioManager>();
        }
        new GameObject("MaterialDefinitions").AddComponent<MaterialDefinitions>();
        var particles = new GameObject("StaticParticles").AddComponent<StaticParticles>();
        particles.BlackCrystalShatterParticles = Pooled("BlackCrystalShatter");
        particles.GlassShatterParticles = Pooled("GlassShatter");
        return particles;
    }

    /// <summary>A pooled prefab; each gets its own pool id, as the editor gives them.</summary>
    private static GameObject Pooled(string name)
    {
        GameObject prefab = Engine.CreatePrefab(name);
        prefab.AddComponent<PoolableObject>().ID = ++poolIds;
        return prefab;
    }

    private static int poolIds;

    /// <summary>The player's rig (Oculus Touch) in a running level, time running, with the level's effects.</summary>
    private static StaticParticles Player()
    {
        PlayerRig.Build(VrDevice.OculusRift);
        PlayerRig.AddMainScene();
        TimeControl.forcedTimeScale = 1f; // time runs on, as a level script can make it
        new GameObject("Pooler").AddComponent<PoolerScript>();
        PlayerRig.Pose(PlayerRig.Head, new Vector3(0, 1.7f, 0));
        OVRInput.RTouchState.localPosition = new Vector3(0.2f, 1.2f, 0.4f);
        Frames(1);
        return Level(withAudio: false);
    }

    /// <summary>A pistol or other gun as a level holds it: pickup, gun, muzzle, its bullet and muzzle flash prefabs.</summary>
    private static T Firearm<T>(Vector3 position, int ammo) where T : Gun
    {
        GameObject go = Thing("Pistol", position, new Vector3(0.05f, 0.15f, 0.25f));
        go.AddComponent<Rigidbody>().isKinematic = true; // resting where it lies
        foreach (string name in new[] { "Muzzle", "MuzzleFlash", "AttachmentPoint" })
        {
            new GameObject(name).transform.SetParent(go.transform, false);
        }
        go.transform.Find("Muzzle").localPosition = new Vector3(0, 0.05f, 0.15f);
        PlayerRig.Set(go.AddComponent<GunPickup>(), "_attachmentPoint", go.transform.Find("AttachmentPoint"));
        var gun = go.AddComponent<T>();
        gun.ammoMin = ammo;
        gun.ammoMax = ammo + 1;
        PlayerRig.Set(gun, "SFXAttack", AudioClip.Create("gunshot", 4410, 1, 44100, false));
        PlayerRig.Set(gun, "SFXNoAmmo", AudioClip.Create("dry_fire", 4410, 1, 44100, false));
        gun.bulletPrefab = Pooled("Bullet");
        gun.bulletPrefab.AddComponent<SphereCollider>().radius = 0.02f;
        gun.bulletPrefab.AddComponent<Rigidbody>();
        gun.bulletPrefab.AddComponent<Bullet>();
        gun.muzzleFlashPrefab = Pooled("MuzzleFlashEffect");
        var quad = new GameObject("Quad");
        quad.transform.SetParent(gun.muzzleFlashPrefab.transform);
        var flash = gun.muzzleFlashPrefab.AddComponent<MuzzleFlash>();
        flash.QuadRenderer = quad.AddComponent<RendererWrapper>();
        flash.QuadRenderer.Renderer = quad.AddComponent<MeshRenderer>();
        flash.QuadRenderer.Renderer.sharedMaterial = new Material((Shader)null);
        gun.muzzleFlashPrefab.GetComponent<PoolableObject>().PoolableComponents.Add(flash);
        go.SetActive(true);
        return gun;
    }

    /// <summary>Sets how far the right Touch's trigger or grip is pressed and runs a frame.</summary>
    private static void Press(OVRInput.Axis1D axis, float value, int frames = 1)
    {
        OVRInput.RTouchState.axis1D[axis] = value;
        Frames(frames);
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        TimeControl.forcedTimeScale = -1f;
        OVRInput.RTouchState.localPosition = Vector3.zero;
        OVRInput.RTouchState.axis1D.Clear();
        base.Dispose();
    }

    private void OnLog(string message, string stack, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error)
        {
            errors.Add(string.Join("\n", (message + "\n" + stack).Split('\n').Take(6)));
        }
    }

    private void NoErrors() => Assert.True(errors.Count == 0, string.Join("\n", errors));

    /// <summary>An inactive object, so fields can be set before Awake runs on SetActive(true).</summary>
    private static GameObject Thing(string name, Vector3 position, Vector3 size)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    private static Bullet Shoot(Vector3 from, Vector3 direction)
    {
        var go = new GameObject("PlayerBullet");
        go.transform.position = from;
        go.AddComponent<SphereCollider>().radius = 0.02f;
        go.AddComponent<Rigidbody>();
        var bullet = go.AddComponent<Bullet>();
        bullet.additionalContinousCheck = true;
        bullet.LaunchInDirectionWithSpeed(direction, 20f);
        return bullet;
    }

    /// <summary>A unit cube mesh (12 triangles), as a prop's model holds.</summary>
    private static Mesh Cube()
    {
        var mesh = new Mesh();
        mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3(i & 1, (i >> 1) & 1, (i >> 2) & 1) - Vector3.one * 0.5f).ToArray();
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        return mesh;
    }

    [Fact]
    public void J25_ABulletBreaksThePaneIntoShardsThatScatterThenFallAndTheFishTankIsTold()
    {
        Level();
        var pane = Thing("Pane", new Vector3(0, 1, 2), new Vector3(1, 1, 0.02f));
        var shards = new GameObject("Shattered Instance");
        shards.AddComponent<BreakGlassAfter>();
        for (int i = 0; i < 4; i++)
        {
            var shard = new GameObject("Shard" + i);
            shard.AddComponent<MeshRenderer>();
            shard.transform.SetParent(shards.transform);
            shard.transform.localPosition = new Vector3(i % 2 - 0.5f, i / 2 - 0.5f, 0) * 0.5f;
        }
        var tank = new GameObject("FishTank").AddComponent<FishContainer>();
        var fish = new GameObject("Fish").AddComponent<Rigidbody>();
        tank.fishBucket.Add(fish.gameObject);
        var glass = pane.AddComponent<BreakGlass>();
        glass.brokenGlassInstance = shards;
        glass.shatterEventReceiverList = new GlassShatterEventReceiver[] { tank };
        pane.SetActive(true);
        Frames(1);
        Assert.False(shards.activeSelf);
        Assert.True(fish.isKinematic);

        Shoot(new Vector3(0, 1, 1.5f), Vector3.forward);
        Seconds(0.1f);
        Assert.False(pane.activeSelf);
        Assert.True(shards.activeSelf);
        Assert.False(fish.isKinematic);
        Rigidbody[] bodies = shards.GetComponentsInChildren<Rigidbody>();
        Assert.Equal(4, bodies.Length);
        Assert.All(bodies, b => Assert.True(b.velocity.z > 0f && !b.useGravity));

        Seconds(0.5f);
        Assert.All(bodies, b => Assert.True(b.useGravity && b.velocity.y < 0f));
        NoErrors();
    }

    [Fact]
    public void J26_ABladeSlicesABulletInHalfAGunShattersOneAndShatterOrdersAreCarriedOutInTurn()
    {
        StaticParticles particles = Player();
        for (int i = 0; i < 2; i++)
        {
            GameObject half = Engine.CreatePrefab("BulletHalf" + i);
            half.AddComponent<MeshRenderer>();
            half.AddComponent<Rigidbody>();
            particles.BulletFragmentPrefabs.Add(half);
        }
        GameObject katana = Thing("Katana", new Vector3(0, 1, 2), new Vector3(1, 0.05f, 0.05f));
        katana.AddComponent<Rigidbody>().isKinematic = true;
        katana.AddComponent<MeleePickup>().SlicneBullets = true;
        GameObject pistol = Thing("Pistol", new Vector3(5, 1, 2), new Vector3(0.05f, 0.2f, 0.2f));
        pistol.AddComponent<Rigidbody>().isKinematic = true;
        pistol.AddComponent<GunPickup>();
        var props = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            GameObject prop = Thing("Vase" + i, new Vector3(-2 - 2 * i, 1, 2), Vector3.one);
            prop.AddComponent<MeshFilter>().sharedMesh = Cube();
            prop.AddComponent<Shatterable>();
            props.Add(prop);
        }
        foreach (GameObject go in props.Append(katana).Append(pistol))
        {
            go.SetActive(true);
        }
        Frames(1);

        // The blade slows the bullet and cuts it a moment later: two halves part along the blade's side.
        Bullet sliced = Shoot(new Vector3(0, 1, 1.5f), Vector3.forward);
        // The gun shatters a bullet into shards that fade out.
        Bullet shattered = Shoot(new Vector3(5, 1, 1.5f), Vector3.forward);
        GameObject shards = Engine.CreatePrefab("BulletShards");
        shards.AddComponent<BulletShatter>();
        var trail = new GameObject("Trail");
        trail.AddComponent<TrailRenderer>().material = new Material((Shader)null);
        trail.transform.SetParent(shards.transform);
        shattered.shatterPrefab = shards;
        // Three props hit at once are cut two a frame.
        props.ForEach(p => Shoot(p.transform.position - new Vector3(0, 0, 0.8f), Vector3.forward));
        int frames = 0;
        while (props.All(p => p.activeSelf) && frames++ < 20)
        {
            Frames(1);
        }
        Assert.Equal(2, props.Count(p => !p.activeSelf));
        Frames(1);
        Assert.All(props, p => Assert.False(p.activeSelf));
        Assert.True(Exploder.FragmentPool.Instance.Pool.Count(f => f.IsActive) >= 6);

        Seconds(0.1f);
        Assert.True(sliced == null);
        Rigidbody[] halves = Object.FindObjectsOfType<FadeAndDestroyBullet>().Select(h => h.GetComponent<Rigidbody>()).OrderBy(h => h.name).ToArray();
        Assert.Equal(2, halves.Length);
        Assert.Equal((-1f, 1f), (halves[0].velocity.x, halves[1].velocity.x));
        Assert.True(shattered == null);
        Assert.NotNull(Object.FindObjectOfType<BulletShatter>());
        Seconds(0.6f);
        Assert.Null(Object.FindObjectOfType<BulletShatter>());
        Assert.Empty(Object.FindObjectsOfType<FadeAndDestroyBullet>());
        NoErrors();
    }

    /// <summary>
    /// A bullet a blade is slicing is switched off and drifts on slowly until it is cut; when two physics steps fall
    /// in that moment, its drift into the player's hit sphere does not count as a hit.
    /// </summary>
    [Fact]
    public void ABulletBeingSlicedJustBeforeTheFaceDoesNotKillThePlayer()
    {
        Player();
        GameObject katana = Thing("Katana", new Vector3(2f, 1f, 2f), new Vector3(1f, 0.05f, 0.05f));
        var blade = katana.AddComponent<MeleePickup>();
        katana.SetActive(true);
        do
        {
            Frames(1);
        }
        while (Mathf.Repeat(Time.time, Time.fixedDeltaTime) < Time.fixedDeltaTime - 0.005f);
        Bullet bullet = Shoot(PlayerRig.Head.position + new Vector3(0f, 0f, 0.26f), Vector3.back);
        PlayerActionsBase.Instance.customCollider.RegisterBody(bullet.gameObject); // as an enemy's gun does
        bullet.SliceInHalf(Vector3.right, blade); // as the blade's collision handling does
        Seconds(0.2f);
        Assert.True(bullet == null);
        Assert.False(PlayerActionsBase.Instance.IsDead());
        NoErrors();
    }

    [Fact]
    public void J11_TheTriggerFiresAPooledBulletFromTheHeldGunUntilItsAmmoIsSpent()
    {
        Player();
        Thing("Wall", new Vector3(0, 1, 4), new Vector3(10, 10, 0.2f)).SetActive(true);
        PistolGun gun = Firearm<PistolGun>(PlayerRig.RightTouch.transform.position, ammo: 2);
        Seconds(0.3f);
        Press(OVRInput.Axis1D.PrimaryHandTrigger, 1f, 2);
        Assert.Equal(gun.gameObject, PlayerRig.Right.CurrentPickup.GameObject);
        Assert.Equal(2, gun.ammoCount);
        Seconds(0.5f);

        // The bullet leaves the muzzle along it, taken from the pool, and goes back to the pool at the wall.
        Press(OVRInput.Axis1D.PrimaryIndexTrigger, 1f);
        Bullet bullet = Object.FindObjectOfType<Bullet>();
        Assert.Equal(1, gun.ammoCount);
        Assert.Equal(Folders.Bullets, bullet.transform.parent);
        Assert.Equal(gun.muzzle.position, bullet.transform.position);
        Assert.Equal(gun.muzzle.forward * gun.bulletSpeed, bullet.BulletRigidbody.velocity);
        Assert.True(Object.FindObjectOfType<MuzzleFlash>().isActiveAndEnabled);
        Seconds(0.3f);
        Assert.True(bullet != null && !bullet.gameObject.activeSelf);
        Assert.Equal(PoolerScript.Instance.transform, bullet.transform.parent.parent);

        // The last round goes; then the empty gun does not fire.
        Press(OVRInput.Axis1D.PrimaryIndexTrigger, 0f, 50);
        Press(OVRInput.Axis1D.PrimaryIndexTrigger, 1f);
        Assert.Equal(0, gun.ammoCount);
        Assert.Single(Object.FindObjectsOfType<Bullet>());
        Press(OVRInput.Axis1D.PrimaryIndexTrigger, 0f, 50);
        Assert.Empty(Object.FindObjectsOfType<Bullet>());
        Press(OVRInput.Axis1D.PrimaryIndexTrigger, 1f);
        Assert.Empty(Object.FindObjectsOfType<Bullet>());
        NoErrors();
    }

    [Fact]
    public void J11_AnInfiniteAmmoUziRolledNoRoundsStillFiresAlongItsMuzzle()
    {
        Player();
        new GameObject("AI").AddComponent<EvneTiaManager>(); // the Uzi alerts the enemies around
        UziGun uzi = Firearm<UziGun>(PlayerRig.RightTouch.transform.position, ammo: 0);
        uzi.InfiniteAmmo = true;
        Seconds(0.3f);
        Press(OVRInput.Axis1D.PrimaryHandTrigger, 1f, 2);
        Seconds(0.5f);
        Press(OVRInput.Axis1D.PrimaryIndexTrigger, 1f, 60); // held past the attack delay, when the series starts
        Bullet bullet = Object.FindObjectOfType<Bullet>();
        Assert.Equal(uzi.muzzle.forward.normalized, bullet.BulletRigidbody.velocity.normalized);
        NoErrors();
    }

    [Fact]
    public void J9_AnItemInReachIsHeldOnGripLetGoWithTheHandsVelocityAndAGunIsTakenFromAnEnemysHand()
    {
        EvneTiaManager manager = EnemyFixture.Level();
        PlayerRig.AddMainScene();
        // The Vive set to the hold-on-grip scheme its platform settings offer.
        Object.FindObjectOfType<VrGame>().platformSettingsList.First(p => p.deviceType == VrDevice.HtcVive).controleScheme = ControleScheme.ClassicHold;
        SteamVR_TrackedController input = PlayerRig.Vive(Controller.RightController);
        Transform hand = PlayerRig.RightTouch.transform;
        PlayerRig.Pose(hand, new Vector3(0.2f, 1.2f, 0.4f));
        GameObject bottle = Thing("Bottle", hand.position, new Vector3(0.08f, 0.25f, 0.08f));
        var item = bottle.AddComponent<ThrowableItemVR>();
        bottle.SetActive(true);
        Seconds(0.3f);
        Assert.True(item.Rigidbody.isKinematic);

        // Held on grip, on the hand's snap point.
        input.gripped = true;
        Frames(2);
        Assert.Equal(item, PlayerRig.Right.CurrentPickup.GetPickup());
        Assert.True(item.IsPickedUp && item.Rigidbody.isKinematic);
        Assert.Equal(PlayerRig.RightTouch.objectSnap, bottle.transform.parent);

        // Let go with the hand still: it drops from where it is.
        Seconds(0.3f);
        input.gripped = false;
        Frames(2);
        Assert.Null(PlayerRig.Right.CurrentPickup);
        Assert.False(item.IsPickedUp || item.Rigidbody.isKinematic);
        Assert.Equal(Folders.Pickups, bottle.transform.parent);
        Seconds(0.2f);
        Assert.True(item.Rigidbody.velocity.y < -1f);

        // Taken again and flung forward with a flick: it leaves the hand along the swing, faster.
        bottle.transform.position = hand.position;
        item.Rigidbody.isKinematic = true;
        Seconds(0.3f);
        input.gripped = true;
        Seconds(0.3f);
        for (int i = 1; i <= 10; i++)
        {
            PlayerRig.Pose(hand, new Vector3(0.2f, 1.2f, 0.4f + 0.03f * i));
            hand.rotation = Quaternion.Euler(-6f * i, 0f, 0f);
            Frames(1);
        }
        Vector3 swing = PlayerRig.RightTouch.physics.velocity;
        input.gripped = false;
        Frames(1);
        Assert.Null(PlayerRig.Right.CurrentPickup);
        Assert.True(Vector3.Angle(swing, item.Rigidbody.velocity) < 5f && item.Rigidbody.velocity.magnitude > swing.magnitude);

        // A two-degree turn of the hand across the half-turn mark reads as two degrees, not the long way round.
        hand.rotation = Quaternion.Euler(0f, 179f, 0f);
        Frames(2);
        hand.rotation = Quaternion.Euler(0f, -179f, 0f);
        Frames(1);
        Assert.InRange(PlayerRig.RightTouch.physics.angularVelocity.magnitude * Time.unscaledDeltaTime, 1.9f, 2.1f);

        // An enemy's pistol grabbed from its hand: the enemy is stunned and disarmed, the gun is the player's.
        Seconds(1f);
        EnemyFixture.Factory(EnemyFixture.EnemyPrefab(), new Vector3(0.3f, 0f, 1.1f), EnemyFixture.Initer(WeaponSelector.Pistol));
        Frames(2);
        EvneTiaController enemy = manager.controllers.Single();
        Transform enemyGun = enemy.weapon.transform;
        for (int i = 0; i < 30; i++)
        {
            PlayerRig.Pose(hand, enemyGun.position);
            Frames(1);
        }
        input.gripped = true;
        Frames(1);
        GunPickup gun = PlayerRig.Right.CurrentPickup.GunPickupObject;
        Assert.True(gun != null && gun.GrabbedFromAliveEnemy && gun.IsPickedUp);
        Assert.Equal(PlayerRig.RightTouch.objectSnap, gun.transform.parent);
        Assert.True(enemy.IsStunned());
        Assert.IsType<MeleeEvneTiaWeapon>(enemy.weapon);
        NoErrors();
    }

    [Fact]
    public void J24_AnArmedExplosiveBlowsUpPushesBodiesAndKillsTheEnemyInReach()
    {
        EvneTiaManager manager = EnemyFixture.Level();
        EnemyFixture.Factory(EnemyFixture.EnemyPrefab(), new Vector3(0f, 0f, 8f), EnemyFixture.Initer(WeaponSelector.Pistol));
        GameObject crate = Thing("Crate", new Vector3(-2f, 0.3f, 8f), Vector3.one * 0.5f);
        Rigidbody crateBody = crate.AddComponent<Rigidbody>();
        GameObject barrel = Thing("Barrel", new Vector3(1f, 0.5f, 8f), new Vector3(0.5f, 1f, 0.5f));
        barrel.AddComponent<Rigidbody>();
        var explosive = barrel.AddComponent<Explosive>();
        PlayerRig.Set(explosive, "armOnInstantiate", true);
        explosive.countdown = 0.5f;
        explosive.blastwavePrefab = Engine.CreatePrefab("Blastwave");
        explosive.blastwavePrefab.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        explosive.blastwavePrefab.AddComponent<Explosion>();
        crate.SetActive(true);
        barrel.SetActive(true);
        Frames(2);
        EvneTiaController enemy = manager.controllers.Single();
        Assert.Equal(ExplosiveState.Armed, explosive.state);

        Seconds(0.4f);
        Assert.Null(Object.FindObjectOfType<Explosion>());
        Assert.True(enemy != null);
        Seconds(0.2f);
        Assert.Equal(ExplosiveState.Exploding, explosive.state);
        Assert.NotNull(Object.FindObjectOfType<Explosion>());
        Seconds(1f);
        Assert.True(explosive == null);
        Assert.True(enemy == null);
        Assert.Empty(manager.controllers);
        Assert.True(crateBody.velocity.x < -1f);
        NoErrors();
    }

    /// <summary>The right fist (Vive, trigger held) closes in on the target along +z at the given speed, to just before it.</summary>
    private static void Punch(Transform target, float speed)
    {
        for (int i = 0; i * speed / 90f < 0.45f; i++)
        {
            PlayerRig.Pose(PlayerRig.RightTouch.transform, target.position - Vector3.forward * (0.6f - i * speed / 90f));
            Frames(1);
        }
    }

    [Fact]
    public void J10_AFastFistStunsOrShattersWhatItHitsWithACooldownBetweenHits()
    {
        EnemyFixture.Level();
        GameObject prefab = EnemyFixture.EnemyPrefab();
        prefab.GetComponentInChildren<EvneTiaBody>().stunImpactParticles = Pooled("StunImpact");
        EnemyFixture.Factory(prefab, new Vector3(0f, 0f, 1.2f), EnemyFixture.Initer(WeaponSelector.Melee));
        Frames(2);
        EvneTiaController enemy = EvneTiaManager.CURRENT.controllers.Single();
        EvneTiaBody body = enemy.enemyBody;
        BodyPartMeshCutter head = body.bodyMeshCutter.GetBodyPart(BodyMeshCutter.BodyPart.Head);
        PlayerRig.Vive(Controller.RightController).triggerPressed = true;

        // A fist at about 2 m/s stuns the body it strikes.
        Punch(body.transform.Find("Hips/Torso"), 2.2f);
        Assert.True(enemy.IsStunned() && body.HasEverBeenStunned);
        Assert.True(PlayerRig.Right.hitTime > 0f);
        Assert.False(head.IsCutOff());

        // Straight after, even a fast fist does nothing until the cooldown is over; then it shatters the head.
        Punch(body.head.transform, 5f);
        Assert.False(head.IsCutOff());
        Seconds(0.5f);
        Punch(body.head.transform, 5f);
        Assert.True(head.IsCutOff());
        NoErrors();
    }

    [Fact]
    public void J10_ATakedownStunsThenKillsAndPushesTheBodyAlongTheStrike()
    {
        EnemyFixture.Level();
        GameObject prefab = EnemyFixture.EnemyPrefab();
        prefab.GetComponentInChildren<EvneTiaBody>().stunImpactParticles = Pooled("StunImpact");
        prefab.GetComponentInChildren<BodyMeshCutter>().Particles = Pooled("TakedownHit");
        EnemyFixture.Factory(prefab, new Vector3(0f, 0f, 1.2f), EnemyFixture.Initer(WeaponSelector.Melee));
        Frames(2);
        EvneTiaController enemy = EvneTiaManager.CURRENT.controllers.Single();
        EvneTiaBodyPart torso = enemy.enemyBody.transform.Find("Hips/Torso").GetComponent<EvneTiaBodyPart>();

        // Struck toward world -Z, as a player facing back strikes: first a stun, then the kill shoves the torso that way.
        torso.TakeDownAttackReaction(Vector3.back);
        Assert.True(enemy.IsStunned());
        torso.TakeDownAttackReaction(Vector3.back);
        Assert.True(enemy == null || enemy.IsDead);
        Assert.True(torso.GetComponent<ConstantForce>().force.z < -2000f);
        NoErrors();
    }
}
