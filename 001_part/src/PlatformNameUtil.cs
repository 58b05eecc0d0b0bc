namespace Torrotor.Framework.AssetBundle
{
    using UnityEngine;

    public static class PlatformNameUtil
    {
        // The folder name of a platform's asset bundles on the server and on disk.
        public static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:      return "Android";
                case RuntimePlatform.IPhonePlayer: return "iOS";
                default:                           return platform.ToString();
            }
        }
    }
}
