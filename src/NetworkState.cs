/// <summary>
/// Network states from initialize through shutting down, plus a forced update.
/// </summary>
public enum NetworkState
{
    Initialize,
    Setup,
    FirstSetup,
    ReadyToGo,
    ShuttingDown,
    ForceUpdate
}
