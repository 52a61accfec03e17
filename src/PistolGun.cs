using UnityEngine;

/// <summary>
/// Handgun: one bullet per trigger pull, credited to this gun.
/// </summary>
public class PistolGun : Gun
{
    protected override void Fire(Ray ray, LayerMask mask, Gun weapon = null)
    {
        base.Fire(ray, mask, this);
    }
}
