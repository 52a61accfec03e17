// Stand-in for the Unity engine's AudioSource (+AudioRolloffMode): plays for its clip's length, nothing is heard.
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1f, pitch = 1f, spatialBlend;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public int priority = 128;
        public bool loop, mute, spatialize, playOnAwake = true, bypassEffects, bypassListenerEffects, bypassReverbZones;

        bool m_Playing;
        float m_Time;

        public bool isPlaying => m_Playing;
        public float time { get => m_Time; set => m_Time = Mathf.Max(0f, value); }

        public void Play()
        {
            if (clip == null) return;
            if (m_Playing) m_Time = 0f;
            m_Playing = true;
        }
        public void Stop() { m_Playing = false; m_Time = 0f; }

        // The last samples played: the clip's own data (if set) up to the play position, times the volume.
        public void GetOutputData(float[] samples, int channel)
        {
            int end = clip == null ? 0 : (int)(m_Time * clip.frequency);
            for (int i = 0; i < samples.Length; i++)
                samples[i] = m_Playing && !mute && clip != null ? clip.Sample(end - samples.Length + i, channel) * volume : 0f;
        }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() => Stop();

        // Advances playback by the frame's unscaled time (the engine's audio does not follow Time.timeScale).
        void Advance(float dt)
        {
            if (!isActiveAndEnabled || !m_Playing) return;
            float length = clip == null ? 0f : clip.length;
            m_Time += dt * Mathf.Abs(pitch);
            if (clip != null && loop && length > 0f) m_Time %= length;
            else if (clip == null || (!loop && m_Time >= length)) { m_Playing = false; m_Time = 0f; }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.FrameUpdate += () =>
        {
            foreach (AudioSource source in FindObjectsOfType(typeof(AudioSource))) source.Advance(Time.unscaledDeltaTime);
        };
    }
}
