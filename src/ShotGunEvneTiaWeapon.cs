using UnityEngine;

/// <summary>
/// Fires Pellets bullets per shot, each toward the aimed point moved by up to Spread times the
/// distance to it, e.g. 0.4 m off at 5 m with Spread 0.08.
/// </summary>
public class ShotGunEvneTiaWeapon : GunEvneTiaWeapon
{
    public int Pellets = 6;
    public float Spread = 0.08f;

    protected override void Fire(Vector3 target)
    {
        float distance = Vector3.Distance(bulletSpawnPoint.position, target);
        for (int i = 0; i < Pellets; i++)
        {
            SpawnBullet(target + Random.insideUnitSphere * distance * Spread);
        }
    }
}
