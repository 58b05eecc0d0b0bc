/*
 * Runs a role-play item scan in its own scene. It waits for HomeMenuManager and then shows the
 * scan screen. Scanning and a countdown start when the screen reports ready. A HandFound call
 * before the countdown ends sets GameManager.IsRolePlay and logs analytics. After one second it
 * shows the detected screen and unloads the scene. On timeout it shows an error popup and unloads
 * the scene instead. Listeners follow the session through OnCanScan and OnRestartScan.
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

public class ScanRolePlay : MonoBehaviour
{
    /// <summary>
    /// Set only by HandFound, and written to GameManager again in QuitScreen.
    /// </summary>
    private bool isRolePlay;
    private bool canScan;
    private bool scanDone;
    private bool gloveDetected;

    [SerializeField]
    private float timeToDetectGlove = 15f;
    private float detectGloveTimer;

    /// <summary>
    /// Set in Start and cleared in OnDestroy. RolePlayScanListener polls until it is not null.
    /// </summary>
    private static ScanRolePlay instance;

    public event GenericEventHandler OnCanScan;
    public event GenericEventHandler OnRestartScan;

    public static ScanRolePlay Instance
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
    /// gloveDetected blocks repeated reports and stops the countdown. GameManager is updated at
    /// once, before the one-second delay.
    /// </summary>
    public void HandFound()
    {
        if (gloveDetected)
            return;

        gloveDetected = true;
        isRolePlay = true;
        GameManager.Instance.IsRolePlay = true;

        Dictionary<string, string> attributes = new Dictionary<string, string>();
        attributes.Add("status", "success");
        attributes.Add("fail-reasons", "stinger-detected");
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
        while (HomeMenuManager.Instance == null)
        {
            yield return null;
        }
        // Subscribed before ShowView so that the call for this screen is caught.
        UIManager.OnShowedView += ViewShowed;
        UIManager.ShowView<ScanRolePlayScreen>(ViewLayers.Main);

        StartScan();
    }

    /// <summary>
    /// OnRestartScan fires only after a finished scan. On the first call nothing is raised.
    /// </summary>
    private void StartScan()
    {
        if (scanDone && OnRestartScan != null)
            OnRestartScan();
        scanDone = false;
        gloveDetected = false;
    }

    void ViewShowed(IView screen, IViewInfo viewInfo)
    {
        // Unsubscribes on the first view shown and casts it to ScanRolePlayScreen, so that view
        // must be the scan screen.
        UIManager.OnShowedView -= ViewShowed;
        ((ScanRolePlayScreen)screen).OnReadyToScan += StartingScan;
        HomeMenuManager.Instance.SetCanvasImageActive(false);
    }

    /// <summary>
    /// Runs only after StartingScan has set the timer. With the default of 15, NothingDetect fires
    /// after about 15 seconds without a report.
    /// </summary>
    private void DetectGloveWait()
    {
        if (gloveDetected || detectGloveTimer <= 0f)
            return;

        detectGloveTimer -= Time.deltaTime;

        if (detectGloveTimer <= 0f)
        {
            // The value is clamped to zero, so the early return stops any second call to
            // NothingDetect.
            detectGloveTimer = 0f;
            NothingDetect();
        }
    }

    private void NothingDetect()
    {
        canScan = false;
        UIManager.ShowView<ScanRolePlayErrorPopUp>(ViewLayers.Main);
        HomeMenuManager.Instance.SetCanvasImageActive(true);
        SceneManager.UnloadSceneAsync("ScanRolePlayItem");
    }

    private void ScanDone()
    {
        // Guards against starting QuitScreen twice.
        if (scanDone)
            return;
        scanDone = true;
        canScan = false;
        StartCoroutine(QuitScreen());
    }

    private void StartingScan(IView screen)
    {
        ((ScanRolePlayScreen)screen).OnReadyToScan -= StartingScan;
        // Scanning is enabled and the countdown started before listeners are told, so CanScan is
        // already true when they start.
        canScan = true;
        detectGloveTimer = timeToDetectGlove;

        if (OnCanScan != null)
            OnCanScan();
    }

    /// <summary>
    /// Waits one second, sets IsRolePlay again, then shows the detected screen, restores the home
    /// canvas image and unloads the scan scene.
    /// </summary>
    IEnumerator QuitScreen()
    {
        yield return Yielders.WaitForSeconds(1f);
        GameManager.Instance.IsRolePlay = isRolePlay;
        UIManager.ShowView<RolePlayDetectedScreen>(ViewLayers.Main);
        HomeMenuManager.Instance.SetCanvasImageActive(true);
        SceneManager.UnloadSceneAsync("ScanRolePlayItem");
    }
}
