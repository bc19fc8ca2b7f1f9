/*
 * Loads the bundle manifest like any other asset and, once the request has finished, stores it in
 * AssetBundleManager.AssetBundleManifestObject.
 */
using System;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
            : base(bundleName, assetName, type)
        {
        }

        /// <summary>
        /// Returns true while loading continues, false once the manifest has been stored.
        /// </summary>
        public override bool Update()
        {
            base.Update();

            if (m_Request != null && m_Request.isDone) {
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            }
            else {
                return true;
            }
        }
    }

}
