/// <summary>
/// What a civilian holds: nothing to attack with and nothing to drop.
/// </summary>
public class CivilianEvneTiaWeapon : EvneTiaWeapon
{
}
