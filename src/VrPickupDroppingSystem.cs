/*
 * Releases a held pickup when the device's drop input fires and turns the controller's motion into
 * a throw. Update checks each hand that holds something and is ready. UpdateDropFor then chooses a
 * drop scheme by device and control scheme, and both schemes call the static DropItem. DropItem
 * unparents the item, restores its physics, sets velocity and torque, and clears the hand's
 * CurrentPickup. DropItem reads its tuning from the VrPickupDroppingSystem singleton, so that
 * instance must exist whenever it is called from elsewhere.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Valve.VR;

public class VrPickupDroppingSystem : PlayerSystem<VrPickupDroppingSystem>
{
    /// <summary>
    /// Torque about the item's local z axis. Ordinary items get it negated; aerodynamic guns thrown
    /// fast get it positive, with gravity turned off.
    /// </summary>
    public const int relativeThrowTorque = 10000;
    /// <summary>
    /// Grip reading below which ClassicHold releases the item: 0.79 drops it, 0.8 keeps it.
    /// </summary>
    private const float dropTreshold = 0.8f;
    private VrHandController leftController;
    private VrHandController rightController;
    /// <summary>
    /// Cap on the final throw speed after throwPower scaling.
    /// </summary>
    public float maxThrowVelocity = 12f;
    /// <summary>
    /// Exponent applied to release speed: with 2.5, a speed of 2 becomes about 5.66 before the cap.
    /// </summary>
    public float throwPower = 2.5f;
    /// <summary>
    /// Cap on the controller angular velocity applied as torque to items without an attachment
    /// point.
    /// </summary>
    public float initialAngularVelocityDamping = 30f;

    public override void OnPlayerRegister()
    {
        leftController = playerAvatar.LeftController;
        rightController = playerAvatar.RightController;
    }

    private void Update()
    {
        if (PickupInHand(leftController) && leftController.InteractionReady)
        {
            UpdateDropFor(leftController);
        }

        if (PickupInHand(rightController) && rightController.InteractionReady)
        {
            UpdateDropFor(rightController);
        }
    }

    public bool PickupInHand(VrHandController handController)
    {
        return handController.CurrentPickup != null;
    }

    /// <summary>
    /// Undroppable items are not released by the input schemes here, although DropItem itself does
    /// not test this flag.
    /// </summary>
    public bool PickupCanBeDropped(PickupProxy pickupProxy)
    {
        return pickupProxy != null && !pickupProxy.GetPickup().Undroppable;
    }

    private void UpdateDropFor(VrHandController handController)
    {
        if (PickupCanBeDropped(handController.CurrentPickup))
        {

            Vector3 l = handController.CurrentController.physics.velocity;
            Vector3 a = handController.CurrentController.physics.angularVelocity;

            // Vive follows the control scheme: TriggerPickup releases on the application menu
            // button coming up, ClassicHold on loosened grip. Other devices always use grip.
            if (VrGame.VrSetup == VrDevice.HtcVive)
            {
                if (currentDeviceSettings.controleScheme == ControleScheme.TriggerPickup)
                {
                    PerformTriggerReleaseDropScheme(handController, l, a);
                }
                else if (currentDeviceSettings.controleScheme == ControleScheme.ClassicHold)
                {
                    PerformUnholdDropScheme(handController, l, a);
                }
            }
            else
            {
                PerformUnholdDropScheme(handController, l, a);
            }

        }
    }

    private void PerformTriggerReleaseDropScheme(VrHandController handController, Vector3 linearVelocity, Vector3 angularVelocity)
    {
        if (VrInputSystem.GetButtonUp(handController.Controller, EVRButtonId.k_EButton_ApplicationMenu))
        {
            AchievementsSystem.IncrementAchievementProgress(AchievementId.Butterhands, 1, handController.CurrentPickup.GetPickup());
            DropItem(handController, linearVelocity.magnitude, angularVelocity.magnitude);
        }
    }

    /// <summary>
    /// Below the grip threshold the item is always dropped. The motion magnitudes are passed on for
    /// special-throw items, for motion above both PlayerPhysicsSystem thresholds, or for
    /// aerodynamic items; otherwise zeros are passed.
    /// </summary>
    private void PerformUnholdDropScheme(VrHandController handController, Vector3 linearVelocity, Vector3 angularVelocity)
    {
        if (VrInputSystem.GetGrip(handController.Controller) < dropTreshold)
        {
            AchievementsSystem.IncrementAchievementProgress(AchievementId.Butterhands, 1, handController.CurrentPickup.GetPickup());
            if (handController.CurrentPickup.GetPickup().specialThrow)
            {
                ///there are special Vr drop/throw velocity fluctuations for each special/throw weapon
                DropItem(handController, linearVelocity.magnitude, angularVelocity.magnitude);
            }
            else if (linearVelocity.magnitude > PlayerPhysicsSystem.MinLinearVelocityToThrow && angularVelocity.magnitude > PlayerPhysicsSystem.MinAngularVelocityToThrow)
            {
                DropItem(handController, linearVelocity.magnitude, angularVelocity.magnitude);
            }
            else if (handController.CurrentPickup.GetPickup().aerodynamic)
            {
                DropItem(handController, linearVelocity.magnitude, angularVelocity.magnitude);
            }
            else
            {
                DropItem(handController, 0, 0);
            }
        }
    }

    /// <summary>
    /// The two magnitudes only decide the aerodynamic gun spin; the throw velocity itself comes
    /// from VrTrackingSystem.GetAimVelocity. The delay counter is zeroed even when nothing is held.
    /// </summary>
    public static void DropItem(VrHandController handController, float linearVelocity = 0, float angularVelocity = 0)
    {
        handController.interactionDelayCounter = 0;

        if (handController.CurrentPickup != null)
        {
            // Stops the released item from colliding with the player's collider.
            Physics.IgnoreCollision(handController.CurrentPickup.GameObject.GetComponentInChildren<Collider>(), PlayerVR.Instance.GetComponent<Collider>());

            // Physics pickups take a short path: Throw, the achievement list update and clearing
            // the hand. There is no reparenting, velocity work or hand visibility change.
            if (handController.CurrentPickup.IsPhysicPickupObject)
            {
                handController.CurrentPickup.Throw();
                if (handController.CurrentPickup.GetPickup() != null)
                {
                    AchievementsSystem.UpdateAchievementFieldList(AchievementId.Butterhands, handController.CurrentPickup.GetPickup(), null);
                }
                handController.CurrentPickup = null;
                return;
            }

            Rigidbody rigidbody = handController.CurrentPickup.Rigidbody;
            // The headset goes to the scene root; other items go under Folders.Pickups.
            if (handController.CurrentPickup.PickupObject is VRHeadset)
            {
                handController.CurrentPickup.GameObject.transform.SetParent(null);
            }
            else
            {
                handController.CurrentPickup.GameObject.transform.SetParent(Folders.Pickups);
            }

            // Killing the snap tween keeps it from moving the item after release.
            if (handController.snapSequence != null)
            {
                handController.snapSequence.Kill();
            }

            ThrowableItemVR throwalbe = handController.CurrentPickup.GameObject.GetComponent<ThrowableItemVR>();
            // The body stays kinematic only for a ThrowableItemVR with DisableRigidbody set.
            rigidbody.isKinematic = throwalbe != null && throwalbe.DisableRigidbody;
            handController.CurrentPickup.Rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            Vector3 aimVelocity = VrTrackingSystem.GetAimVelocity(handController.Controller);
            rigidbody.velocity = aimVelocity;
            if (handController.CurrentPickup.IsGunPickup && handController.CurrentPickup.GunPickupObject.AttachmentPoint != null)
            {
                // Torque is the cross product of the attachment-to-centre-of-mass offset with the
                // aim velocity times 1000, so a gun tips about its grip. An offset of (0,0,0.1)
                // and a velocity of (1,0,0) give a torque of (0,100,0).
                Vector3 localCenterOfMass = rigidbody.worldCenterOfMass - handController.CurrentPickup.GunPickupObject.AttachmentPoint.position;
                Vector3 torque = Vector3.Cross(localCenterOfMass, aimVelocity * 1000);
                if (handController.CurrentPickup.GunPickupObject.aerodynamic && angularVelocity > 2.0f && linearVelocity > 2.0f)//barrett is special 
                {
                    handController.CurrentPickup.Rigidbody.useGravity = false;
                    handController.CurrentPickup.Rigidbody.AddRelativeTorque(new Vector3(0.0f, 0.0f, relativeThrowTorque));
                }

                handController.CurrentPickup.Rigidbody.AddTorque(torque);

            }
            else
            {
                handController.CurrentPickup.Rigidbody.AddRelativeTorque(new Vector3(0f, 0f, -relativeThrowTorque));
                handController.CurrentPickup.Rigidbody.AddTorque(Vector3.ClampMagnitude(handController.CurrentController.physics.angularVelocity, MonoBehaviourSingleton<VrPickupDroppingSystem>.Instance.initialAngularVelocityDamping));
            }

            // Speed is raised to throwPower and then clamped, keeping the direction. With 2.5 and
            // a cap of 12, speed 2 gives about 5.66, and speed 3 gives about 15.6, clamped to 12.
            // A zero velocity stays zero.
            Vector3 vector = rigidbody.velocity;
            vector = vector.normalized * Mathf.Pow(rigidbody.velocity.magnitude, MonoBehaviourSingleton<VrPickupDroppingSystem>.Instance.throwPower);
            vector = Vector3.ClampMagnitude(vector, MonoBehaviourSingleton<VrPickupDroppingSystem>.Instance.maxThrowVelocity);
            rigidbody.velocity = vector;
            // Any receiver of OnDropMessage gets the final velocity; having no receiver is
            // allowed.
            handController.CurrentPickup.GameObject.SendMessage("OnDropMessage", vector, SendMessageOptions.DontRequireReceiver);
            handController.CurrentPickup.Throw();

            // Only throws faster than 0.2 trigger the time shift.
            if (vector.magnitude > 0.2f)
            {
                TimeControl.GetNewSimplifiedTimeShifter(0.3f, 0.45f);
            }

            handController.CurrentController.SetHandVisibility(true);
            if (handController.CurrentPickup != null && handController.CurrentPickup.GetPickup() != null)
            {
                AchievementsSystem.UpdateAchievementFieldList(AchievementId.Butterhands, handController.CurrentPickup.GetPickup(), null);
            }

            handController.CurrentPickup = null;
        }
    }
}
