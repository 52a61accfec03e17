/*
 * Detects a run of kills made while both hands hold an UziGun. Update starts recording on the
 * first frame both triggers are pressed and remembers each gun's LastShotId. IncrementState then
 * receives a Bullet for each counted event and adds progress only if that bullet came from one of
 * the two held guns with one of the remembered shot ids. Any other bullet, or a hand no longer
 * holding an Uzi, ends the run through InteruptRecord, which clears the counters. Reaching
 * enemiesToKill asks AchievementsSystem to unlock and stops recording.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class NiceComboAchievement : Achievement
{
    public UziGun leftUzi;
    public UziGun rightUzi;
    public VrHandController leftHandController;
    public VrHandController rightHandController;
    public int leftUziShotId;
    public int rightUziShotId;
    public int enemiesToKill = 3;

    public override void Initialize()
    {
        Id = AchievementId.NiceCombo;
        type = AchievementType.Trigger;
        CalculatePercent();

        leftHandController = VrTrackingSystem.Avatar.LeftController;
        rightHandController = VrTrackingSystem.Avatar.RightController;
        // The handler stays subscribed, so later scene loads refresh the controller references;
        // each call of Initialize, including through Reset, adds one more subscription.
        SceneManager.sceneLoaded += ReinitializeAchievement;

        // Without both controllers the achievement stays uninitialized, which disables Update and
        // IncrementState until a scene load finds them.
        initialized = leftHandController != null && rightHandController != null;
    }

    private void ReinitializeAchievement(Scene scene, LoadSceneMode mode)
    {
        // If the avatar is missing, the previous references are kept and only initialized is
        // re-evaluated.
        if (VrTrackingSystem.Avatar != null)
        {
            leftHandController = VrTrackingSystem.Avatar.LeftController;
            rightHandController = VrTrackingSystem.Avatar.RightController;
        }

        initialized = leftHandController != null && rightHandController != null;
    }

    public void Update()
    {
        if (!recording && !unlocked && initialized)
        {
            leftUzi = GetUziFromHand(leftHandController);
            rightUzi = GetUziFromHand(rightHandController);

            // Both guns must be held and both triggers pressed in the same frame to start a run.
            if (leftUzi != null && rightUzi != null && leftUzi.TriggerPressed && rightUzi.TriggerPressed)
            {
                recording = true;
                leftUziShotId = leftUzi.LastShotId;
                rightUziShotId = rightUzi.LastShotId;
            }
        }
    }

    public override bool IncrementState(int step, object id)
    {
        if (recording && initialized)
        {
            // A non-Bullet id makes this cast throw.
            Bullet bullet = (Bullet)id;
            leftUzi = GetUziFromHand(leftHandController);
            rightUzi = GetUziFromHand(rightHandController);

            if (leftUzi != null && rightUzi != null)
            {
                if(bullet.Weapon.GetInstanceID() == leftUzi.GetInstanceID() || bullet.Weapon.GetInstanceID() == rightUzi.GetInstanceID())
                {
                    // Example: with remembered ids 7 and 9, a bullet with ShotId 9 from the right
                    // gun counts, while one with ShotId 10 interrupts the run.
                    if (bullet.ShotId == leftUziShotId || bullet.ShotId == rightUziShotId)
                    {
                        progressCounter++;
                        CalculatePercent();
                        // With enemiesToKill at 3, the third matching bullet triggers the unlock
                        // request.
                        if (progressCounter >= enemiesToKill)
                        {
                            AchievementsSystem.UnlockTriggerAchievement(Id);
                            recording = false;
                        }
                    }
                    else
                    {
                        InteruptRecord();
                    }
                }
                else
                {
                    InteruptRecord();
                }
            }
            else
            {
                InteruptRecord();
            }
        }

        // Callers get false whether or not a step was counted.
        return false;
    }

    public override bool InteruptRecord()
    {
        // EndRecord resets state only when a run is active, so interrupting an idle achievement
        // just logs.
        EndRecord();
        Debug.Log(Id + " recording interupted!");
        return true;
    }

    public override bool EndRecord()
    {
        if (recording)
        {
            recording = false;
            leftUzi = null;
            rightUzi = null;
            leftUziShotId = 0;
            rightUziShotId = 0;
            progressCounter = 0;
            CalculatePercent();
            return true;
        }
        return false;
    }

    private UziGun GetUziFromHand(VrHandController handController)
    {
        // The runtime type must be exactly UziGun; an instance of a subclass yields null here.
        if (handController != null && handController.CurrentPickup != null && handController.CurrentPickup.Gun != null && handController.CurrentPickup.IsGunPickup
            && handController.CurrentPickup.Gun.GetType() == typeof(UziGun))
        {
            return (UziGun)handController.CurrentPickup.Gun;
        }
        return null;
    }

    public override bool UnlockTrigger(object addData = null)
    {
        if (!unlocked)
        {
            Debug.Log(Id + " achievement unlocked!");
            unlocked = true;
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

        // Example: 2 of 3 kills gives (2/3)*100 = 66.67, truncated to 66.
        progressPercent = (int)(((float)progressCounter / (float)enemiesToKill) * 100);
    }

    public override void Reset()
    {
        Initialize();
    }
}
