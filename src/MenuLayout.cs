/// <summary>
/// The layout a Menu hands to the IMenu views it draws.
/// </summary>
public class MenuLayout
{
}
