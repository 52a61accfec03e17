/*
 * Abstract source of engine timing, headset refresh rate, GPU frame time and stereo audio levels,
 * with a shared helper that clamps a value and rescales it to 0–1.
 */
using UnityEngine;
using UnityEngine.VR;

namespace ObdaDex.Wrappers
{
    internal abstract class Eltalin_EngineWrapper
    {
        protected Eltalin_EngineWrapper()
        {
        }
        internal abstract float HeadsetRefreshRate();
        internal abstract float GPUTimeLastFrame();
        internal abstract float TimeSinceStart();
        internal abstract float Deltatime();
        internal abstract void AudioLevels(ref float LeftChannel, ref float RightChannel);

        /// <summary>
        /// Clamps value to [min, max], then maps it linearly; e.g. value 8 with min 0 and max 32
        /// gives 0.25, and 40 clamps to 32, giving 1.
        /// </summary>
        protected float NormalizeAudioLevel(float value, float min, float max)
        {
            if (value > max)
            {
                value = max;
            }
            else if (value < min)
            {
                value = min;
            }

            return ((value - min) / (max - min));
        }
    }
}
