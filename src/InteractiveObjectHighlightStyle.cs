/// <summary>
/// Two highlight styles for interactive objects: terminal and gold.
/// </summary>
public enum InteractiveObjectHighlightStyle
{
    Terminal,
	Gold
}
