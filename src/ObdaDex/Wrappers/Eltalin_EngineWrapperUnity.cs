/*
 * Unity implementation of the engine wrapper: timing comes from unscaled time so it ignores time
 * scale, refresh rate from VRDevice, GPU time from OVRPlugin converted to milliseconds, and audio
 * levels from the audio listener's output.
 */
using UnityEngine;
using UnityEngine.VR;

namespace ObdaDex.Wrappers
{
    internal class Eltalin_EngineWrapperUnity : Eltalin_EngineWrapper
    {
        public Eltalin_EngineWrapperUnity()
        {

        }

        internal override float HeadsetRefreshRate()
        {
            return VRDevice.refreshRate;
        }

        internal override float GPUTimeLastFrame()
        {
            //Ask oculus GPU performance
            return OVRPlugin.GetAppCpuStartToGpuEndTime() * 1000.0f; //seconds to ms
        }

        internal override float TimeSinceStart()
        {
            return Time.unscaledTime;
        }

        internal override float Deltatime()
        {
            return Time.unscaledDeltaTime;
        }

        /// <summary>
        /// Asks Unity Engine what the current audio level is in the post process
        /// </summary>
        internal override void AudioLevels(ref float LeftChannel, ref float RightChannel)
        {
            // 32 samples per channel, a power of two as GetOutputData requires; summing absolute
            // values and normalizing by the sample count gives the mean absolute amplitude, e.g.
            // 32 samples of magnitude 0.5 sum to 16 and yield 0.5.
            int length = 32;
            float[] leftSamples = new float[length];
            AudioListener.GetOutputData(leftSamples, 0);
            float[] rightSamples = new float[length];
            AudioListener.GetOutputData(rightSamples, 1);
            
            float rightSum = 0;
            float leftSum = 0;
            // The loop bound uses leftSamples.Length; both arrays share the length 32.
            for (int i = 0; i < leftSamples.Length; i++)
            {
                rightSum += Mathf.Abs(rightSamples[i]);
                leftSum += Mathf.Abs(leftSamples[i]);
            }

            LeftChannel = NormalizeAudioLevel(leftSum, 0, leftSamples.Length);
            RightChannel = NormalizeAudioLevel(rightSum, 0, rightSamples.Length);
        }
    }
}
