/// <summary>
/// Bare fists: the enemy punches, and its animator's damage window decides the hits.
/// </summary>
public class MeleeEvneTiaWeapon : EvneTiaWeapon
{
}
