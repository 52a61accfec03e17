/// <summary>
/// Six named AI archetypes, some pairing a base style with Brawler or Offensive.
/// </summary>
public enum AIArchetypeSelector
{
    Offensive,
    OffensiveBrawler,
    Defensive,
    Kamper,
    KamperBrawler,
    KamperOffensive,
}
