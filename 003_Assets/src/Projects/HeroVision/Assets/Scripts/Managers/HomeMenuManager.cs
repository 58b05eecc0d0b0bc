/*
 * Preloads a configured list of audio assets for the home menu and answers whether a given sound
 * is preloaded or already loaded. Initialize starts one coroutine per path, and each stores its
 * asset request in a dictionary keyed by path. OnDestroy stops those coroutines and unloads every
 * stored request. Lookups match by asset name against the configured list, and the manager also
 * toggles a canvas image.
 */
using Audio;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HomeMenuManager : AbstractScopedManager<HomeMenuManager>
{
    [SerializeField]
    private GameObject canvasImage;

    [SerializeField]
    private List<AssetPath> preloadedAudioPaths;
    private Dictionary<AssetPath, IAssetRequest<AudioItem>> preloadedAudioItems = new Dictionary<AssetPath, IAssetRequest<AudioItem>>();

    protected override void Initialize()
    {
        PreloadAllAudio();
    }

    private void OnDestroy()
    {
        base.OnDestroy();

        StopAllCoroutines();

        foreach (var audio in preloadedAudioItems)
        {
            if (audio.Value != null)
            {
                audio.Value.Unload();
            }
        }

        preloadedAudioItems.Clear();
    }

    public void SetCanvasImageActive(bool isActive)
    {
        canvasImage.SetActive(isActive);
    }
    
    private void PreloadAllAudio()
    {
        // Clearing first means a repeated preload starts from an empty map.
        preloadedAudioItems.Clear();

        foreach (var audioPath in preloadedAudioPaths)
        {
            StartCoroutine(PreloadAudio(audioPath));
        }

    }
    
    private IEnumerator<IAssetRequest<AudioItem>> PreloadAudio(AssetPath audioPath)
    {
        // Empty paths are skipped, so they never get a dictionary entry.
        if (audioPath.IsNullOrEmpty())
        {
            yield break;
        }

        var audio = Managers.AssetBundleManager.Instance.GetAsset<AudioItem>(audioPath);
        // The request is stored before it completes, so GetPreloadedAudio can return one whose
        // Asset is still null; a path listed twice makes Add throw.
        preloadedAudioItems.Add(audioPath, audio);
        yield return audio;
    }

    public IAssetRequest<AudioItem> GetPreloadedAudio(AssetPath audioPath)
    {
        // Only asset names are compared, so paths that differ elsewhere still match; the matching
        // configured path is then used as the dictionary key.
        var pathFound = preloadedAudioPaths.Find(x => x.AssetName == audioPath.AssetName);
        IAssetRequest<AudioItem> audioRequest;
        if (pathFound == null || !preloadedAudioItems.TryGetValue(pathFound, out audioRequest))
        {
            return null;
        }
        return audioRequest;
    }

    public bool IsPreloadedAudio(AssetPath audioPath)
    {
        if (audioPath.IsNullOrEmpty())
        {
            return false;
        }

        var pathFound = preloadedAudioPaths.Find(x => x.AssetName == audioPath.AssetName);
        // Reports only that the path is configured, not that loading has finished; IsAudioLoaded
        // checks that.
        return pathFound != null;
    }

    public bool IsAudioLoaded(AssetPath audioPath)
    {
        var assetReq = GetPreloadedAudio(audioPath);

        return assetReq != null && assetReq.Asset != null;
    }
}
