// Stand-in for the Unity engine's Time: advanced only by Engine.RunFrame's step, never by the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_FixedTime, s_Unscaled, s_Realtime, s_LevelLoad;
        internal static float s_Delta, s_UnscaledDelta, s_Smooth;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f;

        public static float time => (float)(s_InFixed ? s_FixedTime : s_Time);
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0 ? 0 : value; }
        public static float realtimeSinceStartup => (float)s_Realtime;
        public static float timeSinceLevelLoad => (float)((s_InFixed ? s_FixedTime : s_Time) - s_LevelLoad);
        public static float smoothDeltaTime => s_Smooth;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            s_UnscaledDelta = dt;
            s_Unscaled += dt;
            s_Realtime += dt;
            // Nothing caps dt here, so one long step can give any deltaTime, unlike Unity, which
            // limits Time.deltaTime to Time.maximumDeltaTime (a third of a second by default).
            s_Delta = dt * s_TimeScale;
            s_Time += s_Delta;
            s_Smooth = frameCount == 1 ? s_Delta : s_Smooth + (s_Delta - s_Smooth) * 0.2f;
        }

        internal static void Reset()
        {
            s_Time = s_FixedTime = s_Unscaled = s_Realtime = s_LevelLoad = 0;
            s_Delta = s_UnscaledDelta = s_Smooth = 0;
            s_InFixed = false;
            s_TimeScale = 1f; fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
