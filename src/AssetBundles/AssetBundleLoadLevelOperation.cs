/*
 * Callers poll IsDone, which runs Update itself: it asks AssetBundleManager for the bundle each
 * poll and, once the bundle is loaded, starts the scene load in Single or Additive mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    /// <summary>
    /// Loads a scene of a bundle once the bundle is loaded; done when the scene is.
    /// </summary>
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        protected string m_AssetBundleName;
        protected string m_LevelName;
        protected bool m_IsAdditive;
        protected string m_DownloadingError;
        protected AsyncOperation m_Request;

        public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive)
        {
            m_AssetBundleName = assetbundleName;
            m_LevelName = levelName;
            m_IsAdditive = isAdditive;
        }

        public override bool Update()
        {
            // Once the scene load has begun, the manager is not asked again, so LoadSceneAsync
            // starts at most once.
            if (m_Request != null)
            {
                return false;
            }

            // This call also takes a finished download; the error is filled only when the download
            // failed.
            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (bundle != null)
            {
                m_Request = SceneManager.LoadSceneAsync(m_LevelName, m_IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
                return false;
            }
            return true;
        }

        public override bool IsDone()
        {
            Update();
            // A failed download counts as done, so a caller's wait ends instead of polling
            // forever.
            if (m_Request == null && !string.IsNullOrEmpty(m_DownloadingError))
            {
                Debug.LogError(m_DownloadingError);
                return true;
            }
            return m_Request != null && m_Request.isDone;
        }
    }
}
