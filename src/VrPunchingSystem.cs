/*
 * Turns fast closed-fist hand motion into punches on enemies. Each frame, for every punch-enabled
 * hand, it records the hand's position and decides whether the fist is closed. Unless the hand
 * holds a melee weapon or is cooling down, it sphere-casts along the controller's shockwave
 * segment once hand speed exceeds minSpeed. Body parts hit are shattered, with a time shift, above
 * requiredSpeedForKill or stunned below it; any held pickup may shatter, and a 0.5 second cooldown
 * starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class VrPunchingSystem : PlayerSystem<VrPunchingSystem>
{

    private int punchLayersMask;

    private VrHandController rightController;
    private VrHandController leftController;

    [SerializeField]
    [Header("Punching")]
    private float requiredSpeedForKill = 3f;

    [SerializeField]
    private float minSpeed = 1.5f;

    [SerializeField]
    private float radius = 0.1f;

    public override void OnPlayerRegister()
    {
        // Bit mask with one bit for each of the Enemies, DeadEnemies and Pickups layers, so the
        // sphere cast ignores all other layers.
        punchLayersMask = 1 << LayerMask.NameToLayer("Enemies") | 1 << LayerMask.NameToLayer("DeadEnemies") | 1 << LayerMask.NameToLayer("Pickups");
        rightController = playerAvatar.RightController;
        leftController = playerAvatar.LeftController;
    }

    private void Update()
    {
        if (leftController != null && leftController.punchEnabled)
        {
            PerformPunchUpdate(leftController);
        }

        if (rightController != null && rightController.punchEnabled)
        {
            PerformPunchUpdate(rightController);
        }
    }

    private void PerformPunchUpdate(VrHandController handController)
    {
        // prevPos minus the current position points opposite to last frame's movement; prevPos is
        // refreshed before any early return so the next frame measures just one frame of motion.
        Vector3 oldDirection = handController.prevPos - handController.CurrentController.transform.position;
        handController.prevPos = handController.CurrentController.transform.position;

        if (currentDeviceSettings.deviceType == VrDevice.HtcVive && currentDeviceSettings.controleScheme == ControleScheme.TriggerPickup)
        {
            // With Vive trigger pickup the trigger closes the fist, and holding any pickup counts
            // as a closed fist too; other setups need the grip at 95 percent or more.
            handController.fistReady = VrInputSystem.GetTrigger(handController.Controller) >= 0.95f || handController.CurrentPickup != null;
        }
        else
        {
            handController.fistReady = VrInputSystem.GetGrip(handController.Controller) >= 0.95f;
        }
        Vector3 handSpeed = handController.CurrentController.physics.velocity;

        if (handController.CurrentPickup != null && handController.CurrentPickup.MeleePickupObject != null)
        {
            return;
        }
        // hitTime is a cooldown counted down in unscaled seconds, so time shifts caused by a punch
        // do not lengthen it.
        if (handController.hitTime > 0)
        {
            handController.hitTime -= Time.unscaledDeltaTime;
            return;
        }

        handController.currentHandSpeed = handSpeed.magnitude;
        if (handController.fistReady && handController.currentHandSpeed > this.minSpeed)
        {
            EvneTiaBodyPart[] bodyParts = this.SampleObjectsInRange(handController, handController.CurrentController.shockwaveStart.position, handController.CurrentController.shockwaveEnd.position, radius, handSpeed.magnitude);

            // Achievements use only the first body part hit.
            if (bodyParts.Length > 0)
            {
                MindDeathWaveSystem.InteruptDeathWave();
                AchievementsSystem.UnlockTriggerAchievement(AchievementId.TooCoolToLook, bodyParts[0].GetBody());
                AchievementsSystem.IncrementAchievementProgress(AchievementId.Savage, 1, bodyParts[0].GetBody().GetInstanceID());
            }

            for (int i = 0; i < bodyParts.Length; i++)
            {
                Vector3 punchDirection = bodyParts[i].transform.position - handController.CurrentController.transform.position;

                if (handController.currentHandSpeed > requiredSpeedForKill)
                {
                    if (VRModifiers.Instance.FasterTimescale)
                    {
                        // With FasterTimescale the second argument is multiplied by
                        // TimeShiftModifier.
                        TimeControl.GetNewSimplifiedTimeShifter(0.3f, 0.6f * VRModifiers.Instance.TimeShiftModifier);
                    }
                    else
                    {
                        TimeControl.GetNewSimplifiedTimeShifter(0.3f, 0.6f);
                    }

                    // Negating the reversed displacement gives the direction the hand moved over
                    // the last frame.
                    bodyParts[i].MeleeeAttackReaction(ShardsChunk.DamageMode.Shatter, -oldDirection.normalized);
                }
                else
                {
                    bodyParts[i].MeleeeAttackReaction(ShardsChunk.DamageMode.Stun, handSpeed.normalized);
                }

                //destroy the held object when punching with it
                if (handController.CurrentPickup != null)
                {
                    // Shatters the held pickup unless it is marked Unshatterable and the
                    // DestroyableWeapons modifier is off.
                    if ((VRModifiers.Instance.DestroyableWeapons || !handController.CurrentPickup.Unshatterable))
                    {
                        handController.CurrentPickup.Shatter(false);
                    }
                }

                VrHapticSystem.SetVibration(handController.Controller, "Punch", 1f);
                // Each body part hit restarts the 0.5 second cooldown; at 90 frames per second
                // that skips about 45 frames of punch checks.
                handController.hitTime = 0.5f;
            }
        }
    }

    private EvneTiaBodyPart[] SampleObjectsInRange(VrHandController handController, Vector3 start, Vector3 end, float radius, float magnitude)
    {
        float length = Vector3.Distance(start, end);
        var ray = new Ray(start, end - start);
        var hits = Physics.SphereCastAll(ray, radius, length, punchLayersMask);


        ThrowableItem pyramidItem = null;
        List<EvneTiaBodyPart> outputList = new List<EvneTiaBodyPart>();
        for (int i = 0; i < hits.Length; i++)
        {
            var enemy = hits[i].collider.GetComponent<EvneTiaBodyPart>();
            if (enemy)
            {
                outputList.Add(enemy);
            }
            else
            {
                // pyramidItem ends up as the ThrowableItem, or null, of the last hit in the array
                // that is not a body part.
                pyramidItem = hits[i].collider.GetComponent<ThrowableItem>();
            }
        }

        Pickup pickup = null;
        if (handController.CurrentPickup != null)
        {
            pickup = handController.CurrentPickup.GetPickup();
        }

        bool isPickupHoldingHeadsest = pickup != null && pickup.GetComponent<VRHeadset>() != null;
        // A pyramid is shattered only on a swing faster than requiredSpeedForKill, and not while
        // the hand holds a pickup carrying a VRHeadset.
        if (pyramidItem != null && pyramidItem.IsPyramid == true && !isPickupHoldingHeadsest && magnitude > requiredSpeedForKill)
        {
            pyramidItem.Shatter(true);
        }

        return outputList.ToArray();
    }
}
