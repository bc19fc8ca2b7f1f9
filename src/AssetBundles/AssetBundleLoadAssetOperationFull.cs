using System;
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Loads one asset once its bundle is loaded. Each check of IsDone moves it on, so it needs no
    /// other driver; a failed bundle download ends it with DownloadingError set.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected string m_DownloadingError;
        protected Type m_Type;
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public string DownloadingError { get { return m_DownloadingError; } }

        public override T GetAsset<T>()
        {
            if (m_Request != null && m_Request.isDone)
            {
                return m_Request.asset as T;
            }
            return null;
        }

        /// <summary>
        /// Returns true while still waiting for the bundle.
        /// </summary>
        public override bool Update()
        {
            if (m_Request != null)
            {
                return false;
            }

            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle != null)
            {
                m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
                return false;
            }
            return true;
        }

        public override bool IsDone()
        {
            Update();
            if (m_Request == null && !string.IsNullOrEmpty(m_DownloadingError))
            {
                Debug.LogError(m_DownloadingError);
                return true;
            }
            return m_Request != null && m_Request.isDone;
        }
    }
}
