/// <summary>
/// Exposes a current time modifier and whether the shifter has terminated.
/// </summary>
public interface ITimeShifter
{
	float CurrentTimeModifier { get; }

	bool IsTerminated { get; }
}
