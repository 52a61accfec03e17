/*
 * Counts kills toward pistolGunKillsToAchieve. Each IncrementState before unlock adds one,
 * whatever its step or id, and progress is the truncated percentage of the target.
 */
using UnityEngine;

public class TriggerHappyAchievement : Achievement
{
    public int pistolGunKillsToAchieve = 100;

    public override void Initialize()
    {
        Id = AchievementId.TriggerHappy;
        type = AchievementType.Counter;
        CalculatePercent();
        initialized = true;
    }

    public override bool IncrementState(int step, object id)
    {
        if (!unlocked)
        {
            progressCounter++;
            CalculatePercent();
            return true;
        }

        return false;
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0)
        {
            progressCounter = 0;
        }

        // Example: 37 of 100 kills gives 37 percent; the value is not capped, so counts past 100
        // give more than 100.
        progressPercent = (int)(((float)progressCounter / (float)pistolGunKillsToAchieve) * 100);
    }

    public override void Reset()
    {
        Initialize();
    }
}
