// Stand-in for the Unity engine's legacy Animation (+AnimationClip): its clip plays once for its length in game time.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // Settable in the stand-in so a test can give a clip a length (there is no curve data).
        public float length { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        AnimationClip m_Playing;
        float m_Time;

        public bool IsPlaying(string name) => m_Playing != null && m_Playing.name == name;

        // Playing the clip that is already playing carries on from where it is.
        public bool Play()
        {
            if (clip == null) return false;
            if (m_Playing != clip) { m_Playing = clip; m_Time = 0f; }
            return true;
        }

        void OnEnable() { if (playAutomatically) Play(); }

        void Advance(float dt)
        {
            if (m_Playing != null && (m_Time += dt) >= m_Playing.length) m_Playing = null;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.FrameUpdate += () =>
        {
            foreach (Animation a in FindObjectsOfType(typeof(Animation))) if (a.isActiveAndEnabled) a.Advance(Time.deltaTime);
        };
    }
}
