using UnityEngine;

// The loading screen AppLauncher drives while bundles download.
public interface ILoadingScreen
{
    GameObject GameObject { get; }
    void SetTotalDownload(long totalDownload);
    void UpdateProgress(float progress);
    void UpdateDownloadProgress(long downloadProgress);
}
