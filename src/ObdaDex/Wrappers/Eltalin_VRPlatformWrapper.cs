/*
 * Abstract contract for a VR platform: subclasses supply device poses, boundary data, headset
 * details and user transforms, and they report button presses through InputUsedEvent via
 * RegisterInputUsed. DeviceTrackingInfo is the value type that carries one device's pose, status
 * flags and per-input values.
 */
using UnityEngine;
using UnityEngine.VR;
using ObdaDex.Structures;

namespace ObdaDex.Wrappers
{
    internal abstract class Eltalin_VRPlatformWrapper
    {
        internal event InputUsedEventHandler InputUsedEvent;

        protected PlayAreaType playAreaType;

        protected Eltalin_VRPlatformWrapper()
        {
        }

        internal abstract void RegisterInputEvents();

        /// <summary>
        /// Raises the event directly, so a handler must be attached before a subclass reports any
        /// input.
        /// </summary>
        protected void RegisterInputUsed(int buttonIndex, TypeOfDevice deviceType)
        {
            InputUsedEvent(buttonIndex, deviceType);
        }

        internal abstract DeviceTrackingInfo GetDeviceTrackingInfo(TypeOfDevice deviceType);

        internal abstract bool AreBoundsVisible();

        internal abstract bool GetAsynchronousSetting();

        internal abstract float IPD();

        internal abstract Eltalin_Vector2 PlayAreaSize();

        internal abstract Eltalin_Vector2[] BoundaryPoints();

        internal abstract string HMD_Model_ID();

        internal abstract string TrackingSystem();

        internal abstract void TryToGetUserTransform(out Transform userTransform, out Transform cameraTransform);

        internal abstract int GetInputArraySize();
    }

    /// <summary>
    /// As a struct, returned copies do not follow later updates, although copies share the same
    /// Input array reference.
    /// </summary>
    internal struct DeviceTrackingInfo
    {
        internal UnityEngine.Vector3 Position;
        internal UnityEngine.Quaternion Rotation;
        internal bool IsConnected;
        internal bool HasTracking;
        internal bool OutOfRange;
        internal double[] Input;

        internal DeviceTrackingInfo(Vector3 pos, Quaternion rot, bool connected, bool tracking, bool outOfRange, double[] input = null)
        {
            Position = pos;
            Rotation = rot;
            IsConnected = connected;
            HasTracking = tracking;
            OutOfRange = outOfRange;
            Input = input;
        }

        /// <summary>
        /// Clears the status flags and Input but keeps Position and Rotation at their last values.
        /// </summary>
        internal void SetBools(bool connected, bool tracking, bool outOfRange)
        {
            IsConnected = connected;
            HasTracking = tracking;
            OutOfRange = outOfRange;
            Input = null;
        }
    }
}
