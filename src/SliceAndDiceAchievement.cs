/*
 * Times a window in which bullets must be cut. StartRecord opens a window of successTime seconds,
 * and each IncrementState during it adds one cut. Update asks AchievementsSystem to unlock as soon
 * as bulletsToCut is reached, or interrupts once the window expires short of it. Both paths end in
 * EndRecord, which clears the timer and the counter.
 */
using UnityEngine;

public class SliceAndDiceAchievement : Achievement
{
    public float successTimeCounter = 0.0f;
    public float successTime = 3.0f;
    public int bulletsToCut = 3;

    public override void Initialize()
    {
        Id = AchievementId.SliceAndDice;
        type = AchievementType.Recorder;
        CalculatePercent();
        initialized = true;
    }

    public override bool StartRecord()
    {
        // An unlocked achievement does not start a new window.
        if (!recording && !unlocked)
        {
            Debug.Log("Started record! " + Id);
            successTimeCounter = 0.0f;
            progressCounter = 0;
            recording = true;
            CalculatePercent();
            return true;
        }

        return false;
    }

    public void Update()
    {
        if (recording)
        {
            // Unscaled time keeps the window in real seconds even when the game's time scale is
            // changed.
            successTimeCounter += Time.unscaledDeltaTime;

            // Example: with 3 s and 3 cuts, having only 2 cuts at 3.1 s interrupts, while reaching
            // 3 cuts at 1.5 s unlocks.
            if (successTimeCounter > successTime)
            {
                if (progressCounter < bulletsToCut)
                {
                    InteruptRecord();
                }
                else
                {
                    AchievementsSystem.UnlockTriggerAchievement(Id);
                    EndRecord();
                }
            }
            else if (progressCounter >= bulletsToCut)
            {
                AchievementsSystem.UnlockTriggerAchievement(Id);
                EndRecord();
            }
        }
    }

    public override bool IncrementState(int step, object id)
    {
        // Cuts that arrive outside a window are ignored.
        if (recording)
        {
            progressCounter++;
            CalculatePercent();
        }

        return false;
    }

    public override bool UnlockTrigger(object addData = null)
    {
        if (!unlocked)
        {
            Debug.Log("Sharp Edge achievement unlocked!");
            unlocked = true;
            return true;
        }

        return false;
    }

    public override bool InteruptRecord()
    {
        EndRecord();
        Debug.Log("Interupted record! " + Id);
        return true;
    }

    public override bool EndRecord()
    {
        Debug.Log("Ended record! " + Id);
        successTimeCounter = 0.0f;
        progressCounter = 0;
        recording = false;
        CalculatePercent();
        return true;
    }

    public override void CalculatePercent()
    {
        if (progressCounter <= 0)
        {
            progressCounter = 0;
        }

        // Example: 1 of 3 cuts gives 33 percent.
        progressPercent = (int)(((float)progressCounter / (float)bulletsToCut) * 100);
    }

    public override void Reset()
    {
        Initialize();
    }
}
