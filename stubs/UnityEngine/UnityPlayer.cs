// Stand-in for the Unity player itself: it keeps the live objects, calls their messages in Unity's
// order (Awake, OnEnable, Start, Update, coroutines, LateUpdate, OnGUI, end of frame), advances time
// by a fixed 1/60 s a frame, destroys at the frame's end and loads scenes. The host (example/ and
// the tests) drives it with Step/RunFrames and builds scenes through RegisterScene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class UnityPlayer
    {
        public const float FrameTime = 1f / 60f;
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> s_DestroyQueue = new List<(Object, float)>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Coroutine> s_EndOfFrame = new List<Coroutine>();
        static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        static readonly List<Action> s_MainThreadQueue = new List<Action>();
        static (string name, bool additive, AsyncOperation op)? s_PendingScene;
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        class Invocation { public MonoBehaviour target; public string method; public float at; public float repeat; }

        /// <summary>The name of the scene that is loaded; new objects belong to it.</summary>
        public static string ActiveScene { get; private set; } = "";
        public static bool InFrame { get; private set; }
        /// <summary>Called once a frame after Update, to feed input (host side).</summary>
        public static event Action BeforeFrame;

        public static void RegisterScene(string name, Action build) { s_SceneBuilders[name] = build; }
        public static bool HasScene(string name) { return s_SceneBuilders.ContainsKey(name); }

        /// <summary>Runs an action on the frame loop (for callbacks from other threads).</summary>
        public static void Post(Action a) { lock (s_MainThreadQueue) s_MainThreadQueue.Add(a); }

        /// <summary>Loads the first scene now, as the player does at start.</summary>
        public static void Start(string scene)
        {
            ApplySceneLoad(scene, false, null);
        }

        /// <summary>Ends everything: for tests that start a new player in the same process.</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            s_Objects.Clear(); s_Behaviours.Clear(); s_DestroyQueue.Clear(); s_Invokes.Clear(); s_EndOfFrame.Clear();
            lock (s_MainThreadQueue) s_MainThreadQueue.Clear();
            s_PendingScene = null;
            ActiveScene = "";
            Time.Reset();
            Input.Reset();
            Resources.ClearCache();
            SceneManagement.SceneManager.ClearEvents();
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }
        public static void RunSeconds(float seconds) { RunFrames(Math.Max(1, (int)Math.Round(seconds / FrameTime))); }
        /// <summary>Runs frames until the condition holds; false when it did not within the frames given.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 6000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Step(); }
            return condition();
        }

        public static void Step()
        {
            InFrame = true;
            Time.Advance();
            List<Action> queued;
            lock (s_MainThreadQueue) { queued = s_MainThreadQueue.ToList(); s_MainThreadQueue.Clear(); }
            foreach (var a in queued) Guard(a);
            BeforeFrame?.Invoke();

            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Started && Runs(b)) { b.m_Started = true; CallStart(b); }
            // FixedUpdate is never sent in this stub, and Time.fixedDeltaTime drives nothing.
            // Unity calls FixedUpdate zero or more times a frame on the fixed time step, ahead of
            // Update.
            foreach (var b in s_Behaviours.ToArray()) if (Runs(b) && b.m_Started) Call(b, "Update");
            RunInvokes();
            foreach (var b in s_Behaviours.ToArray())
                foreach (var co in b.m_Coroutines.ToArray()) if (b.gameObject != null) ResumeIfReady(co);
            foreach (var b in s_Behaviours.ToArray()) if (Runs(b) && b.m_Started) Call(b, "LateUpdate");
            // OnGUI runs once a frame here. Unity calls it at least twice a frame, once for layout
            // and once for each GUI event such as repaint.
            foreach (var b in s_Behaviours.ToArray()) if (Runs(b) && b.m_Started) Call(b, "OnGUI");
            var eof = s_EndOfFrame.ToList(); s_EndOfFrame.Clear();
            foreach (var co in eof) { co.m_Wait = null; AdvanceCoroutine(co); }

            var due = s_DestroyQueue.Where(d => d.at <= Time.time).ToList();
            foreach (var d in due) { s_DestroyQueue.Remove(d); DestroyNow(d.obj); }
            if (s_PendingScene != null)
            {
                var p = s_PendingScene.Value; s_PendingScene = null;
                ApplySceneLoad(p.name, p.additive, p.op);
            }
            Input.EndFrame();
            InFrame = false;
        }

        static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.m_Enabled && b.m_Awoken && b.m_GameObject.activeInHierarchy; }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- messages -------------------------------------------------------------------------

        internal static MethodInfo FindMethod(Type t, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((t, name), out var m)) return m;
                for (Type c = t; c != null && c != typeof(MonoBehaviour) && m == null; c = c.BaseType)
                    m = c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                s_Methods[(t, name)] = m;
                return m;
            }
        }

        static object Call(Component c, string message, params object[] args)
        {
            var m = FindMethod(c.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static void CallStart(MonoBehaviour b)
        {
            if (Call(b, "Start") is IEnumerator e) Guard(() => b.StartCoroutine(e));
        }

        /// <summary>Sends OnApplicationPause(paused) to every live behaviour.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in s_Behaviours.ToArray()) if (Runs(b)) Call(b, "OnApplicationPause", paused);
        }

        // ---- objects and lifecycle ------------------------------------------------------------

        internal static void Register(GameObject go) { go.m_Scene = ActiveScene; s_Objects.Add(go); }
        public static IEnumerable<GameObject> LiveObjects() { return s_Objects.Where(g => g.IsLive).ToArray(); }
        public static IEnumerable<GameObject> LiveRoots() { return LiveObjects().Where(g => g.transform.parent == null); }

        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.IsLive || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour b) || c.m_GameObject.m_IsAsset) return;
            s_Behaviours.Add(b);
            if (c.m_GameObject.activeInHierarchy) Wake(b);
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake"); }
            if (b.m_Enabled && !b.m_OnEnabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) { b.m_OnEnabled = true; Call(b, "OnEnable"); }
        }

        internal static void EnabledChanged(Behaviour be)
        {
            if (!(be is MonoBehaviour b) || !b.m_GameObject.IsLive || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) Wake(b);
            else if (b.m_OnEnabled) { b.m_OnEnabled = false; Call(b, "OnDisable"); }
        }

        internal static void ActivationChanged(GameObject go)
        {
            if (!go.IsLive) return;
            var list = go.SelfAndDescendants(true).ToList();
            if (go.activeInHierarchy)
            {
                foreach (var g in list)
                    if (g.activeInHierarchy)
                        foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToArray()) Wake(b);
            }
            else
            {
                foreach (var g in list)
                    foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (b.m_OnEnabled) { b.m_OnEnabled = false; Call(b, "OnDisable"); }
                        b.StopAllCoroutines();
                    }
            }
        }

        internal static void ParentChanged(GameObject go)
        {
            var p = go.transform.parent;
            if (p != null) foreach (var g in go.SelfAndDescendants(true)) { g.m_Scene = p.gameObject.m_Scene; g.m_DontDestroy = p.root.gameObject.m_DontDestroy; }
        }

        internal static void ScheduleDestroy(Object obj, float t = 0f)
        {
            if (obj is null) return;
            s_DestroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_Components.ToArray()) DestroyComponent(c);
                go.m_Destroyed = true;
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                s_Objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform takes down its whole GameObject here. Unity refuses this
                // and logs that destroying the transform component is not allowed.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.m_OnEnabled) { b.m_OnEnabled = false; Call(b, "OnDisable"); }
                b.StopAllCoroutines();
                CancelInvoke(b, null);
                if (b.m_Awoken) Call(b, "OnDestroy");
                s_Behaviours.Remove(b);
            }
            c.m_Destroyed = true;
        }

        // ---- coroutines -------------------------------------------------------------------------

        internal static string IteratorMethodName(IEnumerator e)
        {
            string n = e.GetType().Name; // <Name>d__3
            int a = n.IndexOf('<'), z = n.IndexOf('>');
            return a >= 0 && z > a ? n.Substring(a + 1, z - a - 1) : null;
        }

        static void ResumeIfReady(Coroutine co)
        {
            if (co.m_Stopped || co.m_Done) return;
            object w = co.m_Wait;
            switch (w)
            {
                case WaitForEndOfFrame _: return;
                case WaitForSeconds _: if (Time.time < co.m_ResumeAt) return; break;
                case Coroutine inner: if (!inner.m_Done) return; break;
                case AsyncOperation op: if (!op.isDone) return; break;
            }
            co.m_Wait = null;
            AdvanceCoroutine(co);
        }

        /// <summary>Runs the coroutine until its next yield.</summary>
        internal static void AdvanceCoroutine(Coroutine co)
        {
            while (!co.m_Stopped && co.m_Stack.Count > 0)
            {
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.Stop(); return; }
                if (co.m_Stopped) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) break;
                    if (top is CustomYieldInstruction || top is Networking.UnityWebRequestAsyncOperation) return; // resumes next frame
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case null: return;
                    case WaitForSeconds ws: co.m_Wait = ws; co.m_ResumeAt = Time.time + ws.m_Seconds; return;
                    case WaitForEndOfFrame eof: co.m_Wait = eof; s_EndOfFrame.Add(co); return;
                    case Coroutine inner: if (!inner.m_Done) { co.m_Wait = inner; return; } continue;
                    case AsyncOperation op: if (!op.isDone) { co.m_Wait = op; return; } continue;
                    case IEnumerator nested: co.m_Stack.Push(nested); continue;
                    default: return;
                }
            }
            if (!co.m_Stopped) { co.m_Done = true; co.m_Owner.m_Coroutines.Remove(co); }
        }

        // ---- Invoke -----------------------------------------------------------------------------

        internal static void AddInvoke(MonoBehaviour b, string method, float time, float repeat)
        {
            s_Invokes.Add(new Invocation { target = b, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour b, string method) { s_Invokes.RemoveAll(i => i.target == (object)b && (method == null || i.method == method)); }
        internal static bool IsInvoking(MonoBehaviour b, string method) { return s_Invokes.Any(i => i.target == (object)b && i.method == method); }
        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (inv.repeat > 0) inv.at += inv.repeat; else s_Invokes.Remove(inv);
                if (Runs(inv.target) || inv.target.m_GameObject.activeInHierarchy) Call(inv.target, inv.method);
            }
        }

        // ---- scenes -----------------------------------------------------------------------------

        internal static void QueueSceneLoad(string name, bool additive, AsyncOperation op)
        {
            // Outside a frame the scene loads at once, and inside one it loads at this frame's
            // end. Unity's SceneManager.LoadScene finishes during the next frame.
            if (!InFrame && s_PendingScene == null) { ApplySceneLoad(name, additive, op); return; }
            s_PendingScene = (name, additive, op);
        }

        static void ApplySceneLoad(string name, bool additive, AsyncOperation op)
        {
            if (!additive)
                foreach (var root in LiveRoots().ToArray())
                    if (!root.m_DontDestroy) DestroyNow(root);
            string previous = ActiveScene;
            ActiveScene = name;
            if (s_SceneBuilders.TryGetValue(name, out var build)) Guard(build);
            else Debug.LogWarning("Scene '" + name + "' is not known to the host.");
            if (additive) ActiveScene = previous;
            // The operation is completed as soon as the builder has run. In Unity an async load
            // spreads over frames and holds at 0.9 progress while allowSceneActivation is false.
            op?.Complete();
            SceneManagement.SceneManager.RaiseLoaded(name, additive);
        }

        internal static void UnloadScene(string name)
        {
            foreach (var root in LiveRoots().Where(g => g.m_Scene == name && !g.m_DontDestroy).ToArray()) DestroyNow(root);
        }

        // ---- Instantiate ------------------------------------------------------------------------

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CopyTree(srcGo, map, pairs);
            copy.name = srcGo.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            // the copy is live from here: register and wake it
            foreach (var g in copy.SelfAndDescendants(true)) { g.m_IsAsset = false; Register(g); if (parent != null) { g.m_Scene = parent.gameObject.m_Scene; } }
            foreach (var g in copy.SelfAndDescendants(true))
                foreach (var b in g.m_Components.OfType<MonoBehaviour>()) s_Behaviours.Add(b);
            foreach (var g in copy.SelfAndDescendants(false))
                foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToArray()) if (g.activeInHierarchy) Wake(b);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, true, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.m_ActiveSelf = src.m_ActiveSelf; go.layer = src.layer; go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            pairs.Add((src.transform, go.transform));
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in src.transform.m_Children)
            {
                var cc = CopyTree(child.gameObject, map, pairs);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        /// <summary>Copies the fields Unity serializes: public or [SerializeField], not [NonSerialized].</summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
                }
            if (from is Transform ft && to is Transform tt) { tt.localPosition = ft.localPosition; tt.localRotation = ft.localRotation; tt.localScale = ft.localScale; }
            if (from is RectTransform fr && to is RectTransform tr) { tr.sizeDelta = fr.sizeDelta; tr.anchorMin = fr.anchorMin; tr.anchorMax = fr.anchorMax; tr.pivot = fr.pivot; }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            // Auto-property backing fields are skipped even when marked [field: SerializeField],
            // so such properties are not copied here. Unity serializes those backing fields.
            if (f.Name.Contains("k__BackingField")) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine";
        }

        static object CopyValue(object v, Type type, Dictionary<object, object> map)
        {
            // A null value stays null in the copy. Unity's serializer gives a null field of a
            // [Serializable] class type a new instance when it copies.
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            Type vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string || v is decimal) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(vt.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), vt.GetElementType(), map), i);
                return na;
            }
            if (v is IList list && vt.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(vt);
                var et = vt.GetGenericArguments()[0];
                foreach (var e in list) nl.Add(CopyValue(e, et, map));
                return nl;
            }
            if (vt.IsValueType && !vt.IsDefined(typeof(SerializableAttribute), false)) return v;
            object copy = vt.IsValueType ? Activator.CreateInstance(vt) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
            if (!vt.IsValueType) { var ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null); if (ctor != null) copy = ctor.Invoke(null); }
            if (vt.IsValueType) { return v; }
            CopyFields(v, copy, map);
            return copy;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
