/// <summary>
/// Enemy machine gun: fires in series (AttacksInSeries, SeriesDelay set on the prefab); held in
/// the machine-gun socket.
/// </summary>
public class MachineGunEvneTiaWeapon : GunEvneTiaWeapon
{
}
