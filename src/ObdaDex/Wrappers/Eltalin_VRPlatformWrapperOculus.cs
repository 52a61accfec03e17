/*
 * Oculus implementation of the platform wrapper, reading poses, buttons, boundary and sensors from
 * OVRPlugin, OVRInput and OVRManager. RegisterInputEvents is the per-frame entry point: it first
 * calls UpdatePoses to refresh the cached headset and hand DeviceTrackingInfo values, then raises
 * InputUsedEvent for each button pressed this frame. GetDeviceTrackingInfo only returns those
 * cached values, so it reflects the last RegisterInputEvents call. BoundaryPoints shrinks the
 * outer boundary polygon by dropping nearly straight vertices and averaging clusters of close
 * vertices, and it returns only x and z.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VR;
using ObdaDex.Structures;

namespace ObdaDex.Wrappers
{
    internal class Eltalin_VRPlatformWrapperOculus : Eltalin_VRPlatformWrapper
    {
        /// <summary>
        /// Cached per-device state, rewritten by UpdatePoses; each starts disconnected at the
        /// origin with identity rotation.
        /// </summary>
        private DeviceTrackingInfo hmd;
        private DeviceTrackingInfo leftHand;
        private DeviceTrackingInfo rightHand;

        internal Eltalin_VRPlatformWrapperOculus()
        {
            hmd = new DeviceTrackingInfo(Vector3.zero, Quaternion.identity, false, false, false, null);
            leftHand = new DeviceTrackingInfo(Vector3.zero, Quaternion.identity, false, false, false, null);
            rightHand = new DeviceTrackingInfo(Vector3.zero, Quaternion.identity, false, false, false, null);
        }

        /// <summary>
        /// GetDown is true only on the frame a button goes down, so each press raises one event.
        /// Buttons map to indices 0 trigger, 1 thumbstick, 2 grip, 3 Start, 5 One and 6 Two; index
        /// 4 is never raised here.
        /// </summary>
        internal override void RegisterInputEvents()
        {
            UpdatePoses();

            //LEFT HAND
            bool hasLeftHand = OVRPlugin.GetNodePresent(OVRPlugin.Node.HandLeft);
            if (hasLeftHand)
            {
                //Track all buttons and triggers
                bool LTrigger = OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.LTouch);
                bool LThumstick = OVRInput.GetDown(OVRInput.Button.PrimaryThumbstick, OVRInput.Controller.LTouch);
                bool LGrip = OVRInput.GetDown(OVRInput.Button.PrimaryHandTrigger, OVRInput.Controller.LTouch);
                bool LX = OVRInput.GetDown(OVRInput.Button.One, OVRInput.Controller.LTouch);
                bool LY = OVRInput.GetDown(OVRInput.Button.Two, OVRInput.Controller.LTouch);
                bool LAux = OVRInput.GetDown(OVRInput.Button.Start, OVRInput.Controller.LTouch);
                if (LTrigger)
                {
                    RegisterInputUsed(0, TypeOfDevice.LeftHand);
                }
                if (LThumstick)
                {
                    RegisterInputUsed(1, TypeOfDevice.LeftHand);
                }
                if (LGrip)
                {
                    RegisterInputUsed(2, TypeOfDevice.LeftHand);
                }
                if (LAux)
                {
                    RegisterInputUsed(3, TypeOfDevice.LeftHand);
                }
                if (LX)
                {
                    RegisterInputUsed(5, TypeOfDevice.LeftHand);
                }
                if (LY)
                {
                    RegisterInputUsed(6, TypeOfDevice.LeftHand);
                }
            }

            //RIGHT HAND
            bool hasRightHand = OVRPlugin.GetNodePresent(OVRPlugin.Node.HandRight);
            // The right controller has no Start check, so index 3 is raised only for the left
            // hand.
            if (hasRightHand)
            {
                //Track all buttons and triggers
                bool RTrigger = OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.RTouch);
                bool RThumstick = OVRInput.GetDown(OVRInput.Button.PrimaryThumbstick, OVRInput.Controller.RTouch);
                bool RGrip = OVRInput.GetDown(OVRInput.Button.PrimaryHandTrigger, OVRInput.Controller.RTouch);
                bool RA = OVRInput.GetDown(OVRInput.Button.One, OVRInput.Controller.RTouch);
                bool RB = OVRInput.GetDown(OVRInput.Button.Two, OVRInput.Controller.RTouch);
                if (RTrigger)
                {
                    RegisterInputUsed(0, TypeOfDevice.RightHand);
                }
                if (RThumstick)
                {
                    RegisterInputUsed(1, TypeOfDevice.RightHand);
                }
                if (RGrip)
                {
                    RegisterInputUsed(2, TypeOfDevice.RightHand);
                }
                if (RA)
                {
                    RegisterInputUsed(5, TypeOfDevice.RightHand);
                }
                if (RB)
                {
                    RegisterInputUsed(6, TypeOfDevice.RightHand);
                }
            }
        }

        /// <summary>
        /// Any type other than HeadMountedDisplay or LeftHand falls through to rightHand.
        /// </summary>
        internal override DeviceTrackingInfo GetDeviceTrackingInfo(TypeOfDevice deviceType)
        {
            if (deviceType == TypeOfDevice.HeadMountedDisplay)
            {
                return hmd;
            }
            else if (deviceType == TypeOfDevice.LeftHand)
            {
                return leftHand;
            }

            //Right Hand
            return rightHand;
        }

        internal override bool AreBoundsVisible()
        {
            return OVRPlugin.GetBoundaryVisible();
        }

        internal override bool GetAsynchronousSetting()
        {
            return true; //no reason to ever play without Timewarp
        }

        internal override float IPD()
        {
            float ipd = OVRManager.profile.ipd;
            return ipd;
        }

        internal override Eltalin_Vector2 PlayAreaSize()
        {
            // Returns 0 by 0 when there is no boundary object or it is not configured; otherwise
            // it returns the x and z extents of the play area and drops the height.
            if (OVRManager.boundary != null)
            {
                if (!OVRManager.boundary.GetConfigured())
                {
                    return new Eltalin_Vector2(0, 0, 3);
                }

                Vector3 Box = OVRManager.boundary.GetDimensions(OVRBoundary.BoundaryType.PlayArea);
                return new Eltalin_Vector2(Box.x, Box.z, 3);
            }

            return new Eltalin_Vector2(0, 0, 3);
        }

        internal override Eltalin_Vector2[] BoundaryPoints()
        {
            // Returns null, not an empty array, when the boundary is missing or not configured.
            if (OVRManager.boundary != null)
            {
                if (!OVRManager.boundary.GetConfigured())
                {
                    return null;
                }

                Vector3[] BoundaryPoints = OVRManager.boundary.GetGeometry(OVRBoundary.BoundaryType.OuterBoundary);

                //Optimize amount of points
                float cutOffAngle = 170f;
                // Consecutive points within 0.15 of each other are averaged; 170 degrees is the
                // straightness cut-off for the first pass.
                float mergeIfSmallerThanDistance = 0.15f;
                List<Vector3> steps1 = new List<Vector3>();
                // First pass: for each i, measures the angle at vertex i+1 between its neighbours
                // i and i+2. Vertices with an angle above 170 degrees lie almost on a straight
                // line and are dropped; e.g. three collinear points give 180 and the middle one is
                // removed, while a right-angle corner gives 90 and is kept. Vertex 0 is tested
                // last, when i is the last index, so steps1 starts at vertex 1.
                for (int i = 0; i < BoundaryPoints.Length; i++)
                {
                    int prev = i;
                    int next = i + 1;
                    // Subtracting Length once wraps i+1 and i+2 back to 0 or 1.
                    if (next >= BoundaryPoints.Length)
                    {
                        next -= BoundaryPoints.Length;
                    }
                    int next2 = i + 2;
                    if (next2 >= BoundaryPoints.Length)
                    {
                        next2 -= BoundaryPoints.Length;
                    }
                    float angle = GetAngle(BoundaryPoints[prev], BoundaryPoints[next], BoundaryPoints[next2]);
                    if (angle <= cutOffAngle)
                    {
                        steps1.Add(BoundaryPoints[next]);
                    }
                }

                //Merge Close-together points
                List<Eltalin_Vector2> steps2 = new List<Eltalin_Vector2>();
                List<Vector3> _temp = new List<Vector3>();
                // Runs of neighbours within 0.15 m are replaced by their mean. The last element of
                // steps1, or a run still open at the end, is emitted on the final pass.
                for (int i = 0; i < steps1.Count; i++)
                {
                    // Merging does not wrap from the last point back to the first. Example: gaps
                    // of 0.1, 0.1 and 0.5 starting at point 0 collect points 0, 1 and 2 into
                    // _temp, and at i = 2 their mean is emitted as one point.
                    float distanceToNext = i + 1 < steps1.Count ? Vector3.Distance(steps1[i], steps1[i + 1]) : float.MaxValue;
                    if (distanceToNext <= mergeIfSmallerThanDistance)
                    {
                        //These points are too close together. Merge them!
                        if (_temp.Count == 0)
                        {
                            // The first close pair seeds _temp with both points; later steps in
                            // the run add only the successor, since the current point is already
                            // in it.
                            _temp.Add(steps1[i]);
                        }
                        _temp.Add(steps1[i + 1]);
                    }
                    else
                    {
                        if (_temp.Count > 0)
                        {
                            //Get the mean of all points and use that
                            Vector3 meanPoint = GetMeanVector(_temp.ToArray());
                            // Only x and z are kept; the y component is dropped.
                            steps2.Add(new Eltalin_Vector2(meanPoint.x, meanPoint.z, 3));
                        }
                        else
                        {
                            //Add this point as is
                            steps2.Add(new Eltalin_Vector2(steps1[i].x, steps1[i].z, 3));
                        }
                        _temp.Clear();
                    }
                }

                return steps2.ToArray();
            }

            return null;
        }

        internal override string HMD_Model_ID()
        {
            string info = VRDevice.model;
            return info;
        }

        internal override string TrackingSystem()
        {
            return "Constellation";
        }

        /// <summary>
        /// Prefers the first OVRCameraRig found, using trackingSpace as the user root and
        /// centerEyeAnchor as the camera; otherwise it falls back to a GameObject named
        /// CenterEyeAnchor and its parent. Both outputs stay null if neither is found.
        /// </summary>
        internal override void TryToGetUserTransform(out Transform userTransform, out Transform cameraTransform)
        {
            userTransform = null;
            cameraTransform = null;

            OVRCameraRig rig = (OVRCameraRig)UnityEngine.Object.FindObjectOfType(typeof(OVRCameraRig));
            if (rig != null)
            {
                cameraTransform = rig.centerEyeAnchor;
                userTransform = rig.trackingSpace;
            }
            else
            {
                //no OVRCameraRig found in scene. Trying to find old trackingspace
                GameObject CenterEyeAnchor = GameObject.Find("CenterEyeAnchor");
                if (CenterEyeAnchor != null)
                {
                    userTransform = CenterEyeAnchor.transform.parent;
                    cameraTransform = CenterEyeAnchor.transform;
                }
            }
        }

        /// <summary>
        /// Matches the length of the input arrays built in UpdatePoses.
        /// </summary>
        internal override int GetInputArraySize()
        {
            return 7;
        }

        internal int SensorCount()
        {
            int tracker_count = 0;
            // The count stays 0 when OVRManager has no tracker.
            if (OVRManager.tracker != null)
            {
                tracker_count = OVRManager.tracker.count;
            }

            return tracker_count;
        }

        internal Eltalin_VRSetup.TrackingEquipment[] GetSensorPositions()
        {
            List<Eltalin_VRSetup.TrackingEquipment> positions = new List<Eltalin_VRSetup.TrackingEquipment>();
            // Probes tracker indices 0 to 3 and adds only present ones, so the array can be
            // shorter than 4 and its positions do not keep the tracker index.
            for (int i = 0; i < 4; i++)
            {
                if (OVRManager.tracker != null && OVRManager.tracker.GetPresent(i))
                {
                    OVRPose pose = OVRManager.tracker.GetPose(i);
                    positions.Add(new Eltalin_VRSetup.TrackingEquipment(pose.position, pose.orientation));
                }
            }

            return positions.ToArray();
        }

        #region private functions

        /// <summary>
        /// The HMD pose is refreshed only while the user is present; otherwise its flags are
        /// cleared and the last pose is kept. Each connected Touch controller gets a new 7-slot
        /// input array in which analog triggers hold 0–1 values and buttons hold 1 or 0. OutOfRange
        /// is always false here.
        /// </summary>
        private void UpdatePoses()
        {
            //HMD
            bool hasPresence = false;
            if (OVRManager.instance != null)
            {
                hasPresence = OVRManager.instance.isUserPresent;
            }

            if (hasPresence)
            {
                bool hasTracking = OVRPlugin.GetNodePositionTracked(OVRPlugin.Node.Head);

                // Local pose from InputTracking, relative to the tracking space rather than the
                // world.
                Vector3 pos = InputTracking.GetLocalPosition(VRNode.Head);
                Quaternion rot = InputTracking.GetLocalRotation(VRNode.Head);
                DeviceTrackingInfo _info = new DeviceTrackingInfo(pos, rot, hasPresence, hasTracking, false, null);
                hmd = _info;
            }
            else
            {
                hmd.SetBools(false, false, false);
            }


            OVRInput.Controller controllers = OVRInput.GetConnectedControllers();
            //Left Hand
            if ((controllers & OVRInput.Controller.LTouch) != OVRInput.Controller.None)
            {
                double[] input = new double[7];
                input[(int)InputType.Trigger1] = OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.LTouch); //0-1 float
                input[(int)InputType.TouchPad] = OVRInput.Get(OVRInput.Button.PrimaryThumbstick, OVRInput.Controller.LTouch) ? 1 : 0; //Pressed = 1, Not pressed = 0
                input[(int)InputType.Trigger2] = OVRInput.Get(OVRInput.Axis1D.PrimaryHandTrigger, OVRInput.Controller.LTouch); //0-1 float
                input[(int)InputType.Menu] = OVRInput.Get(OVRInput.Button.Start, OVRInput.Controller.LTouch) ? 1 : 0; //Pressed = 1, Not pressed = 0
                input[(int)InputType.ButtonX] = OVRInput.Get(OVRInput.Button.One, OVRInput.Controller.LTouch) ? 1 : 0; //Pressed = 1, Not pressed = 0
                input[(int)InputType.ButtonY] = OVRInput.Get(OVRInput.Button.Two, OVRInput.Controller.LTouch) ? 1 : 0; //Pressed = 1, Not pressed = 0

                bool hasTracking = OVRPlugin.GetNodePositionTracked(OVRPlugin.Node.HandLeft);
                Vector3 pos = OVRInput.GetLocalControllerPosition(OVRInput.Controller.LTouch);
                Quaternion rot = OVRInput.GetLocalControllerRotation(OVRInput.Controller.LTouch);
                // The connected flag passed here is hasPresence from the headset check.
                DeviceTrackingInfo _info = new DeviceTrackingInfo(pos, rot, hasPresence, hasTracking, false, input);
                leftHand = _info;
            }
            else
            {
                leftHand.SetBools(false, false, false);
            }

            //Right Hand
            if ((controllers & OVRInput.Controller.RTouch) != OVRInput.Controller.None)
            {
                // No Menu value is read for the right controller, so that slot stays 0.
                double[] input = new double[7];
                input[(int)InputType.Trigger1] = OVRInput.Get(OVRInput.Axis1D.PrimaryIndexTrigger, OVRInput.Controller.RTouch); //0-1 float
                input[(int)InputType.TouchPad] = OVRInput.Get(OVRInput.Button.PrimaryThumbstick, OVRInput.Controller.RTouch) ? 1 : 0; //Pressed = 1, Not pressed = 0
                input[(int)InputType.Trigger2] = OVRInput.Get(OVRInput.Axis1D.PrimaryHandTrigger, OVRInput.Controller.RTouch); //0-1 float
                input[(int)InputType.ButtonX] = OVRInput.Get(OVRInput.Button.One, OVRInput.Controller.RTouch) ? 1 : 0; //Pressed = 1, Not pressed = 0
                input[(int)InputType.ButtonY] = OVRInput.Get(OVRInput.Button.Two, OVRInput.Controller.RTouch) ? 1 : 0; //Pressed = 1, Not pressed = 0

                bool hasTracking = OVRPlugin.GetNodePositionTracked(OVRPlugin.Node.HandRight);
                Vector3 pos = OVRInput.GetLocalControllerPosition(OVRInput.Controller.RTouch);
                Quaternion rot = OVRInput.GetLocalControllerRotation(OVRInput.Controller.RTouch);
                DeviceTrackingInfo _info = new DeviceTrackingInfo(pos, rot, hasPresence, hasTracking, false, input);
                rightHand = _info;
            }
            else
            {
                rightHand.SetBools(false, false, false);
            }
        }

        /// <summary>
        /// Vector3.Angle is unsigned and lies in 0–180, so left and right turns of equal size give
        /// the same value.
        /// </summary>
        private float GetAngle(Vector3 prevPoint, Vector3 thisPoint, Vector3 nextPoint)
        {
            Vector3 to = prevPoint - thisPoint;
            Vector3 from = nextPoint - thisPoint;
            float turnDegrees = Vector3.Angle(from, to);
            return turnDegrees;
        }

        /// <summary>
        /// Component-wise average; empty input returns zero, though the merge pass only calls it
        /// with two or more points.
        /// </summary>
        private Vector3 GetMeanVector(Vector3[] positions)
        {
            if (positions.Length == 0)
                return Vector3.zero;
            float x = 0f;
            float y = 0f;
            float z = 0f;
            foreach (Vector3 pos in positions)
            {
                x += pos.x;
                y += pos.y;
                z += pos.z;
            }
            return new Vector3(x / positions.Length, y / positions.Length, z / positions.Length);
        }
        #endregion
    }
}
