// Stand-in for DOTween's shortcut extension methods (ShortcutExtensions, ShortcutExtensions46): tweens of transforms, materials, lights, audio and UI colours.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// The fixed seed makes every run shake with the same offsets, unlike DOTween, whose shakes
        /// draw on UnityEngine.Random.
        /// </summary>
        static readonly System.Random s_Random = new System.Random(12345);

        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Make(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Make(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => Tweener.Make(target, () => target.localPosition.z, z => { var p = target.localPosition; p.z = snapping ? Mathf.Round(z) : z; target.localPosition = p; },
                endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Tweener.Make(target, () => target.rotation, q => target.rotation = q, Quaternion.Euler(endValue), duration, Quaternion.SlerpUnclamped);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => target.DOLocalRotateQuaternion(Quaternion.Euler(endValue), duration);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => Tweener.Make(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, Quaternion.SlerpUnclamped);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>
        /// randomness is ignored in this stub, unlike DOTween, where it sets how far each shake's
        /// direction may turn from the last; here each offset is random per axis within strength.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default;
            return Shake(target, duration, strength, vibrato, fadeOut, () => start = target.localPosition, off => target.localPosition = Snap(start + off, snapping));
        }

        /// <summary>
        /// randomness is ignored here too, unlike DOTween.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = default;
            return Shake(target, duration, strength, vibrato, fadeOut, () => start = target.localRotation, off => target.localRotation = start * Quaternion.Euler(off));
        }

        // Random offsets at vibrato points a second (fading out if asked), joined by straight lines, back to zero at the end.
        static Tweener Shake(Transform target, float duration, float strength, int vibrato, bool fadeOut, Action capture, Action<Vector3> set)
        {
            Vector3[] pts = null;
            var t = new Tweener { target = target, duration = duration };
            t.startup = () =>
            {
                capture();
                int n = Math.Max(2, (int)(vibrato * duration));
                pts = new Vector3[n + 1];
                for (int k = 1; k < n; k++)
                {
                    float s = strength * (fadeOut ? 1f - (float)k / n : 1f);
                    pts[k] = new Vector3(R() * s, R() * s, R() * s);
                }
            };
            t.apply = f =>
            {
                float x = Mathf.Clamp01(f) * (pts.Length - 1);
                int k = Math.Min((int)x, pts.Length - 2);
                set(Vector3.LerpUnclamped(pts[k], pts[k + 1], x - k));
            };
            DOTween.Add(t);
            return t;
        }

        static float R() => (float)(s_Random.NextDouble() * 2.0 - 1.0);

        public static Tweener DOColor(this Material target, Color endValue, float duration)
            => Tweener.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
            => Tweener.Make(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration, Color.LerpUnclamped);

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
            => Tweener.Make(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
            => Tweener.Make(target, () => target.intensity, v => target.intensity = v, endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => Tweener.Make(target, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration, Mathf.LerpUnclamped);
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => Tweener.Make(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);
    }
}
