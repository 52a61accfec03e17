/// <summary>
/// Identifies no controller, the left one, the right one, or either.
/// </summary>
public enum Controller
{
	None,
	LeftController,
	RightController,
	AnyController
}
