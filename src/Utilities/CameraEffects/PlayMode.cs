namespace Utilities.CameraEffects
{
    /// <summary>
    /// Direction a camera effect plays in.
    /// </summary>
    public enum PlayMode
    {
        Normal,
        Reversed,
    }
}
