// Stand-in for the Unity engine's AudioClip: a length in samples at a frequency; sound data only as set by SetData.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int m_Samples, m_Channels = 1, m_Frequency = 44100;

        public float length => (float)m_Samples / m_Frequency;
        public int frequency => m_Frequency;
        public bool LoadAudioData() => true;

        // Sample data, interleaved by channel, as set by SetData (silence until then).
        float[] m_Data;
        public bool SetData(float[] data, int offsetSamples)
        {
            m_Data ??= new float[m_Samples * m_Channels];
            int start = offsetSamples * m_Channels;
            System.Array.Copy(data, 0, m_Data, start, System.Math.Min(data.Length, m_Data.Length - start));
            return true;
        }
        internal float Sample(int sample, int channel) => m_Data == null || sample < 0 || sample >= m_Samples ? 0f : m_Data[sample * m_Channels + channel];

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency > 0 ? frequency : 44100 };
    }
}
