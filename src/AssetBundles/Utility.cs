using UnityEngine;

namespace AssetBundles
{
    public static class Utility
    {
        /// <summary>
        /// The name of the platform's bundle folder and of the bundle that holds the manifest.
        /// </summary>
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return "OSX";
                default:
                    return "Android";
            }
        }
    }
}
