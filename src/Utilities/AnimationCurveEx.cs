/*
 * Wraps an AnimationCurve as a playable animation that the owner advances by calling Update once
 * per frame. Play, PlayReversed, Pause and Stop set the direction sign and the state that Update
 * reads. Value samples the curve at the accumulated time multiplied by TimeScale, then scales the
 * result by ValueScale. When playback reaches either end, it wraps if Loop is set, and otherwise
 * stops and invokes OnAnimationStop.
 */
using System;
using UnityEngine;

namespace Utilities
{
    [Serializable]
    public class AnimationCurveEx
    {
        public delegate void OnAnimationStopDelegate();

        public AnimationCurve Curve = new AnimationCurve();
        public float TimeScale = 1f;
        public float ValueScale = 1f;
        public OnAnimationStopDelegate OnAnimationStop;
        public bool Realtime = false;
        public bool Loop = false;

        private float elapsedTime = 0f;
        private float deltaTimeSign = 1f;

        public AnimationCurveEx()
        {
            State = AnimationCurveExState.Stopped;
        }

        public AnimationCurveExState State
        {
            get;
            private set;
        }

        public float Value
        {
            get { return Curve.Evaluate(elapsedTime * TimeScale) * ValueScale; }
        }

        public float Duration
        {
            get
            {
                float duration = 0f;
                // A curve with fewer than two keys reports a Duration of zero, so forward playback
                // ends on its first Update.
                if (Curve.length > 1)
                {
                    duration = Curve.keys[Curve.length - 1].time;
                }
                return duration;
            }
        }

        public void Update()
        {
            if (State == AnimationCurveExState.Playing || State == AnimationCurveExState.PlayingReversed)
            {
                elapsedTime += deltaTimeSign * (Realtime ? Time.unscaledDeltaTime : Time.deltaTime);
                // The end test uses scaled time; with TimeScale 2 and a Duration of 1, forward
                // playback ends after about 0.5 seconds.
                if ((deltaTimeSign > 0f && elapsedTime * TimeScale >= Duration)
                    || (deltaTimeSign < 0f && elapsedTime * TimeScale <= 0f))
                {
                    if (Loop)
                    {
                        elapsedTime = deltaTimeSign > 0f ? 0f : Duration;
                    }
                    else
                    {
                        Stop();
                    }
                }
            }
        }

        public void Play()
        {
            deltaTimeSign = 1f;
            // Resuming from Paused keeps elapsedTime, so only a stopped curve restarts from the
            // beginning.
            if (State == AnimationCurveExState.Stopped)
            {
                elapsedTime = 0f;
            }
            State = AnimationCurveExState.Playing;
        }

        public void PlayReversed()
        {
            deltaTimeSign = -1f;
            if (State == AnimationCurveExState.Stopped)
            {
                elapsedTime = Duration;
            }
            State = AnimationCurveExState.PlayingReversed;
        }

        public void Pause()
        {
            State = AnimationCurveExState.Paused;
        }

        public void Stop()
        {
            // Stop leaves elapsedTime at the end that was being played toward: Duration going
            // forward, 0 in reverse.
            elapsedTime = deltaTimeSign > 0f ? Duration : 0f;
            State = AnimationCurveExState.Stopped;

            if (OnAnimationStop != null)
            {
                OnAnimationStop();
            }
        }

        public float Evaluate(float normalizedTime)
        {
            // Maps a 0 to 1 input onto the key range, ignoring TimeScale, ValueScale and the
            // playback state.
            return Curve.Evaluate(normalizedTime * Duration);
        }
    }
}
