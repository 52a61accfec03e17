/*
 * Tests of enemy spawning, behaviour, damage and death, and of the simpler shooters. Each test
 * builds the level with EnemyFixture.Level, adds its enemies through a factory, a spawner or by
 * hand, runs the game with Frames and Seconds, and then asserts on the resulting state. A log
 * handler registered in the constructor gathers every error and exception logged during the test.
 * Each test calls AssertNoErrors after its assertions, so a logged error fails the test even when
 * every assertion holds. Dispose removes the handler before the base teardown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>
/// J15 to J18: enemy spawning, AI, damage and death, simple AI enemies and turrets.
/// </summary>
public class EnemyTests : GameTest
{
    /// <summary>
    /// Holds the Error and Exception logs, each with the first six lines of its stack. xUnit makes
    /// a new instance for each test, so the list holds only the logs of one test.
    /// </summary>
    private readonly List<string> errors = new List<string>();

    public EnemyTests()
    {
        // Subscribing in the constructor means that logs from the fixture setup inside each test
        // are caught as well.
        Application.logMessageReceived += OnLog;
    }

    private void OnLog(string message, string stack, LogType type)
    {
        // Warnings and plain logs are ignored; only Error and Exception count as failures.
        if (type == LogType.Exception || type == LogType.Error)
        {
            // A null stack is treated as empty. Cutting the stack to six lines keeps the failure
            // text short: a 20-line stack adds only its first 6 lines.
            errors.Add(message + "\n" + string.Join("\n", (stack ?? "").Split('\n').Take(6)));
        }
    }

    public override void Dispose()
    {
        // The event is static, so without this the finished instance would keep collecting logs
        // from later tests into a list that nobody reads.
        Application.logMessageReceived -= OnLog;
        base.Dispose();
    }

    [Fact]
    public void SpawnerBringsInEnemiesFromItsTemplateSetUpByTheIniterRegisteredAndCounted()
    {
        EvneTiaManager manager = EnemyFixture.Level();
        // The factory sits on a prefab object and acts as a template for the spawner. The test
        // expects that no EvneTiaFactory is left in the scene afterwards.
        GameObject template = Engine.CreatePrefab("GruntFactory");
        template.AddComponent<MeshRenderer>();
        var templateFactory = template.AddComponent<EvneTiaFactory>();
        templateFactory.Prefab = EnemyFixture.EnemyPrefab();
        templateFactory.Initer = EnemyFixture.Initer(WeaponSelector.Pistol, "Grunt").gameObject;

        var spawnerObject = new GameObject("Spawner");
        // The spawner is inactive while its templates, counts and point are set, so it wakes only
        // once it is fully configured.
        spawnerObject.SetActive(false);
        var spawner = spawnerObject.AddComponent<EvneTiaSpawner>();
        spawner.Templates.Add(templateFactory);
        // Three enemies in all, at most two alive at once, 0.5 s apart. In 2 s both slots fill and
        // one enemy is still to come, so EnemiesLeft goes from 3 to 1.
        spawner.EnemiesLeft = 3;
        spawner.MaxEnemiesOnScene = 2;
        spawner.SpawnDelay = 0.5f;
        // This is the only spawn point, 10 m in front of the origin, where the player stands.
        EnemyFixture.Child(spawnerObject.transform, "Point", new Vector3(0f, 0f, 10f)).AddComponent<EvneTiaSpawnerPoint>();
        spawnerObject.SetActive(true);
        Seconds(2f);

        // Two come in (the cap), each queued with the manager and spawned from the copied factory, which is gone.
        Assert.Equal(2, manager.controllers.Count);
        Assert.Equal(2, manager.GetCurrentEnemyCount());
        Assert.Equal(1, spawner.EnemiesLeft);
        Assert.Empty(Object.FindObjectsOfType<EvneTiaFactory>());
        foreach (EvneTiaController enemy in manager.controllers)
        {
            Assert.Equal("Grunt", enemy.name);
            Assert.IsType<GunEvneTiaWeapon>(enemy.weapon);
            // The pistol named by the initer must be parented to the animator's right-hand bone.
            Assert.Equal(enemy._animator.RightHand, enemy.weapon.transform.parent);
            Assert.Equal(AIArchetypeSelector.Offensive, enemy.CurrentArchetype);
            // Outside endless mode the spawn effect is skipped: each part is shown whole at once.
            Renderer part = enemy.enemyBody.bodyMeshCutter.GetBodyPart(BodyMeshCutter.BodyPart.Head).GetComponent<Renderer>();
            // Reading material gives the part's own material instance, made on first access, so
            // these are the values on that instance.
            Assert.Equal(1.5f, part.material.GetFloat("_ColorSwap"));
            Assert.Equal(0f, part.material.GetFloat("_Cutoff"));
        }
        AssertNoErrors();
    }

    [Fact]
    public void AwareEnemyWalksToAPickedLocationInSightOfThePlayerThenAimsAndShootsAtHim()
    {
        EnemyFixture.Level();
        // A wall between the enemy and the player: from its spawn point the player is out of sight.
        var wall = new GameObject("Wall") { layer = EnemyFixture.Environment };
        // The wall is 8 m wide and 3 m high and stands at z 6, between the spawn at z 12 and the
        // head at 1.7 m. It is on the Environment layer, which is part of the enemy's sight mask.
        wall.transform.position = new Vector3(0f, 1.5f, 6f);
        wall.AddComponent<BoxCollider>().size = new Vector3(8f, 3f, 0.4f);
        EvneTiaIniter initer = EnemyFixture.Initer(WeaponSelector.Pistol);
        initer.StartAware = true;
        EnemyFixture.Factory(EnemyFixture.EnemyPrefab(), new Vector3(0f, 0f, 12f), initer);
        // One frame lets the factory's Start spawn the enemy. Single then requires exactly one
        // controller and throws otherwise.
        Frames(1);
        EvneTiaController enemy = EvneTiaManager.CURRENT.controllers.Single();

        // Records each distinct behaviour once, in the order first seen, so actions[0] and
        // actions[1] are the first two behaviours.
        var actions = new List<System.Type>();
        EnvironmentProbe probe = null;
        Bullet shot = null;
        // Runs for at most 900 frames and stops on the first frame in which any Bullet exists.
        for (int i = 0; i < 900 && shot == null; i++)
        {
            Frames(1);
            if (enemy.CurrentBehavior != null && !actions.Contains(enemy.CurrentBehavior)) actions.Add(enemy.CurrentBehavior);
            // The first probe taken is checked on the same frame it appears: it must be taken,
            // must see the player and must be the agent's destination.
            if (probe == null && enemy.CurrentProbe != null)
            {
                probe = enemy.CurrentProbe;
                Assert.True(probe.IsTaken && probe.LineOfSightToPlayer);
                Assert.Equal(probe.Position, enemy._agent.destination);
            }
            shot = Object.FindObjectOfType<Bullet>();
        }

        // Out of sight it seeks: it takes and heads for a probe that the AI environment made on the nav mesh and that
        // sees the player.
        Assert.Equal(typeof(EvneTiaController.SeekBehaviour), actions[0]);
        Assert.Contains(probe, AIEnvironment.GetEnvironmentProbes());
        // The enemy must end more than 3 m from its spawn point, which shows it moved to its probe
        // and did not fire from where it stood.
        Assert.True(Vector3.Distance(enemy.transform.position, new Vector3(0f, 0f, 12f)) > 3f);
        // In sight, with the player unarmed, it charges and fires its pistol at the player's head or hands.
        Assert.Equal(typeof(EvneTiaController.GunChargeBehaviour), actions[1]);
        Assert.NotNull(shot);
        Assert.Equal(enemy.weapon, shot.owner);
        Vector3 toPlayer = PlayerRig.Head.position - shot.transform.position;
        // The direction is measured from where the bullet was found to the head. The 10-degree
        // bound leaves room for shots aimed at a hand.
        Assert.True(Vector3.Angle(shot.GetPreservedVelocity(), toPlayer) < 10f);
        AssertNoErrors();
    }

    [Fact]
    public void UnarmedEnemyRunsToAGunLyingNearbyGrabsItWithThePickUpAnimationAndHoldsItsEnemyVersion()
    {
        EnemyFixture.Level();
        EvneTiaIniter initer = EnemyFixture.Initer(WeaponSelector.Melee);
        initer.StartAware = true;
        GameObject prefab = EnemyFixture.EnemyPrefab();
        EnemyFixture.Factory(prefab, new Vector3(0f, 0f, 10f), initer);
        // The gun lies at (2, 0.08, 8), about 2.83 m from the spawn at (0, 0, 10), while the
        // player is 10 m away.
        GameObject lyingGun = Object.Instantiate(prefab.GetComponent<EvneTiaController>().PistolWeaponPrefab.GetComponent<EvneTiaWeapon>().pickupPrefab,
            new Vector3(2f, 0.08f, 8f), Quaternion.identity);
        Frames(1);
        EvneTiaController enemy = EvneTiaManager.CURRENT.controllers.Single();
        Assert.IsType<MeleeEvneTiaWeapon>(enemy.weapon);

        var actions = new List<System.Type>();
        // Runs for at most 450 frames and stops once HasGunWeapon reports a gun.
        for (int i = 0; i < 450 && !enemy.HasGunWeapon(); i++)
        {
            Frames(1);
            if (enemy.CurrentBehavior != null && !actions.Contains(enemy.CurrentBehavior)) actions.Add(enemy.CurrentBehavior);
        }

        // The gun, nearer than the player, is picked over a punch: the enemy runs to it and takes it at the grab frame.
        Assert.Equal(typeof(EvneTiaController.WeaponPickupBehaviour), actions[0]);
        Assert.IsType<GunEvneTiaWeapon>(enemy.weapon);
        // The distance is taken from a point 1 m above the enemy's root, so the 1.25 m bound holds
        // only when the enemy stands beside the gun.
        Assert.True(Vector3.Distance(enemy.transform.position + Vector3.up, lyingGun.transform.position) < 1.25f);
        Assert.False(lyingGun.activeSelf);
        // The lying gun is hidden and has lost its Pickup component, while the enemy now holds a
        // new GunEvneTiaWeapon.
        Assert.Null(lyingGun.GetComponent<Pickup>());
        Assert.Equal(enemy._animator.RightHand, enemy.weapon.transform.parent);
        AssertNoErrors();
    }

    [Fact]
    public void BulletBreaksTheHelmetAndStunsThenShattersTheHeadAndKillsTheKillIsCountedAndSavedInEndlessMode()
    {
        EvneTiaManager manager = EnemyFixture.Level();
        // Endless mode, the level info and the kill count are static state; the finally block
        // resets them so later tests do not start in endless mode.
        LevelSetupVR.IsEndless = true;
        LevelSetupVR.CurrentLevelInfo = new LevelInfo { SceneFileName = "EndlessArena" };
        LevelSetupVR.CurrentGameKills = 0;
        try
        {
            // The Helmet preset armours only the head, and the initer selects it by that name.
            manager.ArmorPresets.Add(new ArmorPreset { Name = "Helmet", BodyParts = { BodyMeshCutter.BodyPart.Head } });
            EvneTiaIniter initer = EnemyFixture.Initer(WeaponSelector.Pistol);
            initer.ArmorPreset = "Helmet";
            // It stands with its back to the player, who shoots it in the head from behind.
            EnemyFixture.Factory(EnemyFixture.EnemyPrefab(), new Vector3(0f, 0f, 6f), initer).transform.rotation = Quaternion.identity;
            Frames(2);
            EvneTiaController enemy = manager.controllers.Single();
            EvneTiaBody body = enemy.enemyBody;
            BodyPartMeshCutter head = body.bodyMeshCutter.GetBodyPart(BodyMeshCutter.BodyPart.Head);
            // Both shots use this one bullet prefab.
            GameObject bulletPrefab = EnemyFixture.BulletPrefab();
            Assert.True(head.IsArmored);

            Shoot(bulletPrefab, body.head.transform.position);
            Frames(10);
            Assert.False(head.IsArmored);
            // The first hit only breaks the helmet. The enemy is stunned and turned into a brick,
            // and it has swapped its pistol for fists while a GunPickup has appeared.
            Assert.True(enemy.IsStunned() && body.HasEverBeenStunned && enemy.IsBrick);
            Assert.IsType<MeleeEvneTiaWeapon>(enemy.weapon);
            Assert.NotNull(Object.FindObjectOfType<GunPickup>());
            Assert.False(head.IsCutOff());

            Shoot(bulletPrefab, body.head.transform.position);
            Frames(10);
            Assert.True(head.IsCutOff() && !head.GetComponent<Renderer>().enabled);
            Assert.NotEmpty(Folders.Debris.GetComponentsInChildren<MeshFilter>());
            // Unity's overloaded == makes enemy == null true once the controller is destroyed. The
            // body survives and is moved under Folders.AI.
            Assert.True(enemy == null && body != null && body.transform.parent == Folders.AI);
            Assert.Empty(manager.controllers);
            Assert.Equal(1, LevelSetupVR.CurrentGameKills);
            // The kill is saved twice: under an empty key and under the level's scene file name.
            Assert.Equal(1, VRSaveManager.Instance.GetValue(string.Empty, 0));
            Assert.Equal(1, VRSaveManager.Instance.GetValue("EndlessArena", 0));

            // The dead body falls as a ragdoll; its torso, striking the floor, comes off.
            Seconds(1.5f);
            Assert.True(body.bodyMeshCutter.GetBodyPart(BodyMeshCutter.BodyPart.Torso).IsCutOff());
            AssertNoErrors();
        }
        finally
        {
            // Runs whether the test passes or fails.
            LevelSetupVR.IsEndless = false;
            LevelSetupVR.CurrentLevelInfo = null;
            LevelSetupVR.CurrentGameKills = 0;
        }
    }

    [Fact]
    public void ABazookaRoundKillsAnEnemyAndTheKillIsCounted()
    {
        EvneTiaManager manager = EnemyFixture.Level();
        PlayerRig.AddMainScene();
        LevelSetupVR.CurrentGameKills = 0;
        EnemyFixture.Factory(EnemyFixture.EnemyPrefab(), new Vector3(0f, 0f, 6f), EnemyFixture.Initer(WeaponSelector.Pistol));
        Frames(2);
        EvneTiaController enemy = manager.controllers.Single();
        // With a null parent, Child places the object at this world position: 2 m on the -z side
        // of the head, so a +z ray passes through the head.
        var bazooka = EnemyFixture.Child(null, "Bazooka", enemy.enemyBody.head.transform.position - Vector3.forward * 2f);
        bazooka.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.5f);
        EnemyFixture.Child(bazooka.transform, "Muzzle", Vector3.forward * 0.5f);
        var gun = bazooka.AddComponent<BazookaGun>();
        gun.bulletPrefab = EnemyFixture.BulletPrefab();
        gun.bulletPrefab.AddComponent<PoolableObject>();
        // Gives the gun an SFXAttack clip of 4410 samples at 44100 Hz, which is 0.1 s long.
        PlayerRig.Set(gun, "SFXAttack", AudioClip.Create("rocket", 4410, 1, 44100, false));
        Seconds(0.5f);

        gun.Attack(new Ray(bazooka.transform.position, Vector3.forward), Physics.DefaultRaycastLayers);
        Frames(10);
        Assert.True(enemy == null);
        Assert.Empty(manager.controllers);
        Assert.Equal(1, LevelSetupVR.CurrentGameKills);
        // Reset so the count does not carry over into the next test.
        LevelSetupVR.CurrentGameKills = 0;
        AssertNoErrors();
    }

    [Fact]
    public void TurretSimpleAIGunmanAndTestSpawnerShootTheirBulletsAtTheirTarget()
    {
        EnemyFixture.Level();
        new GameObject("Pooler").AddComponent<PoolerScript>();
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(0f, 1f, 0f);

        GameObject turretBullet = EnemyFixture.BulletPrefab();
        turretBullet.AddComponent<PoolableObject>();
        var turret = new GameObject("Turret").AddComponent<Turret>();
        // From (-6, 1, 6) the target at (0, 1, 0) is +6 in x and -6 in z, a yaw of 135 degrees,
        // which is checked below.
        turret.transform.position = new Vector3(-6f, 1f, 6f);
        var turretGun = EnemyFixture.Child(turret.transform, "Gun", new Vector3(0f, 0.5f, 0f)).AddComponent<TurretGun>();
        turretGun.Turret = turret;
        turretGun.Muzzle = EnemyFixture.Child(turretGun.transform, "Muzzle", Vector3.forward * 0.5f).transform;
        turretGun.BulletPrefab = turretBullet;
        turretGun.Target = target;
        turretGun.TargetDebug = new GameObject("TargetDebug").transform;
        // Three bullets in each series, with 1 s between series.
        turretGun.BulletsInSeries = 3;
        turretGun.SeriesDelay = 1f;

        var spawner = new GameObject("Spawner").AddComponent<TestBulletSpawner>();
        spawner.transform.position = new Vector3(6f, 1f, 6f);
        spawner.bulletPrefab = EnemyFixture.BulletPrefab();
        spawner.target = target.gameObject;
        spawner.randomAmount = 0f;
        // The spawner has two rounds, and the test expects exactly two bullets owned by it.
        spawner.ammo = 2;

        // The simple AI: its mind walks the agent and fires; the body (here without an animator) holds and points the gun.
        var simpleAI = new GameObject("SimpleEnemy");
        simpleAI.SetActive(false);
        // The gunman starts 14 m out and must end within 8 m of the origin, so it has to walk in.
        simpleAI.transform.position = new Vector3(0f, 0f, 14f);
        GameObject mind = EnemyFixture.Child(simpleAI.transform, "Mind", Vector3.zero);
        mind.AddComponent<NavMeshAgent>();
        var enemy = mind.AddComponent<SimpleAIEnemy>();
        enemy.ActionFocus = target;
        GameObject gun = EnemyFixture.Child(mind.transform, "Gun", Vector3.zero);
        EnemyFixture.Child(gun.transform, "BulletSpawnPoint", Vector3.forward * 0.3f);
        EnemyFixture.Child(gun.transform, "Handle", Vector3.zero);
        var weapon = gun.AddComponent<SimpleAIWeaponGun>();
        weapon.bulletPrefab = EnemyFixture.BulletPrefab();
        weapon.AttackDelay = 0.5f;
        enemy.weapon = weapon;
        Transform body = EnemyFixture.Child(simpleAI.transform, "Body", Vector3.zero).transform;
        var animation = simpleAI.AddComponent<SimpleAIAnimationController>();
        animation.mind = mind;
        animation.rightHand = EnemyFixture.Child(body, "RightHand", new Vector3(0.3f, 1f, 0.3f));
        animation.virtualHand = EnemyFixture.Child(body, "VirtualHand", new Vector3(0.3f, 1f, 0.3f)).transform;
        simpleAI.SetActive(true);

        Seconds(2.5f);

        Bullet[] bullets = Object.FindObjectsOfType<Bullet>();
        // Each flies at its gun's speed from its muzzle toward the target.
        System.Func<Bullet, Transform, float, bool> flying = (b, muzzle, speed) =>
            Mathf.Approximately(b.GetComponent<Rigidbody>().velocity.magnitude, speed) && Vector3.Angle(b.GetComponent<Rigidbody>().velocity, target.position - muzzle.position) < 5f;
        // The turret yawed to the target and fired pooled bullets.
        Assert.Equal(135f, turret.transform.eulerAngles.y, 1);
        // Only the turret's bullet prefab got a PoolableObject, so that component marks the
        // turret's bullets.
        Bullet[] turretBullets = bullets.Where(b => b.GetComponent<PoolableObject>() != null).ToArray();
        Assert.NotEmpty(turretBullets);
        Assert.All(turretBullets, b => Assert.True(flying(b, turretGun.Muzzle, turretGun.BulletSpeed)));
        // The test spawner fired its two rounds, as enemy bullets of its own.
        Bullet[] spawnerBullets = bullets.Where(b => b.owner == spawner).ToArray();
        Assert.Equal(2, spawnerBullets.Length);
        Assert.All(spawnerBullets, b => Assert.True(flying(b, spawner.transform, spawner.projectileSpeed) && b.CompareTag("EnemyBullet")));
        // The gunman saw its target, walked up to shooting distance and shot.
        Assert.Equal(SimpleAIAlertLevel.Aware, enemy.AlertLevel);
        Assert.True(mind.transform.position.z < 8f);
        // The remaining enemy bullets, which have no owner, are the gunman's.
        Bullet[] simpleBullets = bullets.Where(b => b.owner == null && b.CompareTag("EnemyBullet")).ToArray();
        Assert.NotEmpty(simpleBullets);
        Assert.All(simpleBullets, b => Assert.True(flying(b, weapon.BulletSpawnPoint, weapon.projectileSpeed)));
        AssertNoErrors();
    }

    private void AssertNoErrors()
    {
        // The failure message shows at most four distinct messages.
        Assert.True(errors.Count == 0, string.Join("\n", errors.Distinct().Take(4)));
    }

    /// <summary>
    /// A bullet from the player's pistol (no owner), fired from a metre behind the target.
    /// </summary>
    private static Bullet Shoot(GameObject bulletPrefab, Vector3 target)
    {
        // The bullet starts 1 m on the -z side of the target and is launched toward +z at 30 m/s.
        Bullet bullet = Object.Instantiate(bulletPrefab, target - Vector3.forward, Quaternion.identity).GetComponent<Bullet>();
        var pistol = new GameObject("Pistol");
        // The pistol object stays inactive, so the PistolGun's own Awake and Update never run; it
        // only marks the bullet as fired from the player's pistol.
        pistol.SetActive(false);
        bullet.Weapon = pistol.AddComponent<PistolGun>();
        bullet.additionalContinousCheck = true;
        bullet.LaunchInDirectionWithSpeed(Vector3.forward, 30f);
        return bullet;
    }
}
