/// <summary>
/// Explosive states: none, then armed, exploding, and finally ended.
/// </summary>
public enum ExplosiveState
{
    None,
    Armed,
    Exploding,
    Ended
}
