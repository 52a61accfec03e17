/*
 * Records one stretch of tracked play for a set length. The constructor stamps IDs and start
 * times, takes a one-off snapshot of the static sensors and keeps a reference to the dynamic
 * sensor group. CollectMomentFrame is then called repeatedly and keeps frames at the configured
 * rate, while the Increment methods add to per-device totals as events come in. IsMomentDone tells
 * when the length has passed, and EndMoment stamps the end and rounds the totals, so frames and
 * totals both live on this one serializable object.
 */
namespace ObdaDex.Structures
{
    using ObdaDex.Wrappers;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// A recorded stretch of play: device, rig and sensor poses sampled a fixed number of times per
    /// second, with per-device totals, sent once its length has passed.
    /// </summary>
    [Serializable]
    internal class Eltalin_Moment
    {
        [SerializeField]
        internal string MomentName;

        [SerializeField]
        internal string MomentID;

        [SerializeField]
        internal string SessionID;

        [SerializeField]
        internal string SceneName;

        [SerializeField]
        internal string Category;

        [SerializeField]
        internal string TimeStamp;

        [SerializeField]
        internal string EndTimeStamp;

        /// <summary>
        /// This is aTime at construction rounded to two decimals; frame times and the end test use
        /// the unrounded _startTime instead.
        /// </summary>
        [SerializeField]
        internal double SessionTimestamp;

        [SerializeField]
        internal float MomentLength;

        /// <summary>
        /// Spacing between kept frames is one over this value, in the same units as aTime.
        /// </summary>
        [SerializeField]
        internal int FramesPerSecond;

        [SerializeField]
        internal DeviceTotals Head;

        [SerializeField]
        internal DeviceTotals LeftHand;

        [SerializeField]
        internal DeviceTotals RightHand;

        /// <summary>
        /// Degrees the headset turned during the moment.
        /// </summary>
        [SerializeField]
        internal double HeadRotation;

        /// <summary>
        /// Poses of the static sensors, taken once when the moment starts.
        /// </summary>
        [SerializeField]
        internal List<SensorPose> StaticSensors;

        [SerializeField]
        internal List<MomentFrame> Frames;

        [SerializeField]
        internal int DocumentVersion;

        /// <summary>
        /// _startTime anchors frame Time and the end test; _timeOfNextFrame is the earliest time
        /// the next frame may be kept; _dynamicSensors is held by reference and read again for each
        /// kept frame.
        /// </summary>
        private float _startTime;
        private float _timeOfNextFrame;
        private Eltalin_TrackedObject _dynamicSensors;

        internal Eltalin_Moment(string aName, string aSessionID, string aSceneName, float aTime, float aLength, string aCategory,
            Eltalin_TrackedObject dynamicSensors, Eltalin_TrackedObject staticSensors, int aFramesPerSecond)
        {
            MomentID = Guid.NewGuid().ToString();
            TimeStamp = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK");
            MomentName = aName;
            SessionID = aSessionID;
            SceneName = aSceneName;
            SessionTimestamp = Math.Round(aTime, 2);
            MomentLength = aLength;
            Category = aCategory;
            FramesPerSecond = aFramesPerSecond;
            Head = new DeviceTotals();
            LeftHand = new DeviceTotals();
            RightHand = new DeviceTotals();
            Frames = new List<MomentFrame>();
            // Static sensors are read only here, so later moves of those transforms are not
            // recorded.
            StaticSensors = SensorPoses(staticSensors);
            DocumentVersion = 1;
            _dynamicSensors = dynamicSensors;
            _startTime = aTime;
            // Set equal to the start time so that the first call at or after aTime keeps a frame.
            _timeOfNextFrame = aTime;
        }

        /// <summary>
        /// Keeps a frame when the sampling interval has passed; other frames are skipped.
        /// </summary>
        internal void CollectMomentFrame(DeviceTrackingInfo aHead, DeviceTrackingInfo aLeftHand, DeviceTrackingInfo aRightHand,
            Vector3 aRigPosition, Quaternion aRigRotation, float aTime, bool boundsVisible, float aVolumeLeft, float aVolumeRight)
        {
            // Calls before the interval has passed are dropped, so a slower call rate gives fewer
            // frames than FramesPerSecond asks for.
            if (aTime < _timeOfNextFrame)
            {
                return;
            }

            // The interval counts from the kept frame's actual time, not from a fixed grid. At 10
            // fps, frames kept at 0.0 and 0.116 make 0.216 the next eligible time, so a late call
            // shifts every later frame. With FramesPerSecond 0 the interval is infinite, and only
            // the first frame is kept.
            _timeOfNextFrame = aTime + 1f / FramesPerSecond;
            // Frame Time is seconds after _startTime, rounded to milliseconds. The rig rotation is
            // stored as Euler degrees, audio volumes are rounded to three decimals, and dynamic
            // sensors are sampled afresh for each frame.
            Frames.Add(new MomentFrame
            {
                Time = Math.Round(aTime - _startTime, 3),
                Head = new DevicePose(aHead),
                LeftHand = new DevicePose(aLeftHand),
                RightHand = new DevicePose(aRightHand),
                RigPosition = new Eltalin_Vector3(aRigPosition, 3),
                RigRotation = new Eltalin_Vector3(aRigRotation.eulerAngles, 3),
                BoundsVisible = boundsVisible,
                AudioLeft = Math.Round(aVolumeLeft, 3),
                AudioRight = Math.Round(aVolumeRight, 3),
                DynamicSensors = SensorPoses(_dynamicSensors)
            });
        }

        internal bool IsMomentDone(float aTime)
        {
            // A MomentLength of 0 or less is done at once. CollectMomentFrame does not check this,
            // so frames keep being added for as long as it is called.
            return aTime >= _startTime + MomentLength;
        }

        /// <summary>
        /// Stamps the end and rounds the totals, just before the moment is sent.
        /// </summary>
        internal void EndMoment()
        {
            // With a UTC time, the K specifier ends the stamp in Z. Calling twice overwrites the
            // stamp, while a second rounding changes nothing.
            EndTimeStamp = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK");
            HeadRotation = Math.Round(HeadRotation, 3);
            Head.Round();
            LeftHand.Round();
            RightHand.Round();
        }

        /// <summary>
        /// Totals are added unrounded and are rounded only in EndMoment.
        /// </summary>
        internal void IncrementMovement(float aMovement, TypeOfDevice aDevice)
        {
            Totals(aDevice).Movement += aMovement;
        }

        internal void IncrementHeadRotation(float aDegrees)
        {
            HeadRotation += aDegrees;
        }

        internal void IncrementLostTracking(float aDuration, TypeOfDevice aDevice)
        {
            Totals(aDevice).LostTracking += aDuration;
        }

        internal void IncrementInteraction(TypeOfDevice aDevice)
        {
            Totals(aDevice).Interactions++;
        }

        private DeviceTotals Totals(TypeOfDevice aDevice)
        {
            if (aDevice == TypeOfDevice.HMD)
            {
                return Head;
            }
            // Any device other than HMD and LeftHand, whatever its value, is counted in the
            // RightHand totals.
            return (aDevice == TypeOfDevice.LeftHand) ? LeftHand : RightHand;
        }

        /// <summary>
        /// World poses of the group's transforms; a null group gives an empty list and destroyed
        /// transforms are left out.
        /// </summary>
        private static List<SensorPose> SensorPoses(Eltalin_TrackedObject aSensors)
        {
            var poses = new List<SensorPose>();
            if (aSensors == null)
            {
                return poses;
            }

            // Poses use the world-space position and eulerAngles of each transform, rounded to
            // three decimals.
            foreach (var sensor in aSensors.GetTrackedObjects())
            {
                if (sensor.SensorTransform != null)
                {
                    poses.Add(new SensorPose
                    {
                        SensorGUID = sensor.SensorGUID,
                        Position = new Eltalin_Vector3(sensor.SensorTransform.position, 3),
                        Rotation = new Eltalin_Vector3(sensor.SensorTransform.eulerAngles, 3)
                    });
                }
            }
            return poses;
        }

        [Serializable]
        internal class DeviceTotals
        {
            [SerializeField]
            internal double Movement;

            [SerializeField]
            internal double LostTracking;

            [SerializeField]
            internal int Interactions;

            /// <summary>
            /// Only the two distances and durations are rounded; Interactions is a whole count.
            /// </summary>
            internal void Round()
            {
                Movement = Math.Round(Movement, 3);
                LostTracking = Math.Round(LostTracking, 3);
            }
        }

        /// <summary>
        /// One device in one frame, in tracking (rig) space; Input holds the platform's button and
        /// axis values, or nothing.
        /// </summary>
        [Serializable]
        internal class DevicePose
        {
            [SerializeField]
            internal Eltalin_Vector3 Position;

            [SerializeField]
            internal Eltalin_Vector3 Rotation;

            [SerializeField]
            internal bool IsConnected;

            [SerializeField]
            internal bool HasTracking;

            [SerializeField]
            internal bool OutOfRange;

            [SerializeField]
            internal double[] Input;

            internal DevicePose(DeviceTrackingInfo anInfo)
            {
                Position = new Eltalin_Vector3(anInfo.Position, 3);
                Rotation = new Eltalin_Vector3(anInfo.Rotation.eulerAngles, 3);
                IsConnected = anInfo.IsConnected;
                HasTracking = anInfo.HasTracking;
                OutOfRange = anInfo.OutOfRange;
                // The Input array is stored by reference, not copied, so later changes to that
                // array show up in this frame.
                Input = anInfo.Input;
            }
        }

        [Serializable]
        internal class SensorPose
        {
            [SerializeField]
            internal string SensorGUID;

            [SerializeField]
            internal Eltalin_Vector3 Position;

            [SerializeField]
            internal Eltalin_Vector3 Rotation;
        }

        /// <summary>
        /// One sampled frame; Time is seconds since the moment started.
        /// </summary>
        [Serializable]
        internal class MomentFrame
        {
            [SerializeField]
            internal double Time;

            [SerializeField]
            internal DevicePose Head;

            [SerializeField]
            internal DevicePose LeftHand;

            [SerializeField]
            internal DevicePose RightHand;

            [SerializeField]
            internal Eltalin_Vector3 RigPosition;

            [SerializeField]
            internal Eltalin_Vector3 RigRotation;

            [SerializeField]
            internal bool BoundsVisible;

            [SerializeField]
            internal double AudioLeft;

            [SerializeField]
            internal double AudioRight;

            [SerializeField]
            internal List<SensorPose> DynamicSensors;
        }
    }
}
