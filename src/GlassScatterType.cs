/// <summary>
/// Glass scatter patterns: none, planar, or radial, with None as zero.
/// </summary>
public enum GlassScatterType
{
	None,
	Planar,
	Radial
}
