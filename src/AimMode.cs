/// <summary>
/// Available AIM modes
/// </summary>
public enum AimMode
{
    /// <summary>
    /// old way as in beta version
    /// </summary>
    ClassicAim,

    /// <summary>
    /// old way + occlusion check
    /// </summary>
    OnlyPredictiveSmartAim,

    /// <summary>
    /// no prediction + occlusion check
    /// </summary>
    OnlyDirectSmartAim,

    /// <summary>
    /// all above
    /// </summary>
    FullSmartAim
}
