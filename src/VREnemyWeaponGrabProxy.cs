using UnityEngine;

public class VREnemyWeaponGrabProxy : Pickup
{
    private bool _hoverDesiredState;
    private Material _mat;
    private Pickup droppedWeapon;
    private EvneTiaWeapon enemyWeapon;
    public float hoverAvailableFloat;

    public static GameObject CreateProxy(EvneTiaWeapon weapon)
    {
        // Allows at most one proxy per weapon: an existing one is reported and its object returned
        // instead of a new one being made.
        if (weapon.GetComponentInChildren<VREnemyWeaponGrabProxy>() == null)
        {
            GameObject go = new GameObject();
            if (weapon is ShotGunEvneTiaWeapon) {
                // Shotguns parent the proxy to their mesh with zero local rotation so it follows
                // the mesh's orientation; other weapons parent to the weapon root and copy its
                // world rotation below.
                go.transform.SetParent(weapon.GetComponentInChildren<MeshRenderer>().transform);
                go.transform.localRotation = Quaternion.identity;
            } else  { 
                go.transform.SetParent(weapon.transform);
            }
            VREnemyWeaponGrabProxy weaponGrab = go.AddComponent<VREnemyWeaponGrabProxy>();
            go.layer = LayerMask.NameToLayer("Water");
            if (weapon.pickupPrefab != null)
            {
                Collider weaponPrefabCollider = weapon.pickupPrefab.GetComponentInChildren<Collider>();
                if (!(weapon is ShotGunEvneTiaWeapon)) {
                    go.transform.rotation = weapon.transform.rotation;
                }
                go.transform.position = weapon.transform.position;
                if (weapon is MeleeWeaponEvneTiaWeapon)
                {
                    // Melee weapons copy the capsule from MeleePickup.WeaponCollider rather than
                    // the first collider found, and force direction 0, the X axis.
                    CapsuleCollider meleePrefabCollider = weapon.pickupPrefab.GetComponent<MeleePickup>().WeaponCollider as CapsuleCollider;
                    CapsuleCollider newCollider = go.AddComponent<CapsuleCollider>();
                    newCollider.center = meleePrefabCollider.center;
                    newCollider.radius = meleePrefabCollider.radius;
                    newCollider.height = meleePrefabCollider.height;
                    newCollider.direction = 0;
                }
                else if (weaponPrefabCollider is CapsuleCollider)
                {
                    // Other prefabs copy their first child collider only when it is a capsule or
                    // box; any other shape leaves the proxy without a collider.
                    CapsuleCollider prefabCapsuleCollider = weaponPrefabCollider as CapsuleCollider;
                    CapsuleCollider newCollider = go.AddComponent<CapsuleCollider>();
                    newCollider.center = prefabCapsuleCollider.center;
                    newCollider.radius = prefabCapsuleCollider.radius;
                    newCollider.height = prefabCapsuleCollider.height;
                    newCollider.direction = prefabCapsuleCollider.direction;
                }
                else if (weaponPrefabCollider is BoxCollider)
                {
                    BoxCollider prefabBoxCollider = weaponPrefabCollider as BoxCollider;
                    BoxCollider newCollider = go.AddComponent<BoxCollider>();
                    newCollider.center = prefabBoxCollider.center;
                    newCollider.size = prefabBoxCollider.size;
                }

                // Reached only when a prefab exists, so without one the proxy has no weapon or
                // material, and both GetPickup and the hover effect do nothing.
                weaponGrab.Init(weapon);

            }
            else
            {
                Debug.LogWarning("Weapon has no pickup prefab!", weapon);
            }
            return go;
        }
        else
        {
            Debug.LogWarning("Evnetia weapon already has a weapon grab proxy. Shouldn't have.", weapon);
            return weapon.GetComponentInChildren<VREnemyWeaponGrabProxy>().gameObject;
        }
    }

    public void Init(EvneTiaWeapon weapon)
    {
        enemyWeapon = weapon;
        var tmp = enemyWeapon.GetComponentInChildren<Renderer>();
        // Renderer.material gives this renderer its own material instance, so setting _Focus
        // affects only this weapon.
        _mat = tmp.material;
    }

    public void AvailablePickupEffectFadeIn()
    {
        _hoverDesiredState = true;
    }

    void LateUpdate()
    {
        // The flag is cleared after each write, so the highlight stays on only in frames where
        // AvailablePickupEffectFadeIn was called since the last LateUpdate.
        hoverAvailableFloat = 0.0f;
        if (_hoverDesiredState == true)
        {
                hoverAvailableFloat = 1.0f;
        }
        if (_mat != null)
        {
                _mat.SetFloat("_Focus", hoverAvailableFloat);
        }
        _hoverDesiredState = false;
    }

    public Pickup GrabWeapon()
    {
        var weaponBodyPart = GetComponentInParent<EvneTiaWeapon>()._bodyPart;
        var evnetiaBody = weaponBodyPart.GetBody();
        evnetiaBody.Stun(Vector3.zero);

        // The dropped weapon is fetched after Stun, then moved onto the proxy so it appears where
        // the enemy held it.
        droppedWeapon = evnetiaBody.controller.GetLastDroppedWeapon();
        droppedWeapon.transform.position = transform.position;
        droppedWeapon.transform.rotation = transform.rotation;

        //make unshatterable because not for gameplay puposes.
        Destroy(droppedWeapon.gameObject.GetComponent<ShatterGunPickup>());

        GunPickup droppedGunPickup = droppedWeapon.GetComponentInChildren<GunPickup>();
        if (droppedGunPickup != null)
        {
            // Set only when the dropped weapon has a GunPickup child; other pickups are returned
            // unchanged.
            droppedGunPickup.GrabbedFromAliveEnemy = true;
            droppedGunPickup.OwnerID = 0;
        }

        return droppedWeapon;
    }

    public Pickup GetPickup()
    {
        // Null when Init never ran or when the weapon is no longer under an enemy body part.
        if (enemyWeapon == null) return null;

        EvneTiaBodyPart aiBodyPart = enemyWeapon.GetComponentInParent<EvneTiaBodyPart>();
        if (aiBodyPart == null)
        {
            return null;
        }
        EvneTiaBody ai = aiBodyPart.GetBody();

        return ai.controller.GetLastDroppedWeapon();
    }
}
