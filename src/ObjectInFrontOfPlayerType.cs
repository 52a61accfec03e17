/// <summary>
/// Kinds of object in front of the player, where None and Null are separate values.
/// </summary>
public enum ObjectInFrontOfPlayerType
{
	Pickup,
	Enemy,
	Breakable,
	Button,
	InteractiveObject,
	None,
	Null
}
