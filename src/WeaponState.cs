/// <summary>
/// Where a weapon is in its use.
/// </summary>
public enum WeaponState
{
    None,
    Drawing,
    Ready,
    Thrown,
}
