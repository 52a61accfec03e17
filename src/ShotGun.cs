using UnityEngine;

/// <summary>
/// Fires a spread of pelletCount bullets per trigger pull: one along the aim, the rest scattered
/// around it by up to pelletSpread, all credited to this gun.
/// </summary>
public class ShotGun : Gun
{
    public int pelletCount = 6;
    public float pelletSpread = 0.07f;

    protected override void Fire(Ray ray, LayerMask mask, Gun weapon = null)
    {
        // Gun.Fire sets HasBeenShot only when it lets the first pellet out.
        HasBeenShot = false;
        base.Fire(ray, mask, this);
        if (!HasBeenShot)
        {
            return;
        }
        for (int i = 1; i < pelletCount; i++)
        {
            SpawnPooledBullet(ray.direction.normalized + Random.insideUnitSphere * pelletSpread, bulletPrefab, true, this);
        }
    }
}
