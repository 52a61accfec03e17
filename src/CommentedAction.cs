/// <summary>
/// Named gameplay events such as headshots, multi-kills, punches and the player's death.
/// </summary>
public enum CommentedAction
{
    headshot,
    killed,
    doubleKill,
    multiKill,
    tripped,
    longDistanceKill,
    frontalHeadshot,
    punch,
    playerDied
}
