namespace ObdaDex.Structures
{
    using System;
    using UnityEngine;

    /// <summary>
    /// The headset, tracking and play area of the session. Play area and HMD model are filled in
    /// again at submit when they were not available at start.
    /// </summary>
    [Serializable]
    internal class Eltalin_VRSetup
    {
        [SerializeField]
        internal string Platform;

        [SerializeField]
        internal string HMD_Model_ID;

        [SerializeField]
        internal string TrackingSystem;

        [SerializeField]
        internal float IPD;

        [SerializeField]
        internal bool AsynchronousTimewarp;

        [SerializeField]
        internal double HeadHeight;

        [SerializeField]
        internal float RenderTargetMultiplier;

        /// <summary>
        /// Starts at 0 by 0, which the core reads as not yet known.
        /// </summary>
        [SerializeField]
        internal Eltalin_Vector2 PlayAreaSize;

        /// <summary>
        /// Null while the platform has reported no boundary.
        /// </summary>
        [SerializeField]
        internal Eltalin_Vector2[] PlayAreaBounds;

        [SerializeField]
        internal int TrackingEquipmentCount;

        [SerializeField]
        internal TrackingEquipment[] TrackingEquipmentPose;

        internal Eltalin_VRSetup(string aPlatform, string aHMD_Model_ID, string aTrackingSystem, float anIPD, bool anAsynchronousTimewarp)
        {
            Platform = aPlatform;
            HMD_Model_ID = aHMD_Model_ID;
            TrackingSystem = aTrackingSystem;
            IPD = anIPD;
            AsynchronousTimewarp = anAsynchronousTimewarp;
            PlayAreaSize = new Eltalin_Vector2(0, 0, 3);
        }

        internal void SetHeadHeight(float aHeadHeight)
        {
            HeadHeight = Math.Round(aHeadHeight, 3);
        }

        internal void SetPlayAreaSize(Eltalin_Vector2 aPlayAreaSize)
        {
            PlayAreaSize = aPlayAreaSize;
        }

        internal void SetPlayAreaBounds(Eltalin_Vector2[] aPlayAreaBounds)
        {
            PlayAreaBounds = aPlayAreaBounds;
        }

        internal void SetRenderTargetMultiplier(float aMultiplier)
        {
            RenderTargetMultiplier = aMultiplier;
        }

        internal void SetTrackingEquipmentCount(int aCount)
        {
            TrackingEquipmentCount = aCount;
        }

        internal void SetTrackingEquipmentPose(TrackingEquipment[] aPoses)
        {
            TrackingEquipmentPose = aPoses;
        }

        /// <summary>
        /// Pose of one tracking sensor; the rotation is kept as Euler angles in degrees.
        /// </summary>
        [Serializable]
        internal class TrackingEquipment
        {
            [SerializeField]
            internal Eltalin_Vector3 Position;

            [SerializeField]
            internal Eltalin_Vector3 Rotation;

            internal TrackingEquipment(Vector3 aPosition, Quaternion aRotation)
            {
                Position = new Eltalin_Vector3(aPosition, 3);
                Rotation = new Eltalin_Vector3(aRotation.eulerAngles, 3);
            }
        }
    }
}
