using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Utilities.CameraEffects
{
    /// <summary>
    /// A named screen effect: its curves play together and each one writes its value, every frame
    /// while playing, to the field or property of Target named like the curve, or to the global
    /// shader float of that name when there is no Target.
    /// </summary>
    [Serializable]
    public class CameraEffect
    {
        private const BindingFlags MemberFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public string Name;
        public Component Target;
        public List<AnimationCurveWrapper> Curves = new List<AnimationCurveWrapper>();
        /// <summary>
        /// Playback speed; 2 plays the curves in half their length.
        /// </summary>
        public float TimeScale = 1f;
        /// <summary>
        /// Unscaled time by default, so the effect plays at its own speed however slow the game runs.
        /// </summary>
        public bool Realtime = true;

        private float time;
        private float direction = 1f;
        private bool playing;

        /// <summary>
        /// Length of the longest curve.
        /// </summary>
        public float Duration
        {
            get
            {
                float duration = 0f;
                for (int i = 0; i < Curves.Count; i++)
                {
                    duration = Mathf.Max(duration, Curves[i].Duration);
                }
                return duration;
            }
        }

        /// <summary>
        /// A stopped effect starts from its beginning, or from its end when reversed; a playing one
        /// turns round where it is, so a fade played back before it ends returns from its current
        /// value.
        /// </summary>
        public void Play(PlayMode mode = PlayMode.Normal)
        {
            direction = mode == PlayMode.Reversed ? -1f : 1f;
            if (!playing)
            {
                time = mode == PlayMode.Reversed ? Duration : 0f;
            }
            playing = true;
            Apply();
        }

        public void Play(PlayMode mode, float timeScale)
        {
            TimeScale = timeScale;
            Play(mode);
        }

        /// <summary>
        /// Stops where it is; the values keep what was last written.
        /// </summary>
        public void Stop()
        {
            playing = false;
        }

        /// <summary>
        /// Stops and goes back to the beginning, writing the values the curves start with.
        /// </summary>
        public void Reset()
        {
            playing = false;
            time = 0f;
            Apply();
        }

        /// <summary>
        /// Called every frame by the manager; the effect stops once it reaches either end.
        /// </summary>
        public void Update()
        {
            if (!playing)
            {
                return;
            }
            float duration = Duration;
            time += direction * TimeScale * (Realtime ? Time.unscaledDeltaTime : Time.deltaTime);
            if ((direction > 0f && time >= duration) || (direction < 0f && time <= 0f))
            {
                time = Mathf.Clamp(time, 0f, duration);
                playing = false;
            }
            Apply();
        }

        private void Apply()
        {
            for (int i = 0; i < Curves.Count; i++)
            {
                float value = Curves[i].Evaluate(time);
                if (Target == null)
                {
                    Shader.SetGlobalFloat(Curves[i].Name, value);
                    continue;
                }
                Type type = Target.GetType();
                FieldInfo field = type.GetField(Curves[i].Name, MemberFlags);
                if (field != null)
                {
                    field.SetValue(Target, value);
                }
                else
                {
                    type.GetProperty(Curves[i].Name, MemberFlags).SetValue(Target, value, null);
                }
            }
        }
    }
}
