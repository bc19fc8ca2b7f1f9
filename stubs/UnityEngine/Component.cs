// Stand-in for the Unity engine: Component, Behaviour (enabled) and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject?.transform; } }
        public new string name { get { return m_GameObject?.name; } set { if (m_GameObject != null) m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { m_GameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; UnityPlayer.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Started, m_OnEnabled;
        [NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            UnityPlayer.AdvanceCoroutine(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = UnityPlayer.FindMethod(GetType(), methodName);
            object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine((IEnumerator)r);
        }
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in m_Coroutines.ToArray())
                if (co.m_Stack.Contains(routine)) co.Stop();
        }
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopCoroutine(string methodName)
        {
            foreach (var co in m_Coroutines.ToArray())
                if (co.m_MethodName == methodName) co.Stop();
        }
        public void StopAllCoroutines() { foreach (var co in m_Coroutines.ToArray()) co.Stop(); }

        public void Invoke(string methodName, float time) { UnityPlayer.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { UnityPlayer.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { UnityPlayer.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { UnityPlayer.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return UnityPlayer.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly string m_MethodName;
        internal object m_Wait;
        internal float m_ResumeAt;
        internal bool m_Done, m_Stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
            m_MethodName = UnityPlayer.IteratorMethodName(routine);
        }
        internal void Stop() { m_Stopped = true; m_Stack.Clear(); m_Owner.m_Coroutines.Remove(this); }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        /// <summary>
        /// This ignores allowSceneActivation; in Unity, a scene load with it set false stays at
        /// progress 0.9 and never completes.
        /// </summary>
        internal void Complete() { m_Done = true; completed?.Invoke(this); }
    }
}
