// Stand-in for the Unity engine's art and rendering: plain data objects, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; foreach (var p in source.m_Props) m_Props[p.Key] = p.Value; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }
        public void SetFloat(string n, float v) { m_Props[n] = v; }
        public void SetFloat(int id, float v) { m_Props[id.ToString()] = v; }
        public float GetFloat(string n) { return m_Props.TryGetValue(n, out var v) ? (float)v : 0f; }
        public void SetInt(string n, int v) { m_Props[n] = v; }
        public int GetInt(string n) { return m_Props.TryGetValue(n, out var v) ? (int)v : 0; }
        public void SetColor(string n, Color v) { m_Props[n] = v; }
        public Color GetColor(string n) { return m_Props.TryGetValue(n, out var v) ? (Color)v : default(Color); }
        public void SetVector(string n, Vector4 v) { m_Props[n] = v; }
        public Vector4 GetVector(string n) { return m_Props.TryGetValue(n, out var v) ? (Vector4)v : default(Vector4); }
        public void SetTexture(string n, Texture v) { m_Props[n] = v; }
        public Texture GetTexture(string n) { return m_Props.TryGetValue(n, out var v) ? (Texture)v : null; }
        public bool HasProperty(string n) { return m_Props.ContainsKey(n); }
        public void EnableKeyword(string k) { m_Props["kw:" + k] = true; }
        public void DisableKeyword(string k) { m_Props.Remove("kw:" + k); }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>Keeps the encoded image bytes it is given; EncodeToJPG/PNG hand them back.</summary>
    public class Texture2D : Texture
    {
        byte[] m_Data = new byte[0];
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public bool LoadImage(byte[] data) { m_Data = data ?? new byte[0]; return m_Data.Length > 0; }
        public byte[] EncodeToJPG() { return m_Data; }
        public byte[] EncodeToJPG(int quality) { return m_Data; }
        public byte[] EncodeToPNG() { return m_Data; }
        public void Apply() { }
        public void SetPixel(int x, int y, Color c) { }
        public Color GetPixel(int x, int y) { return Color.white; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture => new Texture2D(4, 4);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class AudioClip : Object { public float length { get; set; } }
    public class Font : Object { }
    public class Mesh : Object { }
}
