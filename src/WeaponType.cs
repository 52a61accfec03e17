/// <summary>
/// Gun kinds that a weapon socket holds.
/// </summary>
public enum WeaponType
{
    None,
    Machinegun,
    Uzi,
    Shotgun,
    Pistol,
}
