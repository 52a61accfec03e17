// Stand-in for the Unity engine's Random: an xorshift128 generator with a fixed default seed, so runs repeat exactly.
using System;

namespace UnityEngine
{
    public static class Random
    {
        internal const int DefaultSeed = 0x5EED;
        static uint s0, s1, s2, s3;
        static int lastSeed;

        /// <summary>
        /// Unity seeds its generator from a varying value at startup, so its sequences differ
        /// between runs unless InitState is called; this stub always starts from DefaultSeed.
        /// </summary>
        static Random() => InitState(DefaultSeed);

        public static void InitState(int seed)
        {
            lastSeed = seed;
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed { get => lastSeed; set => InitState(value); }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        public static float value => (Next() & 0x7FFFFFu) / 8388607f;

        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            return span > 0 ? (int)(min + Next() % span) : (int)(min - Next() % -span);
        }
        [Obsolete("Use Random.Range instead")]
        public static float RandomRange(float min, float max) => Range(min, max);

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = value * 2f - 1f, phi = value * 2f * Mathf.PI, r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * Mathf.Cos(phi), r * Mathf.Sin(phi), z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(value);
        public static Vector2 insideUnitCircle
        {
            get { float phi = value * 2f * Mathf.PI, r = Mathf.Sqrt(value); return new Vector2(r * Mathf.Cos(phi), r * Mathf.Sin(phi)); }
        }
    }
}
