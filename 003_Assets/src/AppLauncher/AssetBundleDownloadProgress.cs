/*
 * Loading-screen view implementing ILoadingScreen. It has a fill image and percentage text for
 * overall progress, plus downloaded and total megabyte labels. Those labels update only after
 * SetTotalDownload receives a positive size. Awake keeps the device screen awake, shows the
 * container and resets progress to zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace

public class AssetBundleDownloadProgress : MonoBehaviour, ILoadingScreen
{
    [SerializeField] private GameObject progressContainer;
    [SerializeField] private Image progressImage;
    [SerializeField] private TextMeshProUGUI progressText;

    [SerializeField] private TextMeshProUGUI downloadText;
    [SerializeField] private TextMeshProUGUI totalText;

    /// <summary>
    /// Stays false until a positive total arrives, which keeps byte updates from writing to the
    /// labels before then.
    /// </summary>
    private bool showDownloadSize;

    public void HideProgress()
    {
        progressContainer.SetActive(false);
    }

    public void ShowProgress()
    {
        progressContainer.SetActive(true);
    }

    public void UpdateProgress(float progress)
    {
        progress = Mathf.Clamp01(progress);
        progressImage.fillAmount = progress;
        // Format "00.0" pads to two digits: 0.4567 gives " 45.7%", 0.05 gives " 05.0%", and 1
        // gives " 100.0%".
        progressText.text = $" {progress * 100:00.0}%";
    }

    public void SetTotalDownload(long totalDownload)
    {
        if (totalDownload <= 0)
            return;

        showDownloadSize = true;

        // Integer division truncates. For example, 157,286,400 bytes shows "150 mb", and anything
        // under 1 MB shows "0 mb".
        totalText.text = $"{totalDownload / 1024 / 1024} mb";
        downloadText.text = "0 mb";
    }

    public void UpdateDownloadProgress(long downloadProgress)
    {
        if (!showDownloadSize)
            return;

        downloadText.text = $"{downloadProgress / 1024 / 1024} mb";
    }

    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ShowProgress();
        UpdateProgress(0);
    }

    public GameObject GameObject => this.gameObject;
}
