/*
 * Reads head and controller state from OpenVR/SteamVR and exposes it through the base wrapper's
 * overrides. The constructor caches the SteamVR, chaperone and settings handles, then classifies
 * the play area and registers a pose callback. Each pose event rebuilds the hmd, leftHand and
 * rightHand snapshots, which GetDeviceTrackingInfo then returns. RegisterInputEvents is a separate
 * polling path that reports button and trigger presses per hand. Settings are read by reflection
 * so that either parameter count of CVRSettings.GetFloat or GetBool can be called.
 */
using UnityEngine;
using Valve.VR;
using System;
using System.Reflection;
using ObdaDex.Structures;

namespace ObdaDex.Wrappers
{
    internal class Eltalin_VRPlatformWrapperOpenVR : Eltalin_VRPlatformWrapper
    {
        private SteamVR vr;
        private CVRChaperone chaperone;
        private CVRSettings settings;

        /// <summary>
        /// Latest pose snapshots, written by OnNewPoses from the pose callback; until a pose
        /// arrives they hold zero position, identity rotation and all flags false.
        /// </summary>
        private DeviceTrackingInfo hmd;
        private DeviceTrackingInfo leftHand;
        private DeviceTrackingInfo rightHand;

        internal Eltalin_VRPlatformWrapperOpenVR()
        {
            vr = SteamVR.instance;
            chaperone = OpenVR.Chaperone;
            settings = OpenVR.Settings;

            // Must run after chaperone is assigned; with no chaperone the size is 0×0, which fails
            // the test below and gives RoomScale.
            Eltalin_Vector2 playAreaSize = PlayAreaSize();
            // A play area of about 1×1 after rounding to two decimals is treated as standing, e.g.
            // 1.004×0.998 rounds to 1.00×1.00 and gives Standing.
            if (System.Math.Round(playAreaSize.x, 2) == 1 && System.Math.Round(playAreaSize.y, 2) == 1)
            {
                playAreaType = PlayAreaType.Standing;
            }
            else
            {
                playAreaType = PlayAreaType.RoomScale;
            }

            hmd = new DeviceTrackingInfo(Vector3.zero, Quaternion.identity, false, false, false);
            leftHand = new DeviceTrackingInfo(Vector3.zero, Quaternion.identity, false, false, false);
            rightHand = new DeviceTrackingInfo(Vector3.zero, Quaternion.identity, false, false, false);

            AddPoseListener();
        }

        internal override void RegisterInputEvents()
        {
            if (OpenVR.System == null)
                return;

            // An unassigned role yields an index that fails the 0 to 15 range check below, so that
            // hand is skipped.
            int controllerIndex = (int)OpenVR.System.GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole.LeftHand);
            int arraySize = 16;

            if (arraySize > controllerIndex && controllerIndex >= 0)
            {
                SteamVR_Controller.Device device = SteamVR_Controller.Input(controllerIndex);
                VRControllerState_t state = device.GetState();
                VRControllerState_t prevState = device.GetPrevState();

                // Edge detection on the axis 1 x value: a press counts only on the frame it
                // crosses 0.25 upward, e.g. previous 0.1 and now 0.3 registers, but the next frame
                // at 0.5 with previous 0.3 does not.
                if (state.rAxis1.x >= 0.25f && prevState.rAxis1.x < 0.25f) {
                    // Input ids 0 to 3 match the state slots filled in OnNewPoses: axis 1, the
                    // Axis0 button, grip, then application menu.
                    RegisterInputUsed(0, TypeOfDevice.LeftHand);
                }

                if (device.GetPressDown(EVRButtonId.k_EButton_Axis0))
                {
                    RegisterInputUsed(1, TypeOfDevice.LeftHand);
                }

                if (device.GetPressDown(EVRButtonId.k_EButton_Grip))
                {
                    RegisterInputUsed(2, TypeOfDevice.LeftHand);
                }

                if (device.GetPressDown(EVRButtonId.k_EButton_ApplicationMenu))
                {
                    RegisterInputUsed(3, TypeOfDevice.LeftHand);
                }
            }

            controllerIndex = (int)OpenVR.System.GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole.RightHand);

            if (arraySize > controllerIndex && controllerIndex >= 0)
            {
                SteamVR_Controller.Device device = SteamVR_Controller.Input(controllerIndex);
                VRControllerState_t state = device.GetState();
                VRControllerState_t prevState = device.GetPrevState();

                if (state.rAxis1.x >= 0.25f && prevState.rAxis1.x < 0.25f)
                {
                    RegisterInputUsed(0, TypeOfDevice.RightHand);
                }

                if (device.GetPressDown(EVRButtonId.k_EButton_Axis0))
                {
                    RegisterInputUsed(1, TypeOfDevice.RightHand);
                }

                if (device.GetPressDown(EVRButtonId.k_EButton_Grip))
                {
                    RegisterInputUsed(2, TypeOfDevice.RightHand);
                }

                if (device.GetPressDown(EVRButtonId.k_EButton_ApplicationMenu))
                {
                    RegisterInputUsed(3, TypeOfDevice.RightHand);
                }
            }
        }

        internal override DeviceTrackingInfo GetDeviceTrackingInfo(TypeOfDevice deviceType)
        {
            // Any type other than HMD or LeftHand returns the right-hand snapshot.
            if (deviceType == TypeOfDevice.HMD)
                return hmd;
            else if (deviceType == TypeOfDevice.LeftHand)
                return leftHand;
            else
                return rightHand;
        }

        internal override bool AreBoundsVisible()
        {
            // Only a room-scale area reports visible bounds; a standing setup always gives false.
            if (chaperone != null && playAreaType == PlayAreaType.RoomScale)
            {
                if (chaperone.AreBoundsVisible())
                    return true;
                else
                    return false;
            }

            return false;
        }

        internal override bool GetAsynchronousSetting()
        {
            if (settings != null)
            {
                EVRSettingsError err = EVRSettingsError.None;
                bool value = GetBool("allowInterleavedReprojection", ref err);
                if (err == EVRSettingsError.None)
                    return value;
            }

            // Falls back to true when settings are missing or the read reports an error.
            return true;
        }

        internal override float IPD()
        {
            if (settings != null)
            {
                EVRSettingsError err = EVRSettingsError.None;
                float value = GetFloat("ipd", ref err);
                if (err == EVRSettingsError.None)
                    return value;
            }

            return 0.0f;
        }

        internal override Eltalin_Vector2 PlayAreaSize()
        {
            float w = 0.0f;
            float h = 0.0f;

            if (chaperone != null) {
                chaperone.GetPlayAreaSize(ref w, ref h);
            }

            // Zero width and height are returned when there is no chaperone.
            return new Eltalin_Vector2(w, h, 3);
        }

        internal override Eltalin_Vector2[] BoundaryPoints()
        {
            HmdQuad_t[] quads = null;
            bool gotCollision = false;

            if (OpenVR.ChaperoneSetup != null) {
                gotCollision = OpenVR.ChaperoneSetup.GetLiveCollisionBoundsInfo(out quads);
            }

            // Short-circuiting keeps quads.Length from being read when ChaperoneSetup was missing
            // and quads is still null.
            if (!gotCollision || quads.Length == 0)
                return null;

            Eltalin_Vector2[] boundaries = new Eltalin_Vector2[quads.Length];
            int i = 0;

            foreach (HmdQuad_t quad in quads)
            {
                // Each quad is reduced to its first corner, taking the v0 and v2 components as the
                // 2D point.
                boundaries[i] = new Eltalin_Vector2(quad.vCorners0.v0, quad.vCorners0.v2, 3);
                i++;
            }

            return boundaries;
        }

        internal override string HMD_Model_ID()
        {
            if (vr == null)
                return string.Empty;

            return vr.hmd_ModelNumber;
        }

        internal override string TrackingSystem()
        {
            if (vr == null)
                return string.Empty;

            return vr.hmd_TrackingSystemName;
        }

        internal override void TryToGetUserTransform(out Transform userTransform, out Transform cameraTransform)
        {
            userTransform = null;
            cameraTransform = null;

            // Tries three ways in turn: the main camera if it carries SteamVR_Camera, then an
            // object named "Camera (eye)", then any SteamVR_Camera in the scene; in each case the
            // user transform is the camera's parent, and both outputs stay null if all three fail.
            Camera gameCamera = Camera.main;
            SteamVR_Camera vrCamera = null;

            if (gameCamera != null)
            {
                vrCamera = gameCamera.GetComponent<SteamVR_Camera>();
            }

            if (vrCamera != null)
            {
                userTransform = gameCamera.transform.parent;
                cameraTransform = gameCamera.transform;
            }
            else
            {
                GameObject fallbackObject = GameObject.Find("Camera (eye)");

                if (fallbackObject != null)
                {
                    userTransform = fallbackObject.transform.parent;
                    cameraTransform = fallbackObject.transform;

                }
                else
                {
                    vrCamera = (SteamVR_Camera)Component.FindObjectOfType(typeof(SteamVR_Camera));

                    if (vrCamera != null)
                    {
                        userTransform = vrCamera.transform.parent;
                        cameraTransform = vrCamera.transform;
                    }
                }
            }
        }

        internal override int GetInputArraySize()
        {
            // Matches the five-slot states array built per hand in OnNewPoses.
            return 5;
        }

        internal float RenderTargetMultiplier()
        {
            if (settings != null) {
                EVRSettingsError err = EVRSettingsError.None;
                float value = 0.0f;
                if (err == EVRSettingsError.None)
                    return value;
            }

            return 0.0f;
        }

        private float GetFloat(string settingKey, ref EVRSettingsError error)
        {
            // Reflection lets the call work whether GetFloat takes three arguments (section, key,
            // error) or four (section, key, default, error).
            MethodInfo method = typeof(CVRSettings).GetMethod("GetFloat");

            if (method.GetParameters().Length == 3)
            {
                object[] parameters = new object[3] { OpenVR.k_pch_SteamVR_Section, settingKey, null };
                float value = (float)method.Invoke(settings, parameters);
                // Invoke writes ref and out arguments back into the parameters array, so the error
                // is read from the last slot after the call.
                error = (EVRSettingsError)parameters[2];

                return value;
            }
            else if (method.GetParameters().Length == 4)
            {
                object[] parameters = new object[4] { OpenVR.k_pch_SteamVR_Section, settingKey, 0, null };
                float value = (float)method.Invoke(settings, parameters);
                error = (EVRSettingsError)parameters[3];

                return value;
            }

            // With any other parameter count, error is left as the caller set it, so callers see
            // no error and take this 0.
            return 0.0f;
        }

        private bool GetBool(string settingKey, ref EVRSettingsError error)
        {
            MethodInfo method = typeof(CVRSettings).GetMethod("GetBool");

            if (method.GetParameters().Length == 3)
            {
                object[] parameters = new object[3] { OpenVR.k_pch_SteamVR_Section, settingKey, null };
                bool value = (bool)method.Invoke(settings, parameters);
                error = (EVRSettingsError)parameters[2];

                return value;
            }
            else if (method.GetParameters().Length == 4)
            {
                object[] parameters = new object[4] { OpenVR.k_pch_SteamVR_Section, settingKey, false, null };
                bool value = (bool)method.Invoke(settings, parameters);
                error = (EVRSettingsError)parameters[3];

                return value;
            }

            // As in GetFloat, an unmatched signature leaves error unchanged, so
            // GetAsynchronousSetting would return this false rather than its default of true.
            return false;
        }
        
        private void AddPoseListener()
        {
            // Looks up SteamVR_Events in the executing assembly; if found, OnNewPoses is
            // subscribed to its NewPoses event through Listen.
            Type eventType = Assembly.GetExecutingAssembly().GetType("SteamVR_Events");

            if (eventType != null)
            {
                FieldInfo field = eventType.GetField("NewPoses", BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);

                if (field != null && field.Name == "NewPoses")
                {
                    object eventInstance = field.GetValue(eventType);

                    MethodInfo listenMethod = field.FieldType.GetMethod("Listen");
                    listenMethod.Invoke(eventInstance, new object[] { new UnityEngine.Events.UnityAction<TrackedDevicePose_t[]>(OnNewPoses) });
                }
            }
            else
            {
                // Previous version support

                Type utilsType = Assembly.GetExecutingAssembly().GetType("SteamVR_Utils+Event");
                // Otherwise the nested SteamVR_Utils Event and Handler types are used, with
                // OnNewPosesLegacy bound as a Handler delegate and registered under "new_poses";
                // if neither path is found, no listener is added and the snapshots keep their
                // defaults.
                Type handlerType = Assembly.GetExecutingAssembly().GetType("SteamVR_Utils+Event+Handler");

                if (utilsType != null && handlerType != null)
                {
                    MethodInfo listener = utilsType.GetMethod("Listen");
                    MethodInfo methodInfo = typeof(Eltalin_VRPlatformWrapperOpenVR).GetMethod("OnNewPosesLegacy", BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                    Delegate handler = Delegate.CreateDelegate(handlerType, this, methodInfo);
                    listener.Invoke(utilsType, new object[] { "new_poses", handler });
                }
            }
        }

        private void OnNewPosesLegacy(params object[] args)
        {
            // The poses array is the first argument of the event.
            OnNewPoses((TrackedDevicePose_t[])args[0]);
        }

        private void OnNewPoses(TrackedDevicePose_t[] poses)
        {
            //hmd
            int i = 0;

            // Index 0 is used for the head; its position and rotation come from Unity's head node
            // rather than from the poses array, while the flags come from the SteamVR device.
            if (poses.Length > i && i >= 0)
            {
                SteamVR_Controller.Device device = SteamVR_Controller.Input(i);
                
                Vector3 position = UnityEngine.VR.InputTracking.GetLocalPosition(UnityEngine.VR.VRNode.Head);
                Quaternion rotation = UnityEngine.VR.InputTracking.GetLocalRotation(UnityEngine.VR.VRNode.Head);

                hmd = new DeviceTrackingInfo(position, rotation, device.connected, device.hasTracking, device.outOfRange);
            }
            else
            {
                // When a device is unavailable its last pose is kept and only its three flags are
                // cleared.
                hmd.SetBools(false, false, false);
            }

            //left hand
            i = (int)OpenVR.System.GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole.LeftHand);

            if (poses.Length > i && i >= 0)
            {
                SteamVR_Controller.Device device = SteamVR_Controller.Input(i);
                
                // Controller pose is taken from the device-to-absolute-tracking matrix at the
                // controller's index.
                SteamVR_Utils.RigidTransform t = new SteamVR_Utils.RigidTransform(poses[i].mDeviceToAbsoluteTracking);
                double[] states = new double[5];

                VRControllerState_t state = device.GetState();
                // The axis 1 x value is rounded to two decimals, e.g. 0.456 becomes 0.46; slots 1
                // to 3 hold 1 when the button is held and 0 otherwise.
                states[0] = System.Math.Round(state.rAxis1.x, 2);
                states[1] = System.Convert.ToDouble(device.GetPress(Valve.VR.EVRButtonId.k_EButton_Axis0));
                states[2] = System.Convert.ToSingle(device.GetPress(Valve.VR.EVRButtonId.k_EButton_Grip));
                states[3] = System.Convert.ToSingle(device.GetPress(Valve.VR.EVRButtonId.k_EButton_ApplicationMenu));

                leftHand = new DeviceTrackingInfo(t.pos, t.rot, device.connected, device.hasTracking, device.outOfRange, states);
            }
            else
            {
                leftHand.SetBools(false, false, false);
            }

            //right hand
            i = (int)OpenVR.System.GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole.RightHand);

            // An unassigned right-hand role gives an index that fails this check, so only the
            // flags are cleared.
            if (poses.Length > i && i >= 0)
            {
                SteamVR_Controller.Device device = SteamVR_Controller.Input(i);

                SteamVR_Utils.RigidTransform t = new SteamVR_Utils.RigidTransform(poses[i].mDeviceToAbsoluteTracking);
                double[] states = new double[5];

                VRControllerState_t state = device.GetState();
                states[0] = System.Math.Round(state.rAxis1.x, 2);
                states[1] = System.Convert.ToDouble(device.GetPress(Valve.VR.EVRButtonId.k_EButton_Axis0));
                states[2] = System.Convert.ToSingle(device.GetPress(Valve.VR.EVRButtonId.k_EButton_Grip));
                states[3] = System.Convert.ToSingle(device.GetPress(Valve.VR.EVRButtonId.k_EButton_ApplicationMenu));

                rightHand = new DeviceTrackingInfo(t.pos, t.rot, device.connected, device.hasTracking, device.outOfRange, states);
            }
            else
            {
                rightHand.SetBools(false, false, false);
            }
        }
    }
}
