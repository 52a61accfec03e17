/*
 * Holds one named custom metric (a count, a value and a duration) for the current session. The
 * constructor gives it a new GUID and a UTC timestamp. If the core singleton exists, the
 * constructor also copies the core's session ID and registers the record with it. Callers then
 * adjust the fields directly, or through a start/stop timer pair, and call Done once. Done rounds
 * the numbers and submits the record. After that, every mutator only logs a warning and returns.
 */
namespace ObdaDex
{
    using ObdaDex.Core;
    using ObdaDex.Misc;
    using System;
    using UnityEngine;

    [Serializable]
    public class Eltalin_CustomData
    {
        [SerializeField]
        internal string Name;
        [SerializeField]
        internal int Count;
        [SerializeField]
        internal double Duration;
        [SerializeField]
        internal double Value;
        [SerializeField]
        internal string SessionID;
        [SerializeField]
        internal string DataID;
        [SerializeField]
        internal string TimeStamp;
        [SerializeField]
        internal int DocumentVersion;

        private float _startTime;
        private bool _isDone = false;

        /// <summary>
        /// When Eltalin_Core._Instance is null, SessionID stays null and nothing is registered. The
        /// object can still be changed locally, but Done will not submit it.
        /// </summary>
        public Eltalin_CustomData(string Name, double Value = 0, double Duration = 0, int Count = 0)
        {
            DataID = System.Guid.NewGuid().ToString();
            // DateTime.UtcNow has Kind Utc, so the K specifier writes "Z" as the offset after the
            // milliseconds.
            TimeStamp = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK");
            this.Name = Name;
            this.Value = Value;
            this.Duration = Duration;
            this.Count = Count;
            this.DocumentVersion = 1;
            if (Eltalin_Core._Instance != null)
            {
                SessionID = Eltalin_Core._Instance.SessionID;
                Eltalin_Core._Instance.RegisterCustomData(this);
                Eltalin_Logger.LogToConsole("Custom Data '" + Name + "' registered");
            }
        }

        public void SetCount(int aCount)
        {
            if (IsAlreadyDone())
            {
                return;
            }

            Count = aCount;
        }

        public void IncrementCount()
        {
            if (IsAlreadyDone())
            {
                return;
            }

            Count++;
        }

        public void SetValue(double aValue)
        {
            if (IsAlreadyDone())
            {
                return;
            }

            Value = aValue;
        }

        public void IncrementValue(double aIncrementValue)
        {
            if (IsAlreadyDone())
            {
                return;
            }

            Value += aIncrementValue;
        }

        public void SetDuration(double aDuration)
        {
            if (IsAlreadyDone())
            {
                return;
            }

            Duration = aDuration;
        }

        public void IncrementDuration(double aIncrementDuration)
        {
            if (IsAlreadyDone())
            {
                return;
            }

            Duration += aIncrementDuration;
        }

        /// <summary>
        /// Stores the engine's time-since-start as the reference point for StopDurationTimer.
        /// Calling it again moves that reference point instead of stacking timers.
        /// </summary>
        public void StartDurationTimer()
        {
            if (IsAlreadyDone())
            {
                return;
            }

            if (Eltalin_Core._Instance != null)
            {
                _startTime = Eltalin_Core._Instance._EngineWrapper.TimeSinceStart();
            }
        }

        /// <summary>
        /// Adds the time elapsed since the last StartDurationTimer to Duration. For example, a
        /// start at 10.5 and a stop at 12.0 add 1.5. Without an earlier start, _startTime is 0, so
        /// the whole time since start is added. Each repeated stop adds again from the same start.
        /// </summary>
        public void StopDurationTimer()
        {
            if (IsAlreadyDone())
            {
                return;
            }

            if (Eltalin_Core._Instance != null)
            {
                Duration += Eltalin_Core._Instance._EngineWrapper.TimeSinceStart() - _startTime;
            }
        }

        public void Done()
        {
            if (IsAlreadyDone())
            {
                return;
            }

            // Rounds to three decimals before submission, so 1.23456 becomes 1.235.
            Value = Math.Round(Value, 3);
            Duration = Math.Round(Duration, 3);

            // The flag is set even when there is no core instance, so the record is frozen whether
            // or not it was submitted.
            _isDone = true;
            if (Eltalin_Core._Instance != null)
            {
                Eltalin_Core._Instance.SubmitCustomData(this);
            }
        }

        public bool IsDone()
        {
            return _isDone;
        }

        /// <summary>
        /// Logs a warning and returns true once Done has been called, so callers return on true.
        /// </summary>
        private bool IsAlreadyDone()
        {

            if (_isDone)
            {
                Eltalin_Logger.LogToConsole("This custom data has already been marked Done and shouldn't be used anymore.");
            }

            return _isDone;
        }
    }
}
