/// <summary>
/// Whether an override applies on its usual schedule or at once.
/// </summary>
public enum UpdateMode
{
    Normal,
    Force,
}
