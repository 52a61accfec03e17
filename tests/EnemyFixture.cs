using System.Linq;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The enemy side of a level, built as the level scene and the enemy prefab would (shared test fixture).
///   Level(): the player rig (PlayerRig, with the enemy game systems, head at 1.7 m, time at full speed, Random
///     seeded), a 40 m floor on the Environment layer that is also the nav mesh (NavMesh.SetTriangulation),
///     StaticParticles, and the "AI" object with EvneTiaManager (returned), VRAIDirector and AIEnvironment, whose
///     Start makes the probes on the floor.
///   EnemyPrefab(): the enemy prefab the factory and initer expect: EvneTiaController (agent, brick rigidbody,
///     navigation and aim targets, AimTarget) over a "Body" with Animator, EvneTiaAnimator, EvneTiaBody,
///     BodyMeshCutter and ObjectSpawnEffect; bones Hips > Torso > Head (+Eyes) and Torso > RightHand, each with
///     BodyPart, EvneTiaBodyPart, a kinematic Rigidbody and a box collider, and beside them under the body a
///     BodyPartMeshCutter (cube mesh, PartSpawnEffect) per bone. MeleeWeaponPrefab is fists (MeleeEvneTiaWeapon);
///     PistolWeaponPrefab is a GunEvneTiaWeapon firing BulletPrefab(), whose pickupPrefab is a GunPickup of it.
///   Initer(weapon, name): an EvneTiaIniter giving that weapon and the Offensive archetype.
///   Factory(prefab, position, initer): an EvneTiaFactory marker (with the renderer it hides) facing the origin;
///     it spawns at its Start.
///   BulletPrefab(): a Bullet with Rigidbody, small sphere collider and impact particles.
/// </summary>
public static class EnemyFixture
{
    public static int Environment => LayerMask.NameToLayer("Environment");
    public static int Sight => (1 << LayerMask.NameToLayer("Player")) | (1 << Environment);

    public static EvneTiaManager Level()
    {
        PlayerRig.Build(VrDevice.HtcVive, PlayerRig.DefaultSystems.Concat(new[] { typeof(EnemyEffectsSystem), typeof(EnemyPhysicsSystem) }).ToArray());
        // The player's body is on the Player layer, where enemies look and punch for it.
        PlayerRig.Player.layer = LayerMask.NameToLayer("Player");
        PlayerRig.Pose(PlayerRig.Head, new Vector3(0f, 1.7f, 0f));
        TimeControl.forcedTimeScale = 1f;
        Random.InitState(1);

        var floor = new GameObject("Floor") { layer = Environment };
        floor.transform.position = new Vector3(0f, -0.1f, 0f);
        floor.AddComponent<BoxCollider>().size = new Vector3(40f, 0.2f, 40f);
        NavMesh.SetTriangulation(new[] { new Vector3(-20, 0, -20), new Vector3(20, 0, -20), new Vector3(20, 0, 20), new Vector3(-20, 0, 20) }, new[] { 0, 1, 2, 0, 2, 3 });
        AIEnvironment.LastPreparedLevel = null;

        new GameObject("StaticParticles").AddComponent<StaticParticles>();
        var ai = new GameObject("AI");
        ai.SetActive(false);
        var manager = ai.AddComponent<EvneTiaManager>();
        ai.AddComponent<VRAIDirector>();
        ai.AddComponent<AIEnvironment>().LayersAICanSee = Sight;
        ai.SetActive(true);
        return manager;
    }

    public static GameObject EnemyPrefab()
    {
        GameObject root = Engine.CreatePrefab("Enemy");
        root.layer = LayerMask.NameToLayer("Enemies");
        var c = root.AddComponent<EvneTiaController>();
        c._agent = root.AddComponent<NavMeshAgent>();
        c._rigidbody = root.AddComponent<Rigidbody>();
        c._rigidbody.isKinematic = true;
        c._brick = Child(root.transform, "Brick", Vector3.zero);
        // The brick slides the stunned body on the floor; it stays below the bones, which take the bullets.
        var brick = c._brick.AddComponent<CapsuleCollider>();
        brick.center = new Vector3(0f, 0.3f, 0f);
        brick.height = 0.6f;
        brick.radius = 0.25f;
        c._brick.SetActive(false);
        c.NavigationTarget = Child(root.transform, "NavigationTarget", Vector3.zero).transform;
        c.aimTarget = Child(root.transform, "AimTarget", Vector3.forward * 5f).transform;
        c.AimTargetComponent = Child(root.transform, "AnimationAimTarget", Vector3.forward * 5f).AddComponent<AimTarget>();
        c.animationAimTarget = c.AimTargetComponent.transform;
        c._direction = Child(root.transform, "Direction", Vector3.zero).transform;
        c.DebugFocusPoint = Child(root.transform, "DebugFocusPoint", Vector3.zero).transform;
        c.useDebugText = false;
        c.groundLayers = 1 << Environment;
        c.eyesightLayerMask = Sight;
        c.ghostPrefab = Engine.CreatePrefab("Ghost");
        c.ghostPrefab.AddComponent<EvneTiaGhost>();

        GameObject bodyObject = Child(root.transform, "Body", Vector3.zero);
        c._body = bodyObject.transform;
        var animator = bodyObject.AddComponent<Animator>();
        var body = bodyObject.AddComponent<EvneTiaBody>();
        var cutter = bodyObject.AddComponent<BodyMeshCutter>();
        var spawnEffect = bodyObject.AddComponent<ObjectSpawnEffect>();
        c.enemyBody = body;
        body.controller = c;
        body.bodyMeshCutter = cutter;
        body.SFXStunningSound = Resources.Load<GameObject>("Sounds/enemy_stun");
        body.SFXShatteringSound = Resources.Load<GameObject>("Sounds/enemy_shatter");

        Transform hips = Bone(bodyObject.transform, "Hips", new Vector3(0f, 1f, 0f), new Vector3(0.35f, 0.2f, 0.2f), BodyMeshCutter.BodyPart.Hips);
        Transform torso = Bone(hips, "Torso", new Vector3(0f, 0.35f, 0f), new Vector3(0.4f, 0.5f, 0.2f), BodyMeshCutter.BodyPart.Torso);
        Transform head = Bone(torso, "Head", new Vector3(0f, 0.45f, 0f), new Vector3(0.22f, 0.25f, 0.22f), BodyMeshCutter.BodyPart.Head);
        Transform hand = Bone(torso, "RightHand", new Vector3(0.3f, 0.05f, 0.3f), new Vector3(0.08f, 0.08f, 0.08f), BodyMeshCutter.BodyPart.RightForearm);
        body.head = head.GetComponent<EvneTiaBodyPart>();
        body.head.isHead = true;
        spawnEffect.partEffects = bodyObject.GetComponentsInChildren<PartSpawnEffect>();
        c._eyes = Child(head, "Eyes", new Vector3(0f, 0.05f, 0.12f)).transform;

        var evneTiaAnimator = bodyObject.AddComponent<EvneTiaAnimator>();
        evneTiaAnimator.animator = animator;
        evneTiaAnimator.RightHand = hand;
        c._animator = evneTiaAnimator;
        body.animator = evneTiaAnimator;

        c.PistolWeaponPrefab = PistolPrefab();
        c.MeleeWeaponPrefab = Engine.CreatePrefab("Fists");
        c.MeleeWeaponPrefab.AddComponent<MeleeEvneTiaWeapon>();
        return root;
    }

    /// <summary>
    /// A bone of the ragdoll with its cuttable mesh beside it under the body.
    /// </summary>
    static Transform Bone(Transform parent, string name, Vector3 localPosition, Vector3 size, BodyMeshCutter.BodyPart part)
    {
        GameObject bone = Child(parent, name, localPosition);
        bone.layer = LayerMask.NameToLayer("Enemies");
        bone.AddComponent<BodyPart>();
        bone.AddComponent<Rigidbody>().isKinematic = true;
        bone.AddComponent<BoxCollider>().size = size;
        var bodyPart = bone.AddComponent<EvneTiaBodyPart>();

        GameObject mesh = Child(parent.GetComponentInParent<EvneTiaBody>().transform, name + "Mesh", Vector3.zero);
        mesh.AddComponent<MeshFilter>().sharedMesh = Cube(size);
        var renderer = mesh.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material((Shader)null) { name = "Enemy" };
        mesh.AddComponent<PartSpawnEffect>().objectRenderer = renderer;
        bodyPart.BodyPartMeshCutter = mesh.AddComponent<BodyPartMeshCutter>();
        bodyPart.BodyPartMeshCutter.PartId = part;
        return bone.transform;
    }

    static GameObject PistolPrefab()
    {
        GameObject weapon = Engine.CreatePrefab("EnemyPistol");
        var gun = weapon.AddComponent<GunEvneTiaWeapon>();
        Child(weapon.transform, "Model", Vector3.zero).AddComponent<MeshRenderer>();
        gun.bulletPrefab = BulletPrefab();
        gun.bulletSpawnPoint = Child(weapon.transform, "Muzzle", new Vector3(0f, 0.05f, 0.25f)).transform;
        gun.AttackDelay = 0.5f;
        gun.pickupPrefab = PistolPickup(weapon);
        return weapon;
    }

    static GameObject PistolPickup(GameObject enemyGunPrefab)
    {
        GameObject pickup = Engine.CreatePrefab("PistolPickup");
        pickup.AddComponent<Rigidbody>();
        pickup.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.15f, 0.2f);
        pickup.AddComponent<GunPickup>().enemyGunPrefab = enemyGunPrefab;
        return pickup;
    }

    public static GameObject BulletPrefab()
    {
        GameObject bullet = Engine.CreatePrefab("Bullet");
        bullet.AddComponent<Rigidbody>().useGravity = false;
        bullet.AddComponent<SphereCollider>().radius = 0.03f;
        bullet.AddComponent<Bullet>().enemyImpactParticlesPrefab = Engine.CreatePrefab("BulletImpact");
        bullet.GetComponent<Bullet>().enemyImpactParticlesPrefab.AddComponent<PoolableObject>();
        return bullet;
    }

    public static EvneTiaIniter Initer(WeaponSelector weapon, string name = "Enemy")
    {
        var initer = new GameObject("Initer").AddComponent<EvneTiaIniter>();
        initer.Weapon = weapon;
        initer.AIArchetype = AIArchetypeSelector.Offensive;
        initer.SpawnedEnemyName = name;
        return initer;
    }

    public static EvneTiaFactory Factory(GameObject prefab, Vector3 position, EvneTiaIniter initer)
    {
        var go = new GameObject("Factory");
        go.SetActive(false);
        go.transform.position = position;
        go.transform.rotation = Quaternion.LookRotation(-position.normalized);
        go.AddComponent<MeshRenderer>();
        var factory = go.AddComponent<EvneTiaFactory>();
        factory.Prefab = prefab;
        factory.Initer = initer.gameObject;
        go.SetActive(true);
        return factory;
    }

    public static GameObject Child(Transform parent, string name, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static Mesh Cube(Vector3 size)
    {
        var mesh = new Mesh();
        Vector3 h = size / 2f;
        mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)).ToArray();
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        return mesh;
    }
}
