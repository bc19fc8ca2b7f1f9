// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        /// <summary>A listener that a view sets up (Unity's inspector-wired call): a method without parameters of a component.</summary>
        [Serializable] public class PersistentCall { public Object target; public string methodName; }
        public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        protected void InvokePersistent() { foreach (var c in m_PersistentCalls) c.target.GetType().GetMethod(c.methodName, Type.EmptyTypes).Invoke(c.target, null); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke() { InvokePersistent(); foreach (var c in m_Calls.ToArray()) c(); }
        /// <summary>Host side: how many runtime listeners there are.</summary>
        public int ListenerCount => m_Calls.Count;
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        /// <summary>
        /// Skips the persistent calls, as does the two-argument Invoke below; Unity's generic
        /// UnityEvent.Invoke runs persistent and runtime listeners alike.
        /// </summary>
        public void Invoke(T0 a) { foreach (var c in m_Calls.ToArray()) c(a); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0, T1>> m_Calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { m_Calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        public void Invoke(T0 a, T1 b) { foreach (var c in m_Calls.ToArray()) c(a, b); }
    }
}
