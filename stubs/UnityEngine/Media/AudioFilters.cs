// Stand-in for the Unity engine's audio filter components: their settings are kept, nothing is filtered.
namespace UnityEngine
{
    public sealed class AudioLowPassFilter : Behaviour { public float cutoffFrequency = 5000f; }
    public sealed class AudioReverbFilter : Behaviour { }
}
