/// <summary>
/// Overlay fonts; the value indexes OverlayQueue's font array.
/// </summary>
public enum TextOverlayFonts
{
    RobotoBlack,
    RobotoBold,
    RobotoLight,
    RobotoMedium,
    RobotoRegular,
    RobotoThin,
}
