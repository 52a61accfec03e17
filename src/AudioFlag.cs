/// <summary>
/// Kinds of sound effect passed to AudioManager.PlaySound.
/// </summary>
public enum AudioFlag
{
    SlowMo,
    WorldPass,
}
