// Stand-in for the Unity engine: GameObject with its components, activation and the finders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_IsAsset;           // a prefab or bundle asset: never live
        [NonSerialized] internal bool m_DontDestroy;
        [NonSerialized] internal string m_Scene;
        Transform m_Transform;

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, params Type[] components)
        {
            this.name = name;
            m_IsAsset = asset;
            bool rect = components.Contains(typeof(RectTransform));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset) UnityPlayer.Register(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.parent) if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        internal bool IsLive { get { return !m_Destroyed && !m_IsAsset; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            UnityPlayer.ActivationChanged(this);
        }
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    var rt = new RectTransform();
                    rt.TakeOver(m_Transform);
                    m_Components[0] = rt;
                    m_Transform = rt;
                }
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            UnityPlayer.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !m_ActiveSelf) yield break;
            yield return this;
            foreach (var child in m_Transform.m_Children.ToArray())
                foreach (var g in child.m_GameObject.SelfAndDescendants(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        /// <summary>
        /// Checks activeSelf of this object and its descendants but not of its parents, so under an
        /// inactive parent it can still return a component; Unity returns null then.
        /// </summary>
        public Component GetComponentInChildren(Type type) { return SelfAndDescendants(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        /// <summary>
        /// Also searches inactive objects here, whereas Unity's default skips components on
        /// inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                var c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }
        /// <summary>
        /// Likewise includes inactive objects, unlike Unity's default.
        /// </summary>
        public T[] GetComponentsInParent<T>()
        {
            var list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.parent) list.AddRange(t.m_GameObject.GetComponents<T>());
            return list.ToArray();
        }

        /// <summary>
        /// Calls the named method on each component that has it and stays silent when none does;
        /// Unity's default logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in m_Components.ToArray())
            {
                var m = UnityPlayer.FindMethod(c.GetType(), methodName);
                if (m != null) m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (var g in SelfAndDescendants(false)) g.SendMessage(methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split('/');
                foreach (var root in UnityPlayer.LiveRoots().Where(g => g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return UnityPlayer.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return UnityPlayer.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return UnityPlayer.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
    }
}
