/*
 * Downloads a manifest bundle from a url, reads the AssetBundleManifest out of it and lists bundle
 * names. Load must finish before the list holds anything, and Unload frees both.
 */
using System.Collections;
using System.Collections.Generic;

namespace Torrotor.Framework.AssetBundle
{
    using UnityEngine;
    using UnityEngine.Networking;

    // The manifest bundle of an asset bundle version, loaded from a url.
    public sealed class ManifestInstance
    {
        private readonly string              url;
        private UnityEngine.AssetBundle      bundle;
        private AssetBundleManifest          manifest;

        public ManifestInstance(string url)
        {
            this.url = url;
        }

        public IEnumerator Load()
        {
            using (var request = UnityWebRequestAssetBundle.GetAssetBundle(url))
            {
                yield return request.SendWebRequest();
                // Null after a failed download; the error is logged and the manifest stays null.
                bundle = DownloadHandlerAssetBundle.GetContent(request);
                if (bundle == null)
                    Debug.LogError("Couldn't load the manifest at " + url + ": " + request.error);
            }
            if (bundle != null)
                manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        }

        public IEnumerable<string> GetAllAssetBundles()
        {
            // Empty rather than null when loading failed or after Unload.
            return manifest != null ? manifest.GetAllAssetBundles() : new string[0];
        }

        public void Unload()
        {
            if (bundle != null)
                bundle.Unload(true);
            bundle   = null;
            manifest = null;
        }
    }
}
