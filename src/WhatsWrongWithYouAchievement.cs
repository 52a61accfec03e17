/*
 * Tracks completion of every listed level. UpdateField receives a VrLevelId, marks that level's
 * marker the first time it is reported, updates progress, and asks AchievementsSystem to unlock
 * once every listed level has been reported. UnlockTrigger confirms by checking each marker
 * directly. It returns true only when all markers are complete and the achievement is not yet
 * unlocked. Nothing here saves or restores the markers.
 */
using System.Collections.Generic;
using UnityEngine;

public class WhatsWrongWithYouAchievement : Achievement
{
    /// <summary>
    /// Nineteen levels are listed, and their count is the divisor for progress.
    /// </summary>
    [SerializeField]
    private List<VrLevelMarker> levelCompleteList = new List<VrLevelMarker>
    {
            new VrLevelMarker(VrLevelId.ReverseFall, false),
            new VrLevelMarker (VrLevelId.CageFight, false),
            new VrLevelMarker (VrLevelId.Corridor, false),
            new VrLevelMarker (VrLevelId.Dojo, false),
            new VrLevelMarker (VrLevelId.AirportControl, false),
            new VrLevelMarker (VrLevelId.Test, false),
            new VrLevelMarker (VrLevelId.TheBridge2, false),
            new VrLevelMarker (VrLevelId.Helipad, false),
            new VrLevelMarker (VrLevelId.NewDarkAlley, false),
            new VrLevelMarker (VrLevelId.Graveyard, false),
            new VrLevelMarker (VrLevelId.Shmup, false),
            new VrLevelMarker (VrLevelId.MindwaveTutorial, false),
            new VrLevelMarker (VrLevelId.Staircase, false),
            new VrLevelMarker (VrLevelId.BreakIn, false),
            new VrLevelMarker (VrLevelId.Airplane, false),
            new VrLevelMarker (VrLevelId.DesperadosBar, false),
            new VrLevelMarker (VrLevelId.OilTank2, false),
            new VrLevelMarker (VrLevelId.TheRestaurant, false),
            new VrLevelMarker (VrLevelId.TowerTop, false)
        };

    public override void Initialize()
    {
        Id = AchievementId.WhatsWrongWithYou;
        type = AchievementType.Trigger;
        CalculatePercent();
        initialized = true;
    }

    private VrLevelMarker GetLevelMarker(VrLevelId levelId)
    {
        for (int i = 0; i < levelCompleteList.Count; i++)
        {
            if (levelCompleteList[i].levelId == levelId)
            {
                return levelCompleteList[i];
            }
        }
        return null;
    }

    public override bool UpdateField(object field, string id)
    {
        // A null field makes this unboxing cast throw.
        VrLevelMarker levelMarker = GetLevelMarker((VrLevelId)field);

        // Only the first report of a level increments
        // progressCounter.
        if(levelMarker != null && !levelMarker.complete)
        {
            levelMarker.complete = true;
            progressCounter++;

            CalculatePercent();
            // Example: with 19 listed levels, the 19th distinct report brings progress to 100 and
            // requests the unlock.
            if (progressCounter >= levelCompleteList.Count)
            {
                AchievementsSystem.UnlockTriggerAchievement(Id);
            }
        }

        // Returns false even when a level was newly recorded.
        return false;
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0)
        {
            progressCounter = 0;
        }

        // Example: 5 of 19 levels gives 26 percent (26.3 truncated).
        progressPercent = (int)(((float)progressCounter / (float)levelCompleteList.Count) * 100);
    }

    /// <summary>
    /// Reads the flags themselves, independent of progressCounter.
    /// </summary>
    private bool AllLevelsComplete()
    {
        for (int i = 0; i < levelCompleteList.Count; i++)
        {
            if(!levelCompleteList[i].complete)
            {
                return false;
            }
        }

        return true;
    }

    public override bool UnlockTrigger(object addData = null)
    {
        // unlocked is not set here; this method only reports whether unlocking is allowed.
        if (!unlocked && AllLevelsComplete())
        {
            CalculatePercent();
            return true;
        }

        return false;
    }

    public override void Reset()
    {
        Initialize();
    }
}
