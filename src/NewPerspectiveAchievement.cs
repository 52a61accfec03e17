/*
 * Tracks whether the player's head stays low over the floor for a whole recording. StartRecord
 * opens a run, and each Update casts a ray straight down from the head onto enviroLayer. The run
 * is interrupted as soon as the head rises more than maxLayingHeight above the hit point.
 * EndRecord reports success only if the run is still active and the achievement is not yet
 * unlocked; the unlock itself is set in UnlockTrigger.
 */
using UnityEngine;

public class NewPerspectiveAchievement : Achievement
{
    public LayerMask enviroLayer;
    public float currentFloorAdjustedHeight;
    public float maxLayingHeight = 1f;

    public override void Initialize()
    {
        Id = AchievementId.NewPerspective;
        type = AchievementType.Recorder;
        CalculatePercent();
        initialized = true;
    }

    public override bool StartRecord()
    {
        if (!recording)
        {
            Debug.Log("Started recording of " + Id);
            recording = true;
            return true;
        }

        return false;
    }

    public void Update()
    {
        if (recording)
        {
            RaycastHit hit;

            // Only hits within 10 units below the head count; when nothing on enviroLayer is hit,
            // the frame leaves the recording untouched.
            if (Physics.Raycast(VrTrackingSystem.Avatar.Head.position, Vector3.down, out hit, 10.0f, enviroLayer))
            {
                // Example: a floor hit at y = 0.2 with maxLayingHeight 1 gives a limit of 1.2, so
                // a head at 1.3 interrupts the run.
                currentFloorAdjustedHeight = hit.point.y + maxLayingHeight;
                Transform head = VrTrackingSystem.Avatar.Head;
                if (head.position.y > currentFloorAdjustedHeight)
                {
                    InteruptRecord();
                }
            }
        }
    }

    public override bool UnlockTrigger(object addData = null)
    {
        if (!unlocked)
        {
            CalculatePercent();
            Debug.Log("The Chosen one achievement unlocked!");
            unlocked = true;
            return true;
        }

        return false;
    }

    public override bool InteruptRecord()
    {
        Debug.Log("Interupted record! " + Id);
        recording = false;
        CalculatePercent();
        return true;
    }

    public override bool EndRecord()
    {
        Debug.Log("Ended record! " + Id);
        CalculatePercent();
        // CalculatePercent has already run, so progress is refreshed even when the run is
        // rejected.
        if (recording && !unlocked)
        {
            recording = false;
            return true;
        }
        else
        {
            Debug.Log("Achievement unlock failed!" + Id);
            return false;
        }
    }

    public override void CalculatePercent()
    {
        // Any positive counter, or an unlocked state, snaps progress to 1 and 100 percent;
        // otherwise both are reset to 0.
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
