// Stand-in for the Unity engine's legacy Animation (+AnimationState, AnimationClip, AnimationEvent): clips play for their length in game time.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        List<AnimationEvent> m_Events = new List<AnimationEvent>();
        // Settable in the stand-in so a test can give a clip a length (there is no curve data).
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public AnimationEvent[] events { get => m_Events.ToArray(); set => m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class AnimationEvent
    {
        public string functionName, stringParameter;
        public float time, floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
    }

    public sealed class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public bool enabled;
        public float weight, time, speed = 1f;
        public int layer;
        public WrapMode wrapMode;
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true, animatePhysics;
        public WrapMode wrapMode;
        List<AnimationState> m_States = new List<AnimationState>();

        public AnimationState this[string name] => m_States.Find(s => s.name == name);
        public bool isPlaying => m_States.Exists(s => s.enabled);
        public bool IsPlaying(string name) => this[name]?.enabled == true;
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public int GetClipCount() => m_States.Count;

        public void AddClip(AnimationClip clip, string newName)
        {
            var s = this[newName];
            if (s == null) m_States.Add(s = new AnimationState { name = newName });
            s.clip = clip; s.wrapMode = clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode;
        }
        public void RemoveClip(string clipName) => m_States.RemoveAll(s => s.name == clipName);

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }
        public bool Play(string animation)
        {
            if (this[animation] == null && clip != null && clip.name == animation) AddClip(clip, animation);
            var state = this[animation];
            if (state == null) return false;
            foreach (var s in m_States) if (s != state) { s.enabled = false; s.time = 0f; }
            state.enabled = true; state.weight = 1f;
            return true;
        }
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void Stop() { foreach (var s in m_States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in m_States) s.time = 0f; }
        public void Sample() { }

        void OnEnable() { if (playAutomatically) Play(); }

        void Advance(float dt)
        {
            foreach (var s in m_States)
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                bool loops = s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong || s.wrapMode == WrapMode.ClampForever;
                if (!loops && (s.time >= s.length || s.time < 0f)) { s.enabled = false; s.time = 0f; }
            }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.FrameUpdate += () =>
        {
            foreach (Animation a in FindObjectsOfType(typeof(Animation))) if (a.isActiveAndEnabled) a.Advance(Time.deltaTime);
        };
    }
}
