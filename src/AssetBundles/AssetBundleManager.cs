using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    /// <summary>
    /// Downloads, caches and keeps the game's bundles. Bundles come from BaseDownloadingURL + name;
    /// the platform bundle holds the manifest, whose hashes decide whether a cached copy is used.
    /// A download in flight is in DownloadWWWAssetBundle until it is done; then it is loaded, or its
    /// error is kept in DownloadErrorAssetBundle.
    /// </summary>
    public static class AssetBundleManager
    {
        static string m_BaseDownloadingURL = "";
        static AssetBundleManifest m_AssetBundleManifest = null;
        static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
        static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();

        public static string BaseDownloadingURL
        {
            get { return m_BaseDownloadingURL; }
            set { m_BaseDownloadingURL = value; }
        }

        public static AssetBundleManifest AssetBundleManifestObject
        {
            get { return m_AssetBundleManifest; }
            set { m_AssetBundleManifest = value; }
        }

        public static Dictionary<string, string> DownloadErrorAssetBundle { get { return m_DownloadingErrors; } }

        public static Dictionary<string, WWW> DownloadWWWAssetBundle { get { return m_DownloadingWWWs; } }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            if (!absolutePath.EndsWith("/"))
            {
                absolutePath += "/";
            }
            BaseDownloadingURL = absolutePath;
        }

        /// <summary>
        /// Starts loading the platform bundle and returns the operation that publishes its manifest.
        /// </summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            string manifestBundle = Utility.GetPlatformName();
            LoadAssetBundle(manifestBundle, true);
            return new AssetBundleLoadManifestOperation(manifestBundle, "AssetBundleManifest", typeof(AssetBundleManifest));
        }

        /// <summary>
        /// Starts the download of a bundle, from the cache when the manifest's hash is cached. A
        /// bundle already loaded gains a reference instead.
        /// </summary>
        public static void LoadAssetBundle(string assetBundleName, bool isLoadingAssetBundleManifest)
        {
            LoadedAssetBundle bundle;
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                bundle.m_ReferencedCount++;
                return;
            }
            if (m_DownloadingWWWs.ContainsKey(assetBundleName))
            {
                return;
            }

            string url = m_BaseDownloadingURL + assetBundleName;
            WWW download;
            if (isLoadingAssetBundleManifest)
            {
                download = new WWW(url);
            }
            else
            {
                if (m_AssetBundleManifest == null)
                {
                    m_DownloadingErrors[assetBundleName] = "Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()";
                    return;
                }
                download = WWW.LoadFromCacheOrDownload(url, m_AssetBundleManifest.GetAssetBundleHash(assetBundleName), 0);
            }
            m_DownloadingWWWs.Add(assetBundleName, download);
        }

        public static void UnloadAssetBundle(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                if (--bundle.m_ReferencedCount <= 0)
                {
                    bundle.m_AssetBundle.Unload(false);
                    m_LoadedAssetBundles.Remove(assetBundleName);
                }
            }
            m_DownloadingWWWs.Remove(assetBundleName);
            m_DownloadingErrors.Remove(assetBundleName);
        }

        /// <summary>
        /// Takes a finished download: its bundle is loaded, or its error is kept.
        /// </summary>
        public static void AddLoadedAssetBundle(string assetBundleName, WWW download)
        {
            m_DownloadingWWWs.Remove(assetBundleName);
            if (!string.IsNullOrEmpty(download.error))
            {
                m_DownloadingErrors[assetBundleName] = string.Format("Failed downloading bundle {0} from {1}: {2}", assetBundleName, download.url, download.error);
                return;
            }
            AssetBundle bundle = download.assetBundle;
            if (bundle == null)
            {
                m_DownloadingErrors[assetBundleName] = string.Format("{0} is not a valid asset bundle.", assetBundleName);
                return;
            }
            AddLoadedAssetBundle(assetBundleName, bundle);
        }

        public static void AddLoadedAssetBundle(string assetBundleName, AssetBundle bundle)
        {
            if (bundle == null || m_LoadedAssetBundles.ContainsKey(assetBundleName))
            {
                return;
            }
            m_LoadedAssetBundles.Add(assetBundleName, new LoadedAssetBundle(bundle));
        }

        /// <summary>
        /// The loaded bundle, or null with the error of a failed download (or none while it runs).
        /// A finished download is taken here.
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
            {
                return null;
            }
            WWW download;
            if (m_DownloadingWWWs.TryGetValue(assetBundleName, out download) && download.isDone)
            {
                AddLoadedAssetBundle(assetBundleName, download);
                if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
                {
                    return null;
                }
            }
            LoadedAssetBundle bundle;
            m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
            return bundle;
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            LoadAssetBundle(assetBundleName, false);
            return new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            LoadAssetBundle(assetBundleName, false);
            return new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);
        }
    }
}
