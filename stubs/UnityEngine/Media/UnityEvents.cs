// Stand-in for the Unity engine's UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class UnityEvent
    {
        UnityAction m_Calls;
        public void AddListener(UnityAction call) => m_Calls += call;
        public void RemoveListener(UnityAction call) => m_Calls -= call;
        public void RemoveAllListeners() => m_Calls = null;
        public void Invoke() => m_Calls?.Invoke();
    }

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        UnityAction<T0> m_Calls;
        public void AddListener(UnityAction<T0> call) => m_Calls += call;
        public void RemoveListener(UnityAction<T0> call) => m_Calls -= call;
        public void RemoveAllListeners() => m_Calls = null;
        public void Invoke(T0 arg0) => m_Calls?.Invoke(arg0);
    }
}
