/*
 * Judges a single kill by where the player was looking. UnlockTrigger aims at a point heightOffset
 * above the body's origin and measures the angle between the head's forward direction and the line
 * to that point. It returns true when that angle exceeds notLookingAngleTreshold and the body's
 * controller is not yet dead; unlocked itself is not set here.
 */
using UnityEngine;

public class TooCoolToLookAchievement : Achievement
{
    public int killsWhitoutLookToAchieve = 1;
    public float notLookingAngleTreshold = 80.0f;
    public Vector3 heightOffset = new Vector3(0, 1.2f, 0);

    public override void Initialize()
    {
        Id = AchievementId.TooCoolToLook;
        type = AchievementType.Recorder;
        CalculatePercent();
        initialized = true;
    }

    public override bool UnlockTrigger(object addData)
    {
        if (!unlocked)
        {
            Transform head = VrTrackingSystem.Avatar.Head;
            // addData must be a EvneTiaBody. A null value or any other type throws.
            EvneTiaBody body = (EvneTiaBody)addData;
            Vector3 bodyPos = body.transform.position + heightOffset;
            Vector3 direction = bodyPos - head.position;
            // Vector3.Angle already yields 0 to 180 degrees. Example: a target directly behind the
            // head gives 180, which is above the 80 degree threshold.
            float angle = Mathf.Abs(Vector3.Angle(head.transform.forward, direction));
            if (angle > notLookingAngleTreshold && !body.controller.IsDead)
            {
                CalculatePercent();
                Debug.Log(Id + " achievement unlocked!");
                return true;
            }
        }

        return false;
    }

    public override void CalculatePercent()
    {
        // A positive counter or an unlocked state snaps progress to 1 and 100 percent.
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
