/*
 * Counts consecutive hits on the same enemy. IncrementState receives an int enemy id for each hit.
 * The first hit starts recording and locks onto that id, further hits on it add progress, and a
 * hit on another id interrupts and restarts the run on the new enemy. Update and EndRecord ask
 * AchievementsSystem to unlock once hitsInOneRow is reached while recording.
 */
using UnityEngine;

public class SavageAchievement : Achievement
{
    public int enemyReferenceId;
    public int hitsInOneRow = 5;

    public override void Initialize()
    {
        Id = AchievementId.Savage;
        type = AchievementType.Recorder;
        CalculatePercent();
        initialized = true;
    }

    public override bool StartRecord()
    {
        // Called while already recording, this turns recording off and returns false.
        if (!recording)
        {
            recording = true;
            return true;
        }

        recording = false;
        return false;
    }

    public void Update()
    {
        if (recording && !unlocked)
        {
            if (progressCounter >= hitsInOneRow)
            {
                AchievementsSystem.UnlockTriggerAchievement(Id);
                CalculatePercent();
            }
        }
    }

    public override bool UnlockTrigger(object addData = null)
    {
        if (!unlocked)
        {
            Debug.Log("Hes already Dead achievement unlocked!");
            unlocked = true;
            CalculatePercent();
            return true;
        }

        return false;
    }

    public override bool InteruptRecord()
    {
        Debug.Log("Interupted record! " + Id);
        recording = false;
        progressCounter = 0;
        enemyReferenceId = 0;
        CalculatePercent();
        return true;
    }

    public override bool IncrementState(int step, object id)
    {
        // Zero marks that no enemy is tracked yet.
        if (enemyReferenceId == 0)
        {
            enemyReferenceId = (int)id;
            StartRecord();
        }

        // On the first hit the id matches and recording has just started, so that hit counts here
        // as 1.
        if ((int)id == enemyReferenceId && recording)
        {
            progressCounter++;
            CalculatePercent();
        }
        else
        {
            // The interrupt zeroes the counter and the increment below counts this hit as the new
            // enemy's first. Example: 3 hits on enemy 5 and then one on enemy 8 leave progress at
            // 1 for enemy 8.
            InteruptRecord();
            enemyReferenceId = (int)id;
            StartRecord();
            progressCounter++;
        }

        return false;
    }

    public override bool EndRecord()
    {
        Debug.Log("Ended record! " + Id);
        if (recording)
        {
            recording = false;
            // Below hitsInOneRow the run is discarded and progress returns to 0.
            if (!unlocked && progressCounter >= hitsInOneRow)
            {
                AchievementsSystem.UnlockTriggerAchievement(Id);
                CalculatePercent();
                return true;
            }
            else
            {
                progressCounter = 0;
                CalculatePercent();
            }
        }
        CalculatePercent();
        return false;
    }

    public override void CalculatePercent()
    {
        if(progressCounter <= 0)
        {
            progressCounter = 0;
        }

        // Example: 3 of 5 hits gives 60 percent.
        progressPercent = (int)(((float)progressCounter / (float)hitsInOneRow) * 100);
    }

    public override void Reset()
    {
        Initialize();
    }
}
