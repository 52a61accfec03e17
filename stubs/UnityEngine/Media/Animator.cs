// Stand-in for the Unity engine's Animator (+AnimatorStateInfo, AnimatorCullingMode, AvatarIKGoal, HumanBodyBones):
// keeps parameters and the state last played, and calls that state's StateMachineBehaviours.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms }
    public enum AvatarIKGoal { RightHand = 3 }
    public enum HumanBodyBones { RightHand = 18 }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_ShortName;
        internal float m_NormalizedTime;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_ShortName; }
        public float normalizedTime => m_NormalizedTime;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public AnimatorCullingMode cullingMode;

        Dictionary<int, float> m_Params = new Dictionary<int, float>();
        List<string> m_Layers = new List<string> { "Base Layer" };
        AnimatorStateInfo m_State;
        string m_StateName;
        List<(string state, StateMachineBehaviour behaviour)> m_Behaviours = new List<(string, StateMachineBehaviour)>();

        /// <summary>
        /// Fixed at true here; Unity reports false until the animator is initialized.
        /// </summary>
        public bool isInitialized => true;

        // The engine's hash of names (CRC-32), so hashes are stable between runs.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public float GetFloat(string name) => GetFloat(StringToHash(name));
        /// <summary>
        /// All parameter kinds share this float table, and an unknown id reads as 0 without the
        /// warning Unity logs.
        /// </summary>
        public float GetFloat(int id) => m_Params.TryGetValue(id, out var v) ? v : 0f;
        public void SetFloat(string name, float value) => m_Params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Params[id] = value;
        public bool GetBool(int id) => GetFloat(id) != 0f;
        public void SetBool(string name, bool value) => SetFloat(name, value ? 1f : 0f);
        public void SetBool(int id, bool value) => SetFloat(id, value ? 1f : 0f);
        public void SetInteger(string name, int value) => SetFloat(name, value);
        public void SetInteger(int id, int value) => SetFloat(id, value);
        /// <summary>
        /// Stays 1 until ResetTrigger, since nothing consumes it; Unity clears a trigger when a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) => SetFloat(name, 1f);
        public void SetTrigger(int id) => SetFloat(id, 1f);
        public void ResetTrigger(int id) => SetFloat(id, 0f);

        // Layers the code asks for by name are made on first request, as if the controller had them.
        public int GetLayerIndex(string layerName)
        {
            // Unity returns -1 for a name the controller lacks.
            int i = m_Layers.IndexOf(layerName);
            if (i < 0) { m_Layers.Add(layerName); i = m_Layers.Count - 1; }
            return i;
        }
        /// <summary>
        /// Empty: Unity stores the weight and blends the layer by it.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight) { }

        // Stand-in extra: attaches a StateMachineBehaviour to a state (by name, or every state when null), as the controller asset would.
        public T AddBehaviour<T>(string stateName) where T : StateMachineBehaviour
        {
            var b = ScriptableObject.CreateInstance<T>();
            m_Behaviours.Add((stateName, b));
            return b;
        }
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (var (_, b) in m_Behaviours) if (b is T t) return t;
            return null;
        }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var list = new List<T>();
            foreach (var (_, b) in m_Behaviours) if (b is T t) list.Add(t);
            return list.ToArray();
        }
        List<StateMachineBehaviour> StateBehaviours()
        {
            var list = new List<StateMachineBehaviour>();
            foreach (var (state, b) in m_Behaviours)
                if (state == null || state == m_StateName) list.Add(b);
            return list;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            // The layer is ignored and any name is accepted, where Unity plays on that layer and
            // warns about an unknown state.
            float start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            string shortName = stateName.Substring(stateName.LastIndexOf('.') + 1);
            if (shortName == m_StateName)
            {
                if (!float.IsNegativeInfinity(normalizedTime)) m_State.m_NormalizedTime = start;
                return;
            }
            // Exit and enter callbacks run inside Play; Unity applies the switch at the animator's
            // next update.
            if (m_StateName != null) foreach (var b in StateBehaviours()) b.OnStateExit(this, m_State, 0);
            m_StateName = shortName;
            m_State = new AnimatorStateInfo
            {
                m_ShortName = StringToHash(shortName),
                m_FullPath = StringToHash(stateName.Contains('.') ? stateName : m_Layers[0] + "." + stateName),
                m_NormalizedTime = start,
            };
            foreach (var b in StateBehaviours()) b.OnStateEnter(this, m_State, 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => layerIndex == 0 ? m_State : default;
        public void StopPlayback() { }

        // Advances the current state's time (every state is 1 s long: there are no clips) and calls its behaviours' OnStateUpdate.
        public void Update(float deltaTime)
        {
            if (m_StateName == null) return;
            m_State.m_NormalizedTime += deltaTime * speed;
            foreach (var b in StateBehaviours()) b.OnStateUpdate(this, m_State, 0);
        }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => FindChild(transform, humanBoneId.ToString());
        static Transform FindChild(Transform t, string name)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i);
                if (c.name == name) return c;
                var r = FindChild(c, name);
                if (r != null) return r;
            }
            return null;
        }

        // IK and look-at goals are accepted and not applied (there is no skeleton to move).
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) { }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.FrameUpdate += () =>
        {
            foreach (Animator a in FindObjectsOfType(typeof(Animator))) if (a.isActiveAndEnabled) a.Update(Time.deltaTime);
        };
    }
}
