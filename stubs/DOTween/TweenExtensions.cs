// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: chained settings, sequence building and control calls.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (!t.started) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; } return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        /// <summary>
        /// The update type is ignored in this stub, unlike DOTween, which moves the tween into the
        /// chosen update loop (Normal, Late, Fixed or Manual).
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween => t;
        public static T SetAutoKill<T>(this T t) where T : Tween => t.SetAutoKill(true);
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { if (Usable(s, t)) s.AddItem(s.duration, t, null); return s; }
        public static Sequence Join(this Sequence s, Tween t) { if (Usable(s, t)) s.AddItem(s.lastInsertTime, t, null); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { if (Usable(s, t)) s.AddItem(atPosition, t, null); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { if (Usable(s, null)) s.AddItem(s.duration, null, callback); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { if (Usable(s, null)) s.AddItem(atPosition, null, callback); return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { if (Usable(s, null)) s.Prepend(interval); return s; }

        static bool Usable(Sequence s, Tween t) => s.active && !s.started && (t == null || (t.active && !t.isSequenced && t != s));
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.isSequenced) return;
            if (complete) t.Complete();
            t.DoKill();
        }

        public static void Complete(this Tween t)
        {
            if (t == null || !t.active || t.isSequenced || t.loops < 0) return;
            t.delayElapsed = t.delay;
            if (t.GotoPos(t.FullDuration, false)) t.onComplete?.Invoke();
            if (t.autoKill) t.DoKill();
        }

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || !t.active || t.isSequenced) return;
            t.delayElapsed = t.delay;
            t.playing = andPlay;
            if (t.GotoPos(to, false)) { t.onComplete?.Invoke(); if (t.autoKill) t.DoKill(); }
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.isSequenced) return;
            if (t.started) t.GotoPos(0f, false);
            t.completed = false;
            t.lastLoop = 0;
            t.delayElapsed = includeDelay ? 0f : t.delay;
            t.playing = true;
        }

        public static float Elapsed(this Tween t, bool includeLoops = true)
            => includeLoops || t.duration <= 0f ? t.elapsed : t.elapsed - t.lastLoop * t.duration;

        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.FullDuration : t.duration;
    }
}
