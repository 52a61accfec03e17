/// <summary>
/// Stages of the hacker flow, in order.
/// </summary>
public enum HackerFlows
{
    None,
    Hacker1,
    Hacker2,
    Hacker3,
    Hacker4,
    Hacker5,
    HackerFinal6,
    // koniec produkcji Hacker*.xml
    HackerGameFinished7
    // koniec dzialania Hackerow
}
