// Stand-in for the Unity engine's ParticleSystem: a playing system emits at its rate (10 a second by default) and each
// particle lives its start lifetime, counted in game time each frame; Stop ends emission, Clear removes the particles.
using System.Collections.Generic;

namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> running = new List<ParticleSystem>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() { Engine.FrameUpdate += Tick; }

        static void Tick()
        {
            for (int i = running.Count - 1; i >= 0; i--)
                if (running[i] == null || !running[i].Advance(Time.deltaTime)) running.RemoveAt(i);
        }

        // The engine's defaults for a new system: 5 s looping duration, 5 s lifetime, 10 particles a second, at most 1000.
        const float duration = 5f, startLifetime = 5f, rate = 10f;
        float carry;
        bool playing, emitting;
        List<float> lives = new List<float>();

        public float time { get; set; }
        public bool isPlaying { get { return playing; } }

        bool Advance(float dt)
        {
            if (emitting)
            {
                time = (time + dt) % duration;
                carry += rate * dt;
                for (; carry >= 1f; carry -= 1f) if (lives.Count < 1000) lives.Add(startLifetime);
            }
            for (int i = lives.Count - 1; i >= 0; i--)
                if ((lives[i] -= dt) <= 0f) lives.RemoveAt(i);
            if (!emitting && lives.Count == 0) playing = false;
            return playing || lives.Count > 0;
        }

        void Run() { if (!running.Contains(this)) running.Add(this); }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        public void Play()
        {
            foreach (ParticleSystem p in Family(true))
            {
                if (!p.playing) { p.time = 0f; p.carry = 0f; }
                p.playing = p.emitting = true;
                p.Run();
            }
        }
        public void Stop()
        {
            foreach (ParticleSystem p in Family(true))
            {
                p.emitting = false;
                p.playing = p.lives.Count > 0;
            }
        }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
            {
                p.lives = new List<float>();
                if (!p.emitting) p.playing = false;
            }
        }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
                if (p.emitting || p.lives.Count > 0) return true;
            return false;
        }
    }
}
