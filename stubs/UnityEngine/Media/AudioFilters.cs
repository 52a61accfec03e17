// Stand-in for the Unity engine's audio filter components: their settings are kept, nothing is filtered.
namespace UnityEngine
{
    public sealed class AudioLowPassFilter : Behaviour { public float cutoffFrequency = 5000f, lowpassResonanceQ = 1f; }
    public sealed class AudioHighPassFilter : Behaviour { public float cutoffFrequency = 5000f, highpassResonanceQ = 1f; }
    public sealed class AudioDistortionFilter : Behaviour { public float distortionLevel = 0.5f; }
    public sealed class AudioEchoFilter : Behaviour { public float delay = 500f, decayRatio = 0.5f, dryMix = 1f, wetMix = 1f; }
    public sealed class AudioChorusFilter : Behaviour
    {
        public float dryMix = 0.5f, wetMix1 = 0.5f, wetMix2 = 0.5f, wetMix3 = 0.5f, delay = 40f, rate = 0.8f, depth = 0.03f;
    }
    public sealed class AudioReverbFilter : Behaviour
    {
        public float dryLevel, room, roomHF, roomLF, decayTime = 1f, decayHFRatio = 0.5f, reflectionsLevel = -10000f,
            reflectionsDelay, reverbLevel, reverbDelay = 0.04f, diffusion = 100f, density = 100f;
    }
}
