/// <summary>
/// Three gun kinds an enemy can carry: pistol, shotgun, machine gun.
/// </summary>
public enum EnemyGunType
{
	Pistol,
	Shotgun,
	MachineGun
}
