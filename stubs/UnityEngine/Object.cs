// Stand-in for the Unity engine (UnityEngine.Object): names, identity, "destroyed equals null",
// Instantiate as a deep copy of a GameObject tree, Destroy at the frame's end, and the object finders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = 1;
        readonly int m_InstanceId = s_NextId++;
        [NonSerialized] internal bool m_Destroyed;

        public string name { get; set; } = "";
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return o is null || o.m_Destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
        public override int GetHashCode() { return m_InstanceId; }

        public static void Destroy(Object obj) { UnityPlayer.ScheduleDestroy(obj); }
        public static void Destroy(Object obj, float t) { UnityPlayer.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { UnityPlayer.DestroyNow(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Here the root of whatever object is passed is flagged, even for a child object.
            // Unity keeps only root GameObjects, or components on them, and for a child it logs a
            // warning instead.
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)UnityPlayer.Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)UnityPlayer.Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)UnityPlayer.Clone(original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = (T)UnityPlayer.Clone(original, parent, false);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
        public static Object Instantiate(Object original) { return UnityPlayer.Clone(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return UnityPlayer.Clone(original, parent, false); }

        public static Object FindObjectOfType(Type type) { return UnityPlayer.FindLive(type, false).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type) { return UnityPlayer.FindLive(type, false).ToArray(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return UnityPlayer.FindLive(typeof(T), false).Cast<T>().ToArray(); }
    }

    [Flags] public enum HideFlags { None = 0, HideAndDontSave = 61 }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// These attribute constructors, here and in TooltipAttribute and RangeAttribute, drop their
    /// arguments. Unity's versions keep them in readonly fields (header, tooltip, min and max) for
    /// the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
}
