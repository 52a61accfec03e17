/*
 * A world pickup that the player can grab and throw as an improvised weapon. Start adds whatever
 * the object lacks (a rigidbody, a box collider, the shared ThrowableItemWeapon prefab, a
 * GlassBreaker) before the base setup runs, then caches an optional StunOnPickUp. The first pickup
 * removes the NavMeshObstacle, hides the obstruction and, when StunOnPickUp is present, stuns
 * enemies before deferring to the base pickup. When the pickup animation ends the object is
 * hidden, unless SkipOnWeaponPickupAnimationComplete was set for that one call.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;

public class ThrowableItem : GunPickup {

    [Header("Throwable Item")] public Vector3 weaponContainerPosition;
    public Vector3 weaponContainerRotationEuler;
    public Transform Obstruction;
    public bool unpickable;
    public bool startAsDropped;
    private StunOnPickUp stunEnemies;
    public bool UseCustomAngularVelocity = false;
    public Vector3 CustomAngularVelocity = Vector3.zero;
    public bool UseCustomThrowRotation = false;
    public Vector3 CustomThrowRotationAxis = Vector3.zero;
    public bool autoAddObstruction = true;
    public bool defaultKinematic = true;

    public bool triggersChallenges = true;
    [Header("Level Select")] public string LevelName;
    public bool SkipOnWeaponPickupAnimationComplete = false;

    public override void Awake() {
        base.Awake();

        InitSoundsPrefabs();
    }

    public override void Start() {
        autoAddObstruction = false;
        // A rigidbody is added only to items not attached to an enemy. It interpolates, uses
        // continuous collision so fast throws do not pass through thin colliders, and starts
        // kinematic according to defaultKinematic.
        if (GetComponent<Rigidbody>() == null && !attachToEnemy) {
            Rigidbody rigidbodyComponent = gameObject.AddComponent<Rigidbody>();
            rigidbodyComponent.interpolation = RigidbodyInterpolation.Interpolate;
            rigidbodyComponent.collisionDetectionMode = CollisionDetectionMode.Continuous;
            rigidbodyComponent.isKinematic = defaultKinematic;
            Rigidbody = rigidbodyComponent;
        }

        if (GetComponent<Collider>() == null && MainCollider == null) { //add box collider
            MainCollider = gameObject.AddComponent<BoxCollider>();
        }

		// Items without their own weapon prefab fall back to the shared one in Resources. The log
		// line reads its name, so that resource must exist.
		if (gunPrefab == null)
        {
            gunPrefab = Resources.Load("Prefabs/Weapons/ThrowableItemWeapon") as GameObject;
            Debug.Log("Object: " + name + " loaded: " + gunPrefab.name);
        }

        #region OBSTRUCTION
        if (!Obstruction) {
            Obstruction = transform.FindChild("Obstruction");
            if (Obstruction == null && autoAddObstruction) {
                //add obstruction
                BoxCollider collider = (BoxCollider)MainCollider;
                GameObject obstruction = new GameObject();
                obstruction.name = "Obstruction";
                obstruction.transform.parent = transform;
                obstruction.transform.localPosition = Vector3.zero;
                obstruction.transform.localRotation = Quaternion.identity;
                BoxCollider sizeCopy = obstruction.AddComponent<BoxCollider>();
                sizeCopy.size = collider.size;
                sizeCopy.center = collider.center;
                obstruction.layer = LayerMask.NameToLayer("Props");
                obstruction.transform.localScale = new Vector3(1, 1, 1);
                Obstruction = obstruction.transform;
            }
        }
        #endregion

        if (!gameObject.GetComponent<GlassBreaker>()) gameObject.AddComponent<GlassBreaker>();

        // The base setup runs only after the components above have been added.
        base.Start();

        // Unpickable items start flagged as just thrown by the player, which the pickup tests in
        // TakedownWeapon reject while that flag stays set.
        if (unpickable && !attachToEnemy) {
            SetJustThrownByPlayer(true);
            Rigidbody.isKinematic = false;
        }

        stunEnemies = GetComponent<StunOnPickUp>();
    }

    public override bool Pickup() {
        // This cleanup runs only for an item not yet used. base.Pickup runs either way, and its
        // result is returned.
        if (!used) {
            if (GetComponent<NavMeshObstacle>() != null) {
                Destroy(GetComponent<NavMeshObstacle>());
            }
            if (Obstruction != null) {
                Obstruction.gameObject.SetActive(false);
            }
            if (stunEnemies != null) {
                // StunOnPickUp stuns every EvneTiaBody in the scene, not just nearby ones.
                EvneTiaBody[] bodies = FindObjectsOfType<EvneTiaBody>();
                foreach (EvneTiaBody b in bodies) {
                    b.Stun(Vector3.zero);
                }
            }
        }
        bool result = base.Pickup();
        this.enabled = true;
        return result;
    }

    /// <summary>
    /// The skip flag is cleared after one use, so it spares the object from being hidden for this
    /// single animation only. ThrowableItemWeapon.GetThrowawayGameObject sets it.
    /// </summary>
    public override void OnWeaponPickupAnimationComplete() {
        if (!SkipOnWeaponPickupAnimationComplete) {
            gameObject.SetActive(false);
        }
        IsInPickupAnimation = false;

        SkipOnWeaponPickupAnimationComplete = false;
    }
    public override void StripToUseAsAWeapon() {
        base.StripToUseAsAWeapon();
        if (Obstruction != null) {
            Obstruction.gameObject.SetActive(false);
        }
    }
}
