/*
 * Implements a one-shot trigger achievement with no partial progress. UnlockTrigger sets unlocked
 * only on its first call and returns true, later calls return false, and any exception becomes
 * false.
 */
using System;
using UnityEngine;

public class RougelikeAchievement : Achievement
{
    public override void Initialize()
    {
        Id = AchievementId.Rougelike;
        type = AchievementType.Trigger;
        CalculatePercent();
        initialized = true;
    }

    public override bool UnlockTrigger(object addData = null)
    {
        try
        {
            if (!unlocked)
            {
                unlocked = true;
                CalculatePercent();
                return true;
            }
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public override void CalculatePercent()
    {
        // A positive progressCounter counts as done even while locked, which snaps progress to 1
        // and 100 percent.
        if (progressCounter <= 0 && !unlocked)
        {
            progressCounter = 0;
            progressPercent = 0;
        }
        else
        {
            progressCounter = 1;
            progressPercent = 100;
        }
    }

    public override void Reset()
    {
        Initialize();
    }
}
