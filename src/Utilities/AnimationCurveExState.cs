namespace Utilities
{
    /// <summary>
    /// Playback state of an AnimationCurveEx.
    /// </summary>
    public enum AnimationCurveExState
    {
        Stopped,
        Playing,
        PlayingReversed,
        Paused,
    }
}
