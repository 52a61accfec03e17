using System;
using UnityEngine;

namespace Utilities.CameraEffects
{
    /// <summary>
    /// A named curve over time in seconds. The name says which value the curve drives; the color is
    /// the one the curve is drawn with.
    /// </summary>
    [Serializable]
    public class AnimationCurveWrapper
    {
        public string Name;
        public Color Color;
        public AnimationCurve Curve = new AnimationCurve();

        public AnimationCurveWrapper(string name, Color color)
        {
            Name = name;
            Color = color;
        }

        /// <summary>
        /// Time of the last key, 0 for a curve without keys.
        /// </summary>
        public float Duration
        {
            get { return Curve.length > 0 ? Curve.keys[Curve.length - 1].time : 0f; }
        }

        public float Evaluate(float time)
        {
            return Curve.Evaluate(time);
        }
    }
}
