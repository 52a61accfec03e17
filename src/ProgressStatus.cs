/// <summary>
/// Whether an effect is running.
/// </summary>
public enum ProgressStatus
{
    Play,
    Stop,
}
