/// <summary>
/// A blunt melee weapon (a bat, a pipe) that enemies can pick up as their melee weapon. Its strikes
/// shatter the part they land on instead of cutting it.
/// </summary>
public class SimpleMeleeWeaponPickup : MeleePickup
{
    protected override ShardsChunk.DamageMode StrikeDamage
    {
        get { return ShardsChunk.DamageMode.Shatter; }
    }
}
