/// <summary>Event containing information about a controller click</summary>
public struct ClickedEventArgs
{
    public uint controllerIndex;
    public uint flags;
    public float padX;
    public float padY;
}

/// <summary>
/// Handler for controller click events.
/// </summary>
public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);
