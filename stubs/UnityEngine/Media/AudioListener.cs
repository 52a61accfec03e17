// Stand-in for the Unity engine's AudioListener: output is silence.
using System;

namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        public static void GetOutputData(float[] samples, int channel) => Array.Clear(samples, 0, samples.Length);
    }
}
