/// <summary>
/// The weapon an enemy is given when it is set up; the Random kinds pick one.
/// </summary>
public enum WeaponSelector
{
    Pistol,
    Shotgun,
    MachineGun,
    Civilian,
    Melee,
    MeleeWeapon,
    Katana,
    Uzi,
    RandomAny,
    RandomAnyAttacker,
    MeleePistol,
    RandomAnyAttackerButMoreMelee,
    RandomGun,
}
