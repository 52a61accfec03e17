using NodeCanvas;

/// <summary>
/// The last level's pistol: the level timeline waits until the player has shot it at their own
/// head.
/// </summary>
public class SuicideGun : PistolGun, LevelTimeline.ILevelTimelineCheckable
{
    public Status CheckStatus()
    {
        return HasBeenShot && IsAimingAtPlayer ? Status.Success : Status.Running;
    }
}
