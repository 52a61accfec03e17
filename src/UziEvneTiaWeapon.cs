/// <summary>
/// Enemy uzi: fires in series (AttacksInSeries, SeriesDelay set on the prefab); held in the uzi
/// socket.
/// </summary>
public class UziEvneTiaWeapon : GunEvneTiaWeapon
{
}
