/// <summary>
/// Audio channels: master, gunshots, two environment effect kinds, and interface.
/// </summary>
public enum AudioChannels
{
    Master,
    Gunshots,
    SFX_environment,
    SFX_unscaled_environment,
    Interface
}
