/// <summary>Event containing information about where the gaze is hitting</summary>
public struct GazeEventArgs
{
    /// <summary>The distance out that the gaze ray collided</summary>
    public float distance;
}

/// <summary>
/// Handler for gaze hit events.
/// </summary>
public delegate void GazeEventHandler(object sender, GazeEventArgs e);
