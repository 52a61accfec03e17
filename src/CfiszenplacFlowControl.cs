/// <summary>
/// Base of the intermission timelines run by the Cfiszenplac: they borrow the level's flow and
/// stand still while the Cfiszenplac is paused.
/// </summary>
public class CfiszenplacFlowControl : LevelTimeline
{
    protected override void Init()
    {
        LevelType = LevelTypeEnum.Cfiszenplac;
        base.Init();
    }
}
