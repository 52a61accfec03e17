using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy firearm. A shot is only recorded when it is fired; the bullet leaves in LateUpdate, once
/// animation and IK have put the muzzle where it is this frame, from bulletSpawnPoint toward the
/// aimed point at projectileSpeed.
/// </summary>
public class GunEvneTiaWeapon : EvneTiaWeapon
{
    public GameObject bulletPrefab;
    public Transform bulletSpawnPoint;
    public Transform leftHandGrip;
    public float projectileSpeed = 20f;

    private List<Vector3> deferredTargets = new List<Vector3>();

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// A gun without its own spawn point fires from its origin; the first shot waits a full delay.
    /// </summary>
    public void Initialize()
    {
        if (bulletSpawnPoint == null)
        {
            bulletSpawnPoint = transform;
        }
        ResetAttackDelay();
    }

    protected override void Fire(Vector3 target)
    {
        SpawnBullet(target);
    }

    public void SpawnBullet(Vector3 target)
    {
        deferredTargets.Add(target);
    }

    private void LateUpdate()
    {
        UpdateDeferredBulletSpawn();
    }

    /// <summary>
    /// Enemy bullets carry an owner, which tells them apart from the player's, and are registered
    /// with the player's collider so they can hit the player.
    /// </summary>
    public void UpdateDeferredBulletSpawn()
    {
        while (deferredTargets.Count > 0)
        {
            Vector3 direction = (deferredTargets[0] - bulletSpawnPoint.position).normalized;
            deferredTargets.RemoveAt(0);
            GameObject go = Instantiate(bulletPrefab, bulletSpawnPoint.position, Quaternion.LookRotation(direction));
            go.name = "EnemyBullet";
            go.tag = "EnemyBullet";
            go.transform.SetParent(Folders.Bullets);
            Bullet bullet = go.GetComponent<Bullet>();
            bullet.SetParentWeaponId(gameObject);
            bullet.owner = this;
            bullet.LaunchInDirectionWithSpeed(direction, projectileSpeed);
            if (PlayerActionsBase.Instance != null)
            {
                PlayerActionsBase.Instance.customCollider.RegisterBody(go);
            }
        }
    }
}
