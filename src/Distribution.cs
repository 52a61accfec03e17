/// <summary>
/// Two distribution modes, classic or even, with Classic as value zero.
/// </summary>
public enum Distribution
{
	Classic,
	Even
}
