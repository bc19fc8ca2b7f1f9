// Stand-in for the Unity engine's asset bundles and cache. A bundle file is a JSON object from asset
// file name to the asset's text; the manifest is the asset "assetbundlemanifest" of the platform
// bundle, a JSON object from bundle name to its hash.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        [SerializeField] string m_Value;
        public Hash128(string value) { m_Value = value ?? ""; }
        public static Hash128 Parse(string s) { return new Hash128(s); }
        public bool isValid => !string.IsNullOrEmpty(m_Value);
        public override string ToString() { return m_Value ?? ""; }
        public bool Equals(Hash128 o) { return ToString() == o.ToString(); }
        public override bool Equals(object o) { return o is Hash128 h && Equals(h); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }

    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        readonly Dictionary<string, string> m_Files;
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        AssetBundle(string name, Dictionary<string, string> files) { this.name = name; m_Files = files; }

        /// <summary>Reads a bundle file; null when the text is not one.</summary>
        internal static AssetBundle FromText(string bundleName, string text)
        {
            try
            {
                var files = JsonSerializer.Deserialize<Dictionary<string, string>>(text);
                if (files == null) return null;
                if (s_Loaded.Any(b => b.name == bundleName)) { Debug.LogError("The AssetBundle '" + bundleName + "' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
                var bundle = new AssetBundle(bundleName, files);
                s_Loaded.Add(bundle);
                return bundle;
            }
            catch (JsonException) { return null; }
        }
        internal static IEnumerable<Object> LoadedAssets() { return s_Loaded.SelectMany(b => b.m_Assets.Values).ToArray(); }
        public static AssetBundle[] GetAllLoadedAssetBundles() { return s_Loaded.ToArray(); }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in s_Loaded.ToArray()) b.Unload(unloadAllObjects); }

        string FileOf(string assetName)
        {
            string n = Path.GetFileName(assetName);
            return m_Files.Keys.FirstOrDefault(k => string.Equals(Path.GetFileName(k), n, StringComparison.OrdinalIgnoreCase))
                ?? m_Files.Keys.FirstOrDefault(k => string.Equals(Assets.BaseName(k), Assets.BaseName(n), StringComparison.OrdinalIgnoreCase));
        }

        public Object LoadAsset(string assetName) { return LoadAsset(assetName, typeof(Object)); }
        public T LoadAsset<T>(string assetName) where T : Object { return LoadAsset(assetName, typeof(T)) as T; }
        public Object LoadAsset(string assetName, Type type)
        {
            string file = FileOf(assetName);
            if (file == null) return null;
            string key = file + "|" + type.FullName;
            if (m_Assets.TryGetValue(key, out var a)) return a;
            Object asset = type == typeof(AssetBundleManifest)
                ? new AssetBundleManifest(m_Files[file]) { name = "AssetBundleManifest" }
                : Assets.FromFile(file, m_Files[file], type);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) asset = go.GetComponent(type);
            if (asset != null && !type.IsInstanceOfType(asset)) return null;
            return m_Assets[key] = asset;
        }
        public AssetBundleRequest LoadAssetAsync(string assetName) { return LoadAssetAsync(assetName, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : Object { return LoadAssetAsync(assetName, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string assetName, Type type)
        {
            var r = new AssetBundleRequest { asset = LoadAsset(assetName, type) };
            // Finished before it is returned, whereas Unity completes the load on a later frame.
            r.Complete();
            return r;
        }
        public string[] GetAllAssetNames() { return m_Files.Keys.Where(k => !k.EndsWith(".unity")).ToArray(); }
        public string[] GetAllScenePaths() { return m_Files.Keys.Where(k => k.EndsWith(".unity")).Select(k => "Assets/" + k).ToArray(); }
        public bool Contains(string assetName) { return FileOf(assetName) != null; }
        /// <summary>
        /// The flag is ignored and loaded assets are never destroyed, whereas Unity destroys them
        /// when the flag is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); m_Assets.Clear(); m_Destroyed = true; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets => asset == null ? new Object[0] : new[] { asset };
    }

    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }

    public sealed class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string> m_Hashes;
        public AssetBundleManifest() { m_Hashes = new Dictionary<string, string>(); }
        internal AssetBundleManifest(string json) { m_Hashes = JsonSerializer.Deserialize<Dictionary<string, string>>(json); }
        public string[] GetAllAssetBundles() { return m_Hashes.Keys.ToArray(); }
        public Hash128 GetAssetBundleHash(string bundle) { return m_Hashes.TryGetValue(bundle, out var h) ? new Hash128(h) : default(Hash128); }
        /// <summary>
        /// This stub always returns an empty list, unlike Unity, which lists the dependencies
        /// recorded in the manifest.
        /// </summary>
        public string[] GetAllDependencies(string bundle) { return new string[0]; }
        public string[] GetDirectDependencies(string bundle) { return new string[0]; }
    }

    /// <summary>Bundles kept by version under Application.persistentDataPath/UnityCache.</summary>
    public static class Caching
    {
        public static bool ready => true;
        static string Dir(string url)
        {
            string clean = url.Split('?')[0];
            var sb = new StringBuilder();
            foreach (char ch in clean) sb.Append(char.IsLetterOrDigit(ch) || ch == '.' || ch == '_' || ch == '-' ? ch : '_');
            return Path.Combine(Application.persistentDataPath, "UnityCache", sb.ToString());
        }
        static string File_(string url, Hash128 hash) { return Path.Combine(Dir(url), hash.ToString()); }
        public static bool IsVersionCached(string url, Hash128 hash) { return hash.isValid && File.Exists(File_(url, hash)); }
        public static bool IsVersionCached(string url, int version) { return IsVersionCached(url, new Hash128(version.ToString())); }
        public static bool ClearCache() { string d = Path.Combine(Application.persistentDataPath, "UnityCache"); if (Directory.Exists(d)) Directory.Delete(d, true); return true; }
        internal static string Read(string url, Hash128 hash) { return IsVersionCached(url, hash) ? File.ReadAllText(File_(url, hash)) : null; }
        internal static void Write(string url, Hash128 hash, string text)
        {
            if (!hash.isValid) return;
            if (Directory.Exists(Dir(url))) Directory.Delete(Dir(url), true);
            Directory.CreateDirectory(Dir(url));
            File.WriteAllText(File_(url, hash), text);
        }
    }
}
