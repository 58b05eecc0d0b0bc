/*
 * Runs a gauntlet scan in its own scene. It registers a static instance and shows the scan screen
 * once UIManager exists. When that screen reports ready, it enables scanning and starts a
 * countdown. A HandFound call before the countdown ends logs analytics, shows the detected screen
 * after 0.2 seconds and unloads the scene. If the countdown reaches zero first, an error popup is
 * shown and the scene is unloaded instead. Listeners follow the session through OnCanScan and
 * OnRestartScan.
 */
using UnityEngine;
using UI;
using Audio;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using HeroVisionCore.Engine;

public class ScanGauntletManager : MonoBehaviour
{
    private bool canScan;

    private bool scanDone;
    private bool gloveDetected;

    [SerializeField]
    private float timeToDetectGlove = 15f;
    private float detectGloveTimer;

    [SerializeField]
    private AssetPath opSpecialStingerPath;
    private IAssetRequest<AudioItem> opSpecialStinger;

    /// <summary>
    /// Set in Start and cleared in OnDestroy. Listeners poll until it is not null.
    /// </summary>
    private static ScanGauntletManager instance;

    public event GenericEventHandler OnCanScan;
    public event GenericEventHandler OnRestartScan;

    public static ScanGauntletManager Instance
    {
        get
        {
            return instance;
        }
    }

    public bool CanScan
    {
        get { return canScan; }
    }

    /// <summary>
    /// gloveDetected blocks repeated reports. It also stops the countdown in DetectGloveWait.
    /// </summary>
    public void HandFound()
    {
        if (gloveDetected)
            return;

        gloveDetected = true;

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("status", "success");
        attributes.Add("fail-reasons", "gauntlet-detected");
        AnalyticManager.Instance.tagEventWithAttributes("roleplay-item-scanned", attributes);

        ScanDone();
    }

    void Start()
    {
        instance = this;
        StartCoroutine(WaitInit());
    }

    void Update()
    {
        DetectGloveWait();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        instance = null;
    }

    IEnumerator WaitInit()
    {
        while (UIManager.Instance == null)
        {
            yield return null;
        }
        // Subscribed before ShowView so that the call for this screen is caught.
        UIManager.OnShowedView += ViewShowed;
        UIManager.ShowView<ScanGauntletScreen>(ViewLayers.Main);

        GameManager.Instance.InitBetweenScansStartingTime();

        StartScan();
    }

    /// <summary>
    /// OnRestartScan fires only if a scan already finished. On the first call scanDone is false, so
    /// the event does not fire.
    /// </summary>
    private void StartScan()
    {
        if (scanDone && OnRestartScan != null)
            OnRestartScan();
        scanDone = false;
        gloveDetected = false;
    }

    void ViewShowed(IView screen, IViewInfo viewinfo)
    {
        // Unsubscribes on the first view shown and casts it to ScanGauntletScreen, so that view
        // must be the scan screen.
        UIManager.OnShowedView -= ViewShowed;
        ((ScanGauntletScreen)screen).OnReadyToScan += StartingScan;
        HomeMenuManager.Instance.SetCanvasImageActive(false);

    }

    /// <summary>
    /// Runs only after StartingScan has set the timer. With timeToDetectGlove at 15, NothingDetect
    /// fires after about 15 seconds of frames without a hand.
    /// </summary>
    private void DetectGloveWait()
    {
        if (gloveDetected || detectGloveTimer <= 0f)
            return;
        detectGloveTimer -= Time.deltaTime;

        if (detectGloveTimer <= 0f)
        {
            // The value is clamped to zero, so the early return stops further calls to
            // NothingDetect.
            detectGloveTimer = 0f;
            NothingDetect();
        }
    }

    private void NothingDetect()
    {
        canScan = false;
        UIManager.ShowView<ScanGauntletErrorPopup>(ViewLayers.Main);
        HomeMenuManager.Instance.SetCanvasImageActive(true);
        SceneManager.UnloadSceneAsync("ScanGauntletScene");
    }

    private void ScanDone()
    {
        // Guards against a second run of QuitScreen.
        if (scanDone)
            return;
        scanDone = true;
        canScan = false;
        StartCoroutine(QuitScreen());
    }

    private void StartingScan(IView screen)
    {
        ((ScanGauntletScreen)screen).OnReadyToScan -= StartingScan;
        // Scanning is enabled and the countdown started before listeners are told, so their base
        // Start runs with CanScan already true.
        canScan = true;
        detectGloveTimer = timeToDetectGlove;

        if (OnCanScan != null)
            OnCanScan();
    }

    /// <summary>
    /// Waits 0.2 seconds, then shows the detected screen, restores the home canvas image and
    /// unloads the scan scene.
    /// </summary>
    IEnumerator QuitScreen()
    {
        yield return Yielders.WaitForSeconds(0.2f);
        UIManager.ShowView<GauntletDetectedScreen>(ViewLayers.Main);
        HomeMenuManager.Instance.SetCanvasImageActive(true);
        SceneManager.UnloadSceneAsync("ScanGauntletScene");
    }
}
