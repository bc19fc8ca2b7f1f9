// Stand-in for the Unity engine's JsonUtility: the fields Unity serializes (public or [SerializeField]), as JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return ToNode(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var node = JsonNode.Parse(json);
            if (!(node is JsonObject)) throw new ArgumentException("JSON must represent an object type.");
            return FromNode(node, type, null);
        }
        public static void FromJsonOverwrite(string json, object target) { FromNode(JsonNode.Parse(json), target.GetType(), target); }

        /// <summary>
        /// Leaves out every field whose type derives from Object in this stub, on both write and
        /// read; Unity writes such references as instance IDs.
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (Type c = t; c != null && c != typeof(object) && c != typeof(Object); c = c.BaseType) chain.Insert(0, c);
            foreach (var c in chain)
                foreach (var f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (UnityPlayer.IsSerialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType)) yield return f;
        }

        static JsonNode ToNode(object v, Type t)
        {
            if (v == null) return t == typeof(string) ? JsonValue.Create("") : (JsonNode)new JsonObject();
            if (v is string s) return JsonValue.Create(s);
            if (v is bool b) return JsonValue.Create(b);
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
            if (v is float f) return JsonValue.Create(f);
            if (v is double d) return JsonValue.Create(d);
            if (t.IsPrimitive || v is decimal) return JsonValue.Create(Convert.ToDecimal(v));
            if (v is IList list)
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var arr = new JsonArray();
                foreach (var e in list) arr.Add(ToNode(e, et));
                return arr;
            }
            var o = new JsonObject();
            foreach (var fi in Fields(t)) o[fi.Name] = ToNode(fi.GetValue(v), fi.FieldType);
            return o;
        }

        static object FromNode(JsonNode n, Type t, object target)
        {
            if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return n.GetValue<JsonElement>().ValueKind == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
            if (t.IsEnum) return Enum.ToObject(t, n.GetValue<JsonElement>().GetInt64());
            if (t == typeof(bool)) return n.GetValue<bool>();
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(n.GetValue<JsonElement>().GetDouble(), t);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (var e in n.AsArray()) items.Add(FromNode(e, et, null));
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t); foreach (var i in items) l.Add(i); return l;
            }
            object obj = target ?? (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t));
            if (!(n is JsonObject jo)) return obj;
            foreach (var fi in Fields(t))
                if (jo.TryGetPropertyValue(fi.Name, out var fv)) fi.SetValue(obj, FromNode(fv, fi.FieldType, null));
            return obj;
        }
    }
}
