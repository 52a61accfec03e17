/// <summary>
/// How overlay text is laid out on the screen.
/// </summary>
public enum TextScreenMode
{
    Stretch,
}
