// Stand-in for DOTween's DOTween class, enums and delegates: creates tweens and runs them each frame from a hidden "[DOTween]" GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    /// <summary>
    /// Incremental is absent here; DOTween also has LoopType.Incremental.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// Only Normal exists here; DOTween also offers Late, Fixed and Manual update types.
    /// </summary>
    public enum UpdateType { Normal }
    /// <summary>
    /// Only Fast exists here; DOTween also has FastBeyond360, WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    /// <summary>
    /// DOTween's Flash, InFlash, OutFlash and InOutFlash eases are absent here.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Component;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Tweener.Make(null, () => getter(), x => setter(x), endValue, duration, Mathf.LerpUnclamped);

        public static Sequence Sequence() { var s = new Sequence(); Add(s); return s; }

        internal static void Add(Tween t)
        {
            if (s_Component == null)
            {
                s_Tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Component = go.AddComponent<DOTweenComponent>();
            }
            s_Tweens.Add(t);
        }

        internal static void Remove(Tween t) => s_Tweens.Remove(t);

        internal static void Step(float deltaTime, float unscaledDeltaTime)
        {
            int n = s_Tweens.Count;
            for (int i = 0; i < n; i++)
            {
                var t = s_Tweens[i];
                if (!t.active) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.DoKill(); continue; }
                try { t.Advance((t.isIndependentUpdate ? unscaledDeltaTime : deltaTime) * t.timeScale); }
                catch (Exception e) { Debug.LogWarning("DOTween: a tween was killed after an error in its target or callback: " + e); t.DoKill(); }
            }
            s_Tweens.RemoveAll(t => !t.active);
        }

        internal static void Clear() => s_Tweens.Clear();
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
        void OnDestroy() => DOTween.Clear();
    }

    internal static class EaseManager
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            if (ease == Ease.Linear) return t;
            int g = ((int)ease - 2) / 3, kind = ((int)ease - 2) % 3;
            if (kind == 0) return In(g, t);
            if (kind == 1) return 1f - In(g, 1f - t);
            return t < 0.5f ? In(g, 2f * t) / 2f : 1f - In(g, 2f - 2f * t) / 2f;
        }

        static float In(int g, float t)
        {
            switch (g)
            {
                case 0: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case 1: case 2: case 3: case 4: return Mathf.Pow(t, g + 1);
                case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case 6: return 1f - Mathf.Sqrt(Math.Max(0f, 1f - t * t));
                case 7: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
                case 8: return t * t * (2.70158f * t - 1.70158f);
                default: return 1f - OutBounce(1f - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }
}
