/// <summary>
/// Two orderings: distance checked before angle, or angle before distance.
/// </summary>
public enum CheckPriority
{
	DistanceOverAngle,
	AngleOverDistance
}
