/*
 * Downloads the bundles of one version on demand and loads assets and scenes from them. Each
 * downloaded bundle is shared among requests by a use count. Initialize must finish first, because
 * it fills bundleNames from the manifest and Acquire rejects any name not in that set. GetAsset
 * and GetScene start a request's Load coroutine through the runner and return the request at once;
 * the caller yields it, and it stays pending until Load sets IsDone. Load runs Acquire, which
 * downloads a bundle once into a handle that later requests for the same name wait on, and Release
 * unloads the bundle when its last user lets go.
 */
using System.Collections;
using System.Collections.Generic;

namespace Torrotor.Framework.AssetBundle
{
    using UnityEngine;
    using UnityEngine.Networking;

    // Yield it in a coroutine: once done, the scene's bundle is loaded and its scene can be loaded by name.
    public interface ISceneRequest : IEnumerator
    {
    }

    // Loads assets from the bundles of one version at a url: <source>/<bundle>_<checksum>.
    public sealed class AssetBundleModule
    {
        private readonly CoroutineRunner                   coroutineRunner;
        private readonly ServerUrl                         source;
        private readonly VersionData                       versionData;
        /// <summary>
        /// An entry exists from the start of a download until the download fails or the last user
        /// releases the bundle.
        /// </summary>
        private readonly Dictionary<string, BundleHandle>  bundles = new Dictionary<string, BundleHandle>();
        /// <summary>
        /// Names from the manifest; Acquire accepts only these.
        /// </summary>
        private readonly HashSet<string>                   bundleNames = new HashSet<string>();

        public AssetBundleModule(CoroutineRunner coroutineRunner, ServerUrl source, VersionData versionData)
        {
            this.coroutineRunner = coroutineRunner;
            this.source          = source;
            this.versionData     = versionData;
        }

        // Reads the names of the version's bundles from its manifest.
        public Coroutine Initialize()
        {
            return coroutineRunner(LoadManifest());
        }

        public IAssetRequest<T> GetAsset<T>(AssetPath assetPath) where T : Object
        {
            var request = new AssetRequest<T>(this, assetPath.AssetBundle);
            // The request is returned before loading ends; IsDone is set even on failure, and then
            // Asset stays null.
            coroutineRunner(request.Load(assetPath.AssetName));
            return request;
        }

        public ISceneRequest GetScene(ScenePath scenePath)
        {
            var request = new SceneRequest(this, scenePath.AssetBundle);
            coroutineRunner(request.Load());
            return request;
        }

        private IEnumerator LoadManifest()
        {
            // For example, source root and version v3 point at root/v3.
            var manifest = new ManifestInstance(source.Combine(versionData.AssetbundleVersion).Url);
            yield return manifest.Load();
            // If the manifest failed to load, this adds nothing and every later Acquire fails.
            bundleNames.UnionWith(manifest.GetAllAssetBundles());
            manifest.Unload();
        }

        private IEnumerator Acquire(BundleRequest request)
        {
            var name = request.BundleName;
            if (bundleNames.Contains(name) == false)
            {
                Debug.LogError("Asset bundle not in version " + versionData.AssetbundleVersion + ": " + name);
                yield break;
            }
            BundleHandle handle;
            if (bundles.TryGetValue(name, out handle) == false)
            {
                // The handle is stored before the download, so concurrent requests for the same
                // name find it and wait on Loading rather than download again.
                handle = bundles[name] = new BundleHandle();
                // For example, bundle ui with checksum ab12 is fetched from source/ui_ab12.
                using (var webRequest = UnityWebRequestAssetBundle.GetAssetBundle(source.Combine(name + "_" + versionData.GetChecksum(name)).Url))
                {
                    yield return webRequest.SendWebRequest();
                    handle.Bundle  = DownloadHandlerAssetBundle.GetContent(webRequest);
                    // Cleared on success and failure alike, so waiting requests wake up either
                    // way.
                    handle.Loading = false;
                    if (handle.Bundle == null)
                        Debug.LogError("Couldn't load asset bundle " + name + ": " + webRequest.error);
                }
            }
            while (handle.Loading)
                yield return null;
            if (handle.Bundle == null)
            {
                // Dropping a failed handle lets a later request try the download again.
                bundles.Remove(name);
                yield break;
            }
            handle.Users++;
            request.Bundle = handle.Bundle;
        }

        private void Release(BundleRequest request)
        {
            BundleHandle handle;
            // Returns for requests that got no bundle or were already released, so a second Unload
            // changes no count.
            if (request.Bundle == null || bundles.TryGetValue(request.BundleName, out handle) == false || handle.Bundle != request.Bundle)
                return;
            request.Bundle = null;
            if (--handle.Users > 0)
                return;
            // Unload(false) keeps the assets already loaded from the bundle.
            handle.Bundle.Unload(false);
            bundles.Remove(request.BundleName);
        }

        /// <summary>
        /// Loading stays true until the download ends; Users counts the requests holding Bundle.
        /// </summary>
        private sealed class BundleHandle
        {
            public UnityEngine.AssetBundle Bundle;
            public bool                    Loading = true;
            public int                     Users;
        }

        private abstract class BundleRequest : IEnumerator
        {
            protected readonly AssetBundleModule Module;

            protected BundleRequest(AssetBundleModule module, string bundleName)
            {
                Module     = module;
                BundleName = bundleName;
            }

            public string                  BundleName { get; private set; }
            public UnityEngine.AssetBundle Bundle     { get; set; }
            public bool                    IsDone     { get; protected set; }

            /// <summary>
            /// The coroutine that yields this request keeps waiting while this returns true.
            /// </summary>
            public bool   MoveNext() { return !IsDone; }
            public void   Reset()    { }
            public object Current    { get { return null; } }
        }

        private sealed class AssetRequest<T> : BundleRequest, IAssetRequest<T> where T : Object
        {
            public AssetRequest(AssetBundleModule module, string bundleName) : base(module, bundleName) { }

            public T Asset { get; private set; }

            public IEnumerator Load(string assetName)
            {
                yield return Module.Acquire(this);
                if (Bundle != null)
                {
                    var loading = Bundle.LoadAssetAsync(assetName, typeof(T));
                    yield return loading;
                    Asset = loading.asset as T;
                    if (Asset == null)
                        Debug.LogError("Asset not found: " + BundleName + "/" + assetName);
                }
                // Set even when the bundle or asset failed, so callers don't wait forever.
                IsDone = true;
            }

            // Lets go of the bundle; it is unloaded when no request holds it. The asset stays usable.
            public void Unload()
            {
                Module.Release(this);
            }
        }

        private sealed class SceneRequest : BundleRequest, ISceneRequest
        {
            public SceneRequest(AssetBundleModule module, string bundleName) : base(module, bundleName) { }

            public IEnumerator Load()
            {
                yield return Module.Acquire(this);
                IsDone = true;
            }
        }
    }
}
