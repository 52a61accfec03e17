/// <summary>
/// Six audio mixer channels, from master and gunshots to ambiance and music.
/// </summary>
public enum MixerChannel
{
    Master,
    Gunshots,
    SfxEnvironment,
    SfxInterface,
    Ambiance,
    Music
}
