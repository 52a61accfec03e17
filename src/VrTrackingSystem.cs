/*
 * Connects the player rig to the tracking hardware and steers throws toward targets. On
 * registration it wires SteamVR's controller manager to the hand models on Vive, or sets the
 * Oculus tracking origin to floor level; on Oculus, Update copies the controller poses every
 * frame. GetAimVelocity starts from a hand's smoothed velocity and, depending on aimMode, bends it
 * toward the target that best matches either a point above that target or a point in front of it.
 * Avatar and ResetPlayerPosition are static and read through the singleton instance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VrTrackingSystem : PlayerSystem<VrTrackingSystem>
{
    public const int ViveMaxDevices = 16;

    #region Smart Aim

    [Header("Smart Aim")]
    public AimMode aimMode;

    [Range(0.8f, 1.6f), Tooltip("Height at which the algorithm will check the distances and vectors to the controllers")]
    public float targetHeightPoint = 1.2f;

    [Range(1.0f, 3.0f), Tooltip("Minimum distance from which the smart aim starts to work")]
    public float smartAimMinDistance = 1f;

    [Range(3.0f, 5.0f), Tooltip("Maximum distance at which the smart distance will work")]
    public float smartAimMaxDistance = 4f;

    [Range(0.0f, 180f), Tooltip("Half-angle <0, 180> treshold in which the calculated vector will be accepted (if not, throw will be performed with base velocity vector)")]
    public float aimConfirmEpsilon = 10f;

    [Range(0f, 1.0f), Tooltip("How much the base direction will be interpolated to calculated one (0 - will not, 1 will be tranformed 100% to calculated one")]
    public float aimVectorAdjustmentRatio = 0.9f;

    [Range(0f, 180f), Tooltip("Half-angle <0, 180> threshold in which the calculated direct aim algorithm will accept the result")]
    public float directAimAngleEpsilon = 20f;

    [Range(0f, 180f), Tooltip("Half-angle <0, 180> threshold in which the calculated prediction aim algorithm will accept the result")]
    public float predictionAimEpsilon = 25f;

    [Tooltip("Minimal distance for prediction algorithm to include the enemy")]
    public float predictionAimMinDistance = 2f;

    [Range(0.75f, 1.5f), Tooltip("Point (distance) in front of enemy at the targetHeightPoint height that player has to aim to invoke prediction calculation range of (0.75 to 1.5) set by tests")]
    public float predictionAimDistancePoint = 0.75f;

    #endregion Smart Aim

    /// <summary>
    /// Returns null when no instance exists, so callers can check before use.
    /// </summary>
    public static VrPlayerAvatar Avatar
    {
        get
        {
            if(VrTrackingSystem.Instance == null)
            {
                return null;
            }
            return VrTrackingSystem.Instance.playerAvatar;
        }
    }

    #region Functions

    /// <summary>
    /// Moves the rig 0.3 forward along its own facing in every scene except one; each call moves it
    /// again.
    /// </summary>
    public override void Init()
    {
        if (SceneManager.GetActiveScene().name != "HackerRoomVR")
        {
            transform.position += (transform.forward * 0.3f);
        }
    }

    public override void OnPlayerRegister()
    {
        if (currentDeviceSettings.deviceType == VrDevice.HtcVive)
        {
            // Reuses an existing manager on the avatar or adds one.
            var steamvrTrackingManager = playerAvatar.gameObject.GetComponent<SteamVR_ControllerManager>();
            if (steamvrTrackingManager == null)
            {
                steamvrTrackingManager = playerAvatar.gameObject.AddComponent<SteamVR_ControllerManager>();
            }
            steamvrTrackingManager.right = playerAvatar.RightController.CurrentController.gameObject;
            steamvrTrackingManager.left = playerAvatar.LeftController.CurrentController.gameObject;
            // Both hand objects are set before UpdateTargets and Refresh so those calls act on
            // them.
            steamvrTrackingManager.UpdateTargets();
            steamvrTrackingManager.Refresh();
        }
        if (currentDeviceSettings.deviceType == VrDevice.OculusRift)
        {
            // Floor-level origin makes tracked heights measured from the floor.
            OVRPlugin.SetTrackingOriginType(OVRPlugin.TrackingOrigin.FloorLevel);
            OVRPlugin.useIPDInPositionTracking = true;
        }
    }

    /// <summary>
    /// Does nothing without a basePivot; an instance with an avatar must exist.
    /// </summary>
    public static void ResetPlayerPosition()
    {
        if (VrTrackingSystem.Instance.playerAvatar.basePivot != null)
        {
            VrTrackingSystem.Instance.playerAvatar.transform.position = VrTrackingSystem.Instance.playerAvatar.basePivot.position;
            VrTrackingSystem.Instance.playerAvatar.transform.rotation = VrTrackingSystem.Instance.playerAvatar.basePivot.rotation;
        }
    }

    #endregion Functions

    public static Vector3 GetAimVelocity(Controller controller)
    {
        AimMode aimMode = VrTrackingSystem.Instance.aimMode;
        float smartAimMinDistance = VrTrackingSystem.Instance.smartAimMinDistance;
        float smartAimMaxDistance = VrTrackingSystem.Instance.smartAimMaxDistance;

        // Before OnGameInitialize has run with an avatar, the result is always zero.
        if (VrTrackingSystem.Instance.isInitialized)
        {
            TouchController touchController = (controller == Controller.LeftController ? VrTrackingSystem.Instance.playerAvatar.LeftController.CurrentController : VrTrackingSystem.Instance.playerAvatar.RightController.CurrentController);
            var controllerTransform = touchController.transform;
            // This is the smoothed velocity that PlayerPhysicsSystem writes in LateUpdate.
            var updateVelocity = (touchController.physics.velocity);
            // Relies on enum order: only modes at or after OnlyDirectSmartAim enter the smart aim
            // path.
            if (EvneTiaManager.CURRENT != null && EvneTiaManager.CURRENT.controllers.Count > 0 && VrTrackingSystem.Instance.aimMode >= AimMode.OnlyDirectSmartAim)
            {
                // Targets are aimed at a point targetHeightPoint above their origin, 1.2 by
                // default.
                var heightAdjustmentVector = Vector3.up * VrTrackingSystem.Instance.targetHeightPoint;
                // Both picks start at the first target so they are never null; the infinite angles
                // below decide whether either is used.
                EvneTiaController focusedTargetInDirectAim = EvneTiaManager.CURRENT.controllers[0];
                EvneTiaController focusedTargetInPredictionAim = EvneTiaManager.CURRENT.controllers[0];
                var relativeDirectAimvector = Vector3.zero;
                float leastDifferenceAngleFromDirectAimed = float.PositiveInfinity;
                float currentDistance = 0f;
                var predictionTargetPoint = Vector3.zero;
                float leastAngleDifferenceFromPredictionAimed = float.PositiveInfinity;
                for (int i = 0; i < EvneTiaManager.CURRENT.controllers.Count; i++)
                {
                    EvneTiaController targetInfo = EvneTiaManager.CURRENT.controllers[i];
                    currentDistance = Vector3.Distance(targetInfo.transform.position + heightAdjustmentVector, controllerTransform.position);
                    // Bounds are strict: with defaults, only targets between 1 and 4 away are
                    // considered.
                    if (currentDistance > VrTrackingSystem.Instance.smartAimMinDistance && currentDistance < smartAimMaxDistance)
                    {
                        if (aimMode == AimMode.OnlyDirectSmartAim || aimMode == AimMode.FullSmartAim)
                        {
                            relativeDirectAimvector = targetInfo.transform.position + heightAdjustmentVector - controllerTransform.position;
                            // The angle is taken against the tracked hand velocity.
                            float angleDiffDirAim = Vector3.Angle(relativeDirectAimvector, updateVelocity);
                            // Keeps the smallest angle seen so far, but only if it is also under
                            // directAimAngleEpsilon.
                            if (angleDiffDirAim < leastDifferenceAngleFromDirectAimed)
                            {
                                if (angleDiffDirAim < VrTrackingSystem.Instance.directAimAngleEpsilon)
                                {
                                    leastDifferenceAngleFromDirectAimed = angleDiffDirAim;
                                    focusedTargetInDirectAim = targetInfo;

                                }
                            }
                        }
                        if (aimMode == AimMode.OnlyPredictiveSmartAim || aimMode == AimMode.FullSmartAim)
                        {
                            // At this point this is only the forward offset, not a world point;
                            // the next line adds the position and height. A target at (0,0,5)
                            // facing -z with offset 0.75 gives a point at (0,1.2,4.25).
                            predictionTargetPoint = targetInfo.transform.forward * VrTrackingSystem.Instance.predictionAimDistancePoint;
                            var relativePredictionAimvector = predictionTargetPoint - controllerTransform.position + targetInfo.transform.position + heightAdjustmentVector;
                            var angleDiffPredAim = Vector3.Angle(relativePredictionAimvector, updateVelocity);
                            // Angles of 90 or more count as 180, so aiming away never
                            // matches.
                            angleDiffPredAim = (angleDiffPredAim < 90.0f ? angleDiffPredAim : 180.0f);
                            // Prediction also needs the target beyond predictionAimMinDistance, 2
                            // by default.
                            if (currentDistance > VrTrackingSystem.Instance.predictionAimMinDistance && angleDiffPredAim < leastAngleDifferenceFromPredictionAimed)
                            {
                                if (angleDiffPredAim < VrTrackingSystem.Instance.predictionAimEpsilon)
                                {
                                    leastAngleDifferenceFromPredictionAimed = angleDiffPredAim;
                                    focusedTargetInPredictionAim = targetInfo;

                                }
                            }
                        }

                    }



                }

                // Direct aim wins only if its angle is strictly smaller than prediction's and
                // under aimConfirmEpsilon; otherwise prediction is used if its angle is under that
                // limit. With direct 8, prediction 12 and limit 10, direct wins. With direct 12
                // and prediction 9, prediction wins. If neither matched, both stay infinite and
                // the velocity is left alone.
                if (leastDifferenceAngleFromDirectAimed < leastAngleDifferenceFromPredictionAimed && leastDifferenceAngleFromDirectAimed < VrTrackingSystem.Instance.aimConfirmEpsilon)
                {
                    if (aimMode == AimMode.OnlyDirectSmartAim || aimMode == AimMode.FullSmartAim)
                    {
                        if (focusedTargetInDirectAim != null)
                        {
                            currentDistance = Vector3.Distance(focusedTargetInDirectAim.transform.position + heightAdjustmentVector, controllerTransform.position);
                            // Adds up to 0.3 of extra height, growing with distance: at 2 out of a
                            // maximum of 4, it adds 0.15, for 1.35 in total.
                            heightAdjustmentVector += new Vector3(0, Mathf.Lerp(0.00f, 0.3f, currentDistance / smartAimMaxDistance));
                            Vector3 newVelocityVector = focusedTargetInDirectAim.transform.position + heightAdjustmentVector - controllerTransform.position;
                            // Only the direction changes; the throw keeps the tracked speed.
                            newVelocityVector = newVelocityVector.normalized * updateVelocity.magnitude;
                            // With a ratio of 0.9 the result lies 90 percent of the way from the
                            // tracked vector to the aimed one.
                            updateVelocity = Vector3.Lerp(updateVelocity, newVelocityVector, VrTrackingSystem.Instance.aimVectorAdjustmentRatio);
                        }
                    }
                }
                else if (leastAngleDifferenceFromPredictionAimed < VrTrackingSystem.Instance.aimConfirmEpsilon)
                {
                    if (aimMode == AimMode.OnlyPredictiveSmartAim || aimMode == AimMode.FullSmartAim)
                    {
                        if (focusedTargetInPredictionAim != null)
                        {
                            currentDistance = Vector3.Distance(focusedTargetInPredictionAim.transform.position + heightAdjustmentVector, controllerTransform.position);
                            heightAdjustmentVector += new Vector3(0, Mathf.Lerp(0.00f, 0.3f, currentDistance / smartAimMaxDistance));
                            // Here the forward offset is added to the full world position, giving
                            // the point in front of the target.
                            predictionTargetPoint = focusedTargetInPredictionAim.transform.position + heightAdjustmentVector + focusedTargetInPredictionAim.transform.forward * VrTrackingSystem.Instance.predictionAimDistancePoint;
                            Vector3 newVelocityVector = (predictionTargetPoint - controllerTransform.position).normalized * updateVelocity.magnitude;
                            updateVelocity = Vector3.Lerp(updateVelocity, newVelocityVector, VrTrackingSystem.Instance.aimVectorAdjustmentRatio);
                        }
                    }
                }

            }
            // With no targets, or no match inside the limits, the tracked velocity comes back
            // unchanged.
            return updateVelocity;
        }
        return Vector3.zero;
    }

    private void Update()
    {
        // Vive poses come through the SteamVR manager. On Oculus the poses are copied here in
        // local space, before PlayerPhysicsSystem samples them in LateUpdate.
        if (currentDeviceSettings.deviceType == VrDevice.OculusRift)
        {
            playerAvatar.RightController.CurrentController.transform.localPosition = OVRInput.GetLocalControllerPosition(OVRInput.Controller.RTouch);
            playerAvatar.RightController.CurrentController.transform.localRotation = OVRInput.GetLocalControllerRotation(OVRInput.Controller.RTouch);
            playerAvatar.LeftController.CurrentController.transform.localPosition = OVRInput.GetLocalControllerPosition(OVRInput.Controller.LTouch);
            playerAvatar.LeftController.CurrentController.transform.localRotation = OVRInput.GetLocalControllerRotation(OVRInput.Controller.LTouch);
        }
    }
}
