/*
 * Held form of a ThrowableItem. Pickup keeps the world object as groundObject and builds a display
 * copy under this weapon. The copy gets its materials replaced, shadows turned off, physics
 * frozen, its pickup script and collider removed, and the item's throw-rotation settings copied
 * onto the weapon. Attacking throws it, and GetThrowawayGameObject reactivates the original as the
 * thrown object.
 */
using System.Linq;
using UnityEngine;

public class ThrowableItemWeapon : Weapon {
    [Header("ThrowableItemWeapon")]
    public Pickup groundObject;

    public Material fovIndependentMaterial;
    private Material[] tempMaterials;
    protected bool startRecordingOnPickup = true;

    protected override void Awake() {
        base.Awake();
        // Set after base.Awake so this value wins over whatever the base assigns.
        throwAwaySpawnDistance = 0.075f;
    }

    public override void Attack(Ray ray, LayerMask mask) {
        if (isWeaponReady()) {
            Throw();
            AnalProbe.ActionListBuilder.Append("t");

            MonoBehaviourSingleton<AudioManager>.Instance.PlayClip(this.SFXAttack);
        }
    }

    public override Pickup GetThrowawayGameObject() {
        // The original is reactivated and flagged so its next pickup-animation end does not hide
        // it again.
        groundObject.gameObject.SetActive(true);
        var throwableItem = groundObject.GetComponent<ThrowableItem>();
        if (throwableItem != null) {
            throwableItem.SkipOnWeaponPickupAnimationComplete = true;
        }
        return groundObject;
    }

    public override void Pickup(GunPickup pickup, bool silent = false) {
        base.Pickup(pickup, silent);
        // Pickups lying on the DeadEnemies layer are detached from their enemy first.
        if (pickup.gameObject.layer == LayerMask.NameToLayer("DeadEnemies")) {
            pickup.DetachFromEnemy();
        }

        groundObject = pickup;
        throwawayModel = groundObject;

        // Hand model creation START //
        MonoBehaviourSingleton<MaterialDefinitions>.Instance.IgnoreNoMaterialDefinitionError = true;
        Pickup actor = Instantiate(groundObject);
        MonoBehaviourSingleton<MaterialDefinitions>.Instance.IgnoreNoMaterialDefinitionError = false;
        foreach (Renderer renderer in actor.GetComponentsInChildren<Renderer>()) {
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            // sharedMaterials returns a copy, so every slot is overwritten with the material of
            // definition entry 3 and the whole array is assigned back.
            Material[] mats = renderer.sharedMaterials;
            for (int i = 0; i < renderer.sharedMaterials.Length; i++) {
                mats[i] = MaterialDefinitions.Instance.Definitions[3].Material;
            }
            renderer.sharedMaterials = mats;
            RendererWrapper rendererWrapper = renderer.GetComponent<RendererWrapper>();
            if (rendererWrapper != null) {
                rendererWrapper.Destroy();
            }
        }

        // The pickup must be a ThrowableItem, because the result of the as-cast is used without a
        // null check.
        ThrowableItem throwableItem = pickup as ThrowableItem;
        actor.transform.parent = this.transform;
        actor.transform.localPosition = throwableItem.weaponContainerPosition;
        actor.transform.localRotation = Quaternion.Euler(throwableItem.weaponContainerRotationEuler);
        actor.name = "Container";

        Rigidbody rigidbody = actor.GetComponent<Rigidbody>();
        if (rigidbody != null) {
            rigidbody.isKinematic = true;
        }
        // The copy is stripped first, then its GunPickup and collider are destroyed so the held
        // copy can neither be picked up nor collide.
        actor.gameObject.GetComponent<GunPickup>().StripToUseAsAWeapon();
        Destroy(actor.gameObject.GetComponent<GunPickup>());
        Destroy(actor.gameObject.GetComponent<Collider>());
        actor.gameObject.layer = LayerMask.NameToLayer("Weapon");

        UseCustomAngularVelocity = throwableItem.UseCustomAngularVelocity;
        CustomAngularVelocity = throwableItem.CustomAngularVelocity;
        UseCustomThrowRotation = throwableItem.UseCustomThrowRotation;
        CustomThrowRotationAxis = throwableItem.CustomThrowRotationAxis;

        // Activated only after stripping, then the container is set up.
        actor.gameObject.SetActive(true);
        SetupContainer();
    }
}
