// Stand-in for DOTween's Tween, Tweener and Sequence: timed value changes with delay, ease, loops, callbacks and nesting.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;
        internal object target;
        internal float delay, duration, delayElapsed, elapsed;
        internal int loops = 1, lastLoop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate, autoKill = true, active = true, playing = true, started, completed, isSequenced;
        internal TweenCallback onStart, onComplete;

        internal float FullDuration => duration <= 0f ? 0f : loops < 0 ? float.PositiveInfinity : duration * loops;

        internal virtual void Startup() { }
        internal abstract void Render(float t, bool callbacks);

        /// <summary>
        /// timeScale is never applied to dt here, unlike DOTween, which scales each tween's update
        /// by its timeScale.
        /// </summary>
        internal void Advance(float dt)
        {
            if (!playing) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            GotoPos(elapsed + dt, true);
        }

        // Puts the tween at pos seconds after its delay; returns true when this call completed it.
        internal bool GotoPos(float pos, bool callbacks)
        {
            if (!started)
            {
                started = true;
                Startup();
                if (callbacks) onStart?.Invoke();
                if (!active) return false;
            }
            float full = FullDuration;
            pos = Math.Max(0f, Math.Min(pos, full));
            int loop = duration <= 0f ? 0 : pos >= full ? loops - 1 : (int)(pos / duration);
            float local = duration <= 0f ? 0f : pos - loop * duration;
            if (loopType == LoopType.Restart && loop > lastLoop) Render(duration, callbacks);
            lastLoop = loop;
            elapsed = pos;
            Render(loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - local : local, callbacks);
            bool done = pos >= full, justDone = done && !completed;
            completed = done;
            if (justDone && callbacks) onComplete?.Invoke();
            if (justDone && callbacks && autoKill && !isSequenced) DoKill();
            return justDone;
        }

        internal void DoKill()
        {
            active = false;
            if (this is Sequence s) foreach (var it in s.items) it.tween?.DoKill();
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            var t = new Tweener { target = target, duration = duration };
            t.startup = () => start = get();
            t.apply = f => set(lerp(start, endValue, f));
            DOTween.Add(t);
            return t;
        }

        internal override void Startup() => startup?.Invoke();

        internal override void Render(float t, bool callbacks)
        {
            if (target is UnityEngine.Object o && o == null) return;
            apply(duration <= 0f ? 1f : EaseManager.Evaluate(ease, Math.Min(1f, t / duration)));
        }
    }

    public sealed class Sequence : Tween
    {
        internal sealed class Item { public float start; public Tween tween; public TweenCallback callback; }
        internal readonly List<Item> items = new List<Item>();
        internal float lastInsertTime, lastPos = -1f;

        internal Sequence() { ease = Ease.Linear; }

        internal void AddItem(float at, Tween t, TweenCallback cb)
        {
            lastInsertTime = at;
            var it = new Item { start = at, tween = t, callback = cb };
            if (t != null)
            {
                DOTween.Remove(t);
                t.isSequenced = true;
                it.start += t.delay;
                t.delay = 0f;
                duration = Math.Max(duration, it.start + t.FullDuration);
            }
            else duration = Math.Max(duration, at);
            int i = items.Count;
            while (i > 0 && items[i - 1].start > it.start) i--;
            items.Insert(i, it);
        }

        internal void Prepend(float interval)
        {
            foreach (var it in items) it.start += interval;
            lastInsertTime += interval;
            duration += interval;
        }

        internal override void Render(float t, bool callbacks)
        {
            float prev = lastPos;
            lastPos = t;
            if (t >= prev)
            {
                foreach (var it in items.ToArray())
                {
                    if (!active) return;
                    if (it.callback != null) { if (callbacks && it.start > prev && it.start <= t) it.callback(); continue; }
                    var c = it.tween;
                    if (t >= it.start && !c.completed && !(c.target is UnityEngine.Object o && o == null)) c.GotoPos(t >= duration ? c.FullDuration : t - it.start, callbacks);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var c = items[i].tween;
                    if (c != null && c.started && items[i].start < prev) c.GotoPos(t - items[i].start, false);
                }
                if (t <= 0f) lastPos = -1f;
            }
        }
    }
}
