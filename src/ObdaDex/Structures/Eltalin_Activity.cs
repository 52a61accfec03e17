/*
 * Measures movement rates for the headset and both controllers. Callers add the distance moved,
 * and the headset's rotation, as it happens. SampleActivityLevel then turns the accumulated totals
 * into per-second rates over the time since the previous sample, stores those rates and resets the
 * totals. CalculateAverages finally reduces each stored list to one average rounded to three
 * decimals. The time given to the constructor is the baseline for the first interval, so all times
 * must come from the same clock.
 */
namespace ObdaDex.Structures
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [Serializable]
    internal class Eltalin_Activity
    {

        [SerializeField]
        internal ActivityLevelPositionalAndAngular Headset;

        [SerializeField]
        internal ActivityLevelPositional Controller_L;

        [SerializeField]
        internal ActivityLevelPositional Controller_R;

        /// <summary>
        /// Passes aTime to each part as the start of its first interval.
        /// </summary>
        internal Eltalin_Activity(float aTime)
        {
            this.Headset = new ActivityLevelPositionalAndAngular(aTime);
            this.Controller_L = new ActivityLevelPositional(aTime);
            this.Controller_R = new ActivityLevelPositional(aTime);
        }

        internal void SampleActivityLevel(float aTime)
        {
            this.Headset.SaveSample(aTime);
            this.Controller_L.SaveSample(aTime);
            this.Controller_R.SaveSample(aTime);
        }

        internal void CalculateAverages()
        {
            this.Headset.CalculateAverage();
            this.Controller_L.CalculateAverage();
            this.Controller_R.CalculateAverage();
        }

        [Serializable]
        internal class ActivityLevelPositional
        {
            [SerializeField]
            internal List<double> Positional;
            [SerializeField]
            internal double PositionalPerS;

            protected internal float _distanceSinceLastInterval;
            protected internal float _timeOfLastInterval;

            internal ActivityLevelPositional(float aTime)
            {
                this.Positional = new List<double>();
                this._timeOfLastInterval = aTime;
            }

            /// <summary>
            /// Movement is added as passed, without taking an absolute value.
            /// </summary>
            internal void UpdatePositionDistance(float aMovement)
            {
                _distanceSinceLastInterval += aMovement;
            }

            /// <summary>
            /// Divides the accumulated distance by the elapsed time, so 1.5 over 0.5 stores 3.0. If
            /// aTime equals the last sample time, the float division gives Infinity, or NaN when no
            /// distance was added. Resetting the distance and moving the interval start make the
            /// next sample cover only the following interval.
            /// </summary>
            internal virtual void SaveSample(float aTime)
            {
                var timeFromLastTick = aTime - _timeOfLastInterval;
                var posPerSecond = (double)(_distanceSinceLastInterval / timeFromLastTick);
                this.Positional.Add(Math.Round(posPerSecond, 3));
                this._distanceSinceLastInterval = 0;
                this._timeOfLastInterval = aTime;
            }

            /// <summary>
            /// Average throws InvalidOperationException on an empty list, so at least one
            /// SaveSample must come before this call.
            /// </summary>
            internal virtual void CalculateAverage()
            {
                PositionalPerS = Math.Round(Positional.Average(), 3);
            }
        }

        [Serializable]
        internal class ActivityLevelPositionalAndAngular : ActivityLevelPositional
        {
            [SerializeField]
            internal List<double> Angular;
            [SerializeField]
            internal double AngularPerS;

            internal float _degreesSinceLastInterval;

            internal ActivityLevelPositionalAndAngular(float aTime) : base(aTime)
            {
                this.Angular = new List<double>();
            }

            /// <summary>
            /// The absolute value means rotation in either direction adds to the total.
            /// </summary>
            internal void UpdateAngularDegrees(float aDegree)
            {
                _degreesSinceLastInterval += Mathf.Abs(aDegree);
            }

            /// <summary>
            /// The angular rate is computed before the base call because the base overwrites
            /// _timeOfLastInterval. In the reverse order, the angular interval would always be
            /// zero.
            /// </summary>
            internal override void SaveSample(float aTime)
            {
                var timeFromLastTick = aTime - _timeOfLastInterval;
                var degreesPerSecond = (double)(_degreesSinceLastInterval / timeFromLastTick);
                this.Angular.Add(Math.Round(degreesPerSecond, 3));
                this._degreesSinceLastInterval = 0;

                base.SaveSample(aTime);
            }

            /// <summary>
            /// After each SaveSample both lists have the same length, so an empty Angular list only
            /// occurs when Positional is also empty. In that case the base call has already thrown.
            /// </summary>
            internal override void CalculateAverage()
            {
                base.CalculateAverage();
                AngularPerS = Math.Round(Angular.Average(), 3);
            }
        }
    }
}
