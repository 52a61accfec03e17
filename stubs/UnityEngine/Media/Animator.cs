// Stand-in for the Unity engine's Animator (+AnimatorStateInfo, AnimatorClipInfo, its enums, AvatarIKGoal, HumanBodyBones, Avatar):
// keeps parameters and the state last played, and calls that state's StateMachineBehaviours.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum HumanBodyBones
    {
        Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw,
        LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
        LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
        LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
        RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
        RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
        RightLittleProximal, RightLittleIntermediate, RightLittleDistal, UpperChest, LastBone
    }

    public class Avatar : Object
    {
        public bool isValid => true;
        public bool isHuman => true;
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_ShortName, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed;
        internal bool m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_ShortName; }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
        public int fullPathHash => m_FullPath;
        public int nameHash => m_FullPath;
        public int shortNameHash => m_ShortName;
        public int tagHash => m_Tag;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public bool loop => m_Loop;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        public float speed = 1f;
        public bool applyRootMotion, fireEvents = true, logWarnings = true, stabilizeFeet;
        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;

        Dictionary<int, float> m_Params = new Dictionary<int, float>();
        List<string> m_Layers = new List<string> { "Base Layer" };
        List<float> m_LayerWeights = new List<float> { 1f };
        List<string> m_BehaviourStates = new List<string>();
        List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        AnimatorStateInfo m_State;
        string m_StateName;
        Vector3[] m_IKPosition = new Vector3[4];
        Quaternion[] m_IKRotation = new Quaternion[4];
        float[] m_IKPositionWeight = new float[4], m_IKRotationWeight = new float[4];
        Vector3 m_LookAtPosition;
        float m_LookAtWeight;

        public bool isInitialized => true;
        public bool isHuman => avatar != null && avatar.isHuman;
        public int layerCount => m_Layers.Count;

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
        public float GetFloat(int id) => m_Params.TryGetValue(id, out var v) ? v : 0f;
        public void SetFloat(string name, float value) => m_Params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Params[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public bool GetBool(string name) => GetFloat(name) != 0f;
        public bool GetBool(int id) => GetFloat(id) != 0f;
        public void SetBool(string name, bool value) => SetFloat(name, value ? 1f : 0f);
        public void SetBool(int id, bool value) => SetFloat(id, value ? 1f : 0f);
        public int GetInteger(string name) => (int)GetFloat(name);
        public int GetInteger(int id) => (int)GetFloat(id);
        public void SetInteger(string name, int value) => SetFloat(name, value);
        public void SetInteger(int id, int value) => SetFloat(id, value);
        public void SetTrigger(string name) => SetFloat(name, 1f);
        public void SetTrigger(int id) => SetFloat(id, 1f);
        public void ResetTrigger(string name) => SetFloat(name, 0f);
        public void ResetTrigger(int id) => SetFloat(id, 0f);

        // Layers the code asks for by name are made on first request, as if the controller had them.
        public int GetLayerIndex(string layerName)
        {
            int i = m_Layers.IndexOf(layerName);
            if (i < 0) { m_Layers.Add(layerName); m_LayerWeights.Add(0f); i = m_Layers.Count - 1; }
            return i;
        }
        public string GetLayerName(int layerIndex) => layerIndex >= 0 && layerIndex < m_Layers.Count ? m_Layers[layerIndex] : null;
        public float GetLayerWeight(int layerIndex) => layerIndex >= 0 && layerIndex < m_LayerWeights.Count ? m_LayerWeights[layerIndex] : 0f;
        public void SetLayerWeight(int layerIndex, float weight) { if (layerIndex >= 0 && layerIndex < m_LayerWeights.Count) m_LayerWeights[layerIndex] = weight; }

        // Stand-in extra: attaches a StateMachineBehaviour to a state (by name, or every state when null), as the controller asset would.
        public T AddBehaviour<T>(string stateName) where T : StateMachineBehaviour
        {
            var b = ScriptableObject.CreateInstance<T>();
            m_BehaviourStates.Add(stateName); m_Behaviours.Add(b);
            return b;
        }
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (var b in m_Behaviours) if (b is T t) return t;
            return null;
        }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var list = new List<T>();
            foreach (var b in m_Behaviours) if (b is T t) list.Add(t);
            return list.ToArray();
        }

        IEnumerable<StateMachineBehaviour> StateBehaviours()
        {
            if (m_StateName == null) yield break;
            for (int i = 0; i < m_Behaviours.Count; i++)
            {
                var s = m_BehaviourStates[i];
                if (s == null || s == m_StateName || StringToHash(s) == m_State.m_ShortName || StringToHash(s) == m_State.m_FullPath) yield return m_Behaviours[i];
            }
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Enter(stateName, 0, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Enter(null, stateNameHash, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => Enter(stateName, 0, float.NegativeInfinity);
        public void CrossFade(string stateName, float transitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float transitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) => Play(stateName, layer, normalizedTime);
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateNameHash, layer, normalizedTime);
        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1, float fixedTime = 0f) => Play(stateName, layer);
        public void CrossFadeInFixedTime(int stateNameHash, float transitionDuration, int layer = -1, float fixedTime = 0f) => Play(stateNameHash, layer);

        void Enter(string name, int hash, float normalizedTime)
        {
            float start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            string shortName = name == null ? null : name.Substring(name.LastIndexOf('.') + 1);
            if (shortName != null && shortName == m_StateName || name == null && hash != 0 && (hash == m_State.m_ShortName || hash == m_State.m_FullPath))
            {
                if (!float.IsNegativeInfinity(normalizedTime)) m_State.m_NormalizedTime = start;
                return;
            }
            if (m_StateName != null) foreach (var b in StateBehaviours()) b.OnStateExit(this, m_State, 0);
            float length = 1f;
            if (shortName != null && runtimeAnimatorController != null)
                foreach (var clip in runtimeAnimatorController.animationClips)
                    if (clip != null && clip.name == shortName) { length = clip.length; break; }
            m_StateName = shortName ?? "#" + hash;
            m_State = new AnimatorStateInfo
            {
                m_ShortName = shortName != null ? StringToHash(shortName) : hash,
                m_FullPath = shortName != null ? StringToHash(name.Contains('.') ? name : m_Layers[0] + "." + name) : hash,
                m_NormalizedTime = start, m_Length = length, m_Speed = 1f, m_Loop = true,
            };
            foreach (var b in StateBehaviours()) b.OnStateEnter(this, m_State, 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => layerIndex == 0 ? m_State : default;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public bool IsInTransition(int layerIndex) => false;

        public void Rebind() { m_Params.Clear(); m_StateName = null; m_State = default; }
        public void StopPlayback() { }

        // Advances the current state's time and calls its behaviours' OnStateUpdate.
        public void Update(float deltaTime)
        {
            if (m_StateName == null) return;
            m_State.m_NormalizedTime += deltaTime * speed / (m_State.m_Length > 0f ? m_State.m_Length : 1f);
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

        public Vector3 GetIKPosition(AvatarIKGoal goal) => m_IKPosition[(int)goal];
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => m_IKPosition[(int)goal] = goalPosition;
        public Quaternion GetIKRotation(AvatarIKGoal goal) => m_IKRotation[(int)goal];
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => m_IKRotation[(int)goal] = goalRotation;
        public float GetIKPositionWeight(AvatarIKGoal goal) => m_IKPositionWeight[(int)goal];
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => m_IKPositionWeight[(int)goal] = value;
        public float GetIKRotationWeight(AvatarIKGoal goal) => m_IKRotationWeight[(int)goal];
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => m_IKRotationWeight[(int)goal] = value;
        public void SetLookAtPosition(Vector3 lookAtPosition) => m_LookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) => m_LookAtWeight = weight;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Engine.FrameUpdate += () =>
        {
            foreach (Animator a in FindObjectsOfType(typeof(Animator)))
                if (a.isActiveAndEnabled) a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        };
    }
}
