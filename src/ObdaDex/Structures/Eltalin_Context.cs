namespace ObdaDex.Structures
{
    using ObdaDex.Core;
    using System;
    using UnityEngine;

    /// <summary>
    /// Totals for one scene (state context) of the session. A revisited scene keeps adding to the
    /// same totals; SceneDuration grows only when the scene is ended.
    /// </summary>
    [Serializable]
    internal class Eltalin_Context
    {
        [SerializeField]
        internal string SceneName;

        [SerializeField]
        internal string SceneID;

        [SerializeField]
        internal string SessionID;

        [SerializeField]
        internal string TimeStamp;

        [SerializeField]
        internal double SceneDuration;

        [SerializeField]
        internal double BoundsVisible;

        [SerializeField]
        internal HeadData Head;

        [SerializeField]
        internal HandData LeftHand;

        [SerializeField]
        internal HandData RightHand;

        [SerializeField]
        internal PerformanceData ScenePerformance;

        [SerializeField]
        internal int DocumentVersion;

        private float _timeOfSceneStart;

        internal Eltalin_Context(string aSceneName, string aSessionID, float aTime)
        {
            SceneID = Guid.NewGuid().ToString();
            TimeStamp = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK");
            SceneName = aSceneName;
            SessionID = aSessionID;
            // One click counter per button slot of the platform in use.
            int buttons = Eltalin_Core._Instance._VRPlatformWrapper.GetInputArraySize();
            Head = new HeadData();
            LeftHand = new HandData(buttons);
            RightHand = new HandData(buttons);
            ScenePerformance = new PerformanceData();
            DocumentVersion = 1;
            _timeOfSceneStart = aTime;
        }

        /// <summary>
        /// Adds the time since the scene started or was last ended, so ending twice counts no time
        /// twice.
        /// </summary>
        internal void SceneEnd(float aTime)
        {
            SceneDuration = Math.Round(SceneDuration + (aTime - _timeOfSceneStart), 3);
            _timeOfSceneStart = aTime;
        }

        internal void RestartScene(float aTime)
        {
            _timeOfSceneStart = aTime;
        }

        internal void IncrementBoundsVisible(float aDuration)
        {
            BoundsVisible += aDuration;
        }

        [Serializable]
        internal class DeviceData
        {
            /// <summary>
            /// Metres moved in tracking space.
            /// </summary>
            [SerializeField]
            internal double Movement;

            /// <summary>
            /// Seconds connected without tracking.
            /// </summary>
            [SerializeField]
            internal double LostTracking;

            internal void IncrementMovement(float aMovement)
            {
                Movement += aMovement;
            }

            internal void IncrementLostTracking(float aDuration)
            {
                LostTracking += aDuration;
            }
        }

        [Serializable]
        internal class HeadData : DeviceData
        {
            /// <summary>
            /// Degrees turned.
            /// </summary>
            [SerializeField]
            internal double HeadRotation;

            internal void IncrementHeadRotation(float aDegrees)
            {
                HeadRotation += aDegrees;
            }
        }

        [Serializable]
        internal class HandData : DeviceData
        {
            /// <summary>
            /// Presses per button index, as the platform wrapper numbers them.
            /// </summary>
            [SerializeField]
            internal int[] ButtonClicks;

            internal HandData(int aButtonCount)
            {
                ButtonClicks = new int[aButtonCount];
            }

            internal void IncrementButtonClick(int aButtonIndex)
            {
                ButtonClicks[aButtonIndex]++;
            }
        }

        /// <summary>
        /// Seconds spent in frames of good, substandard and bad GPU time.
        /// </summary>
        [Serializable]
        internal class PerformanceData
        {
            [SerializeField]
            internal double GoodDuration;

            [SerializeField]
            internal double SubstandardDuration;

            [SerializeField]
            internal double BadDuration;

            internal void IncrementGoodDuration(float aDuration)
            {
                GoodDuration += aDuration;
            }

            internal void IncrementSubstandardDuration(float aDuration)
            {
                SubstandardDuration += aDuration;
            }

            internal void IncrementBadDuration(float aDuration)
            {
                BadDuration += aDuration;
            }
        }
    }
}
