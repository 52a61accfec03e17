/// <summary>
/// A piece of an enemy's glass body. DamageMode says how a blow breaks it.
/// </summary>
public class ShardsChunk
{
    public enum DamageMode
    {
        Kill,
        Stun,
        Shatter,
        Cut
    }
}
