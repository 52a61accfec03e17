// Stand-in for the Unity engine's AudioSource (+AudioRolloffMode, FFTWindow, AudioSettings): plays for its clip's length, nothing is heard.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public sealed class AudioSettings
    {
        public static double dspTime { get; internal set; }
        public static int outputSampleRate => 48000;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1f, pitch = 1f, spatialBlend, panStereo, spread, dopplerLevel = 1f, reverbZoneMix = 1f;
        public float minDistance = 1f, maxDistance = 500f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public int priority = 128;
        public bool loop, mute, spatialize, playOnAwake = true, bypassEffects, bypassListenerEffects, bypassReverbZones;
        public bool ignoreListenerPause, ignoreListenerVolume;

        bool m_Playing, m_Paused, m_DestroyWhenDone;
        float m_Time, m_Delay, m_OneShotLeft;

        public bool isPlaying => (m_Playing && !m_Paused) || m_OneShotLeft > 0f;
        public float time { get => m_Time; set => m_Time = Mathf.Max(0f, value); }
        public int timeSamples { get => clip == null ? 0 : (int)(m_Time * clip.frequency); set => m_Time = clip == null ? 0f : (float)value / clip.frequency; }

        public void Play()
        {
            if (clip == null) return;
            if (m_Playing && !m_Paused) m_Time = 0f;
            m_Playing = true; m_Paused = false; m_Delay = 0f;
        }
        public void PlayDelayed(float delay) { Play(); m_Delay = Mathf.Max(0f, delay); }
        public void PlayScheduled(double time) => PlayDelayed((float)(time - AudioSettings.dspTime));
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) m_OneShotLeft = Mathf.Max(m_OneShotLeft, clip.length);
        }
        public void Stop() { m_Playing = m_Paused = false; m_Time = m_Delay = m_OneShotLeft = 0f; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() => m_Paused = false;

        // The last samples played: the clip's own data (if set) up to the play position, times the volume.
        public void GetOutputData(float[] samples, int channel)
        {
            for (int i = 0; i < samples.Length; i++)
                samples[i] = m_Playing && !m_Paused && !mute && clip != null ? clip.Sample(timeSamples - samples.Length + i, channel) * volume : 0f;
        }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip; source.spatialBlend = 1f; source.volume = volume;
            source.m_DestroyWhenDone = true;
            source.Play();
            if (clip == null) Destroy(go);
        }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() => Stop();

        // Advances playback by the frame's unscaled time (the engine's audio does not follow Time.timeScale).
        void Advance(float dt)
        {
            if (!isActiveAndEnabled) return;
            if (AudioListener.pause && !ignoreListenerPause) return;
            float step = dt * Mathf.Abs(pitch);
            if (m_OneShotLeft > 0f) m_OneShotLeft = Mathf.Max(0f, m_OneShotLeft - step);
            if (m_Playing && !m_Paused)
            {
                if (m_Delay > 0f) m_Delay -= dt;
                else
                {
                    float length = clip == null ? 0f : clip.length;
                    m_Time += step;
                    if (clip != null && loop && length > 0f) m_Time %= length;
                    else if (clip == null || (!loop && m_Time >= length)) { m_Playing = false; m_Time = 0f; }
                }
            }
            if (m_DestroyWhenDone && !isPlaying) Destroy(gameObject);
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.FrameUpdate += () =>
        {
            float dt = Time.unscaledDeltaTime;
            AudioSettings.dspTime += dt;
            foreach (AudioSource source in FindObjectsOfType(typeof(AudioSource))) source.Advance(dt);
        };
    }
}
