/// <summary>
/// Whether a prototype enemy has noticed its focus.
/// </summary>
public enum SimpleAIAlertLevel
{
	Unaware,
	Aware,
}
