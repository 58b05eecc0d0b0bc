/*
 * Runs the start-of-game setup sequence. Init starts a coroutine that requests five voice-over
 * clips from the asset bundle manager one after another, skipping any whose path is empty. Start
 * hides both scan panels and plays the initializing voice, after a five-second wait when stereo is
 * selected, then sets IsSetupReady. ShowScanGauntlet, GauntletFound, ShowScanMarker and
 * MarkerFound switch panels, and each starts a coroutine that waits for its clip before playing it
 * at priority 9 when voice-over is enabled. Update hides the shield popup five seconds after
 * ShowShieldPopup, and OnDestroy stops the coroutines and unloads every requested clip.
 */
using Torrotor.Framework.AssetBundle;
using Audio;
using Inspector;
using Managers;
using System.Collections;
using UnityEngine;

// This class handles all the visuals and audio that appears at the start of the game
public class HudSetup : MonoBehaviour
{
    [Inspect]
    [SerializeField]
    protected GameObject scanGauntlet;

    [Inspect]
    [SerializeField]
    protected GameObject scanMarker;

    [Inspect]
    [SerializeField]
    protected GameObject shieldPopup;

    private bool isStereoMode;

    private bool gauntletRotationSet;
    private bool markerRotationSet;
    private bool haveFoundFirstMarker;

    public bool IsSetupReady { set; get; }

    [SerializeField]
    private AssetPath opInitializingPath;

    private IAssetRequest<AudioItem> opInitializingVoice;

    [SerializeField]
    private AssetPath opCalibrateWeaponPath;

    private IAssetRequest<AudioItem> opCalibrateWeaponVoice;

    [SerializeField]
    private AssetPath opWeaponCalibratedPath;

    private IAssetRequest<AudioItem> opWeaponCalibratedVoice;

    [SerializeField]
    private AssetPath opActivateBasePath;

    private IAssetRequest<AudioItem> opActivateBaseVoice;

    [SerializeField]
    private AssetPath opBaseActivatesPath;

    private IAssetRequest<AudioItem> opBaseActivatesVoice;

    /// <summary>
    /// -1 marks the popup timer as idle; Update counts down only while the value differs from -1.
    /// </summary>
    private float shieldTimer = -1f;

    public void Init(bool isStereoMode)
    {
        this.isStereoMode = isStereoMode;
        StartCoroutine(PreloadAudio());
    }

    /// <summary>
    /// Each request is awaited before the next one starts, so later clips begin loading only after
    /// earlier ones finish. A field stays null until its request starts, and the play coroutines
    /// treat that as not yet loaded.
    /// </summary>
    private IEnumerator PreloadAudio()
    {
        if (!opInitializingPath.IsNullOrEmpty())
        {
            opInitializingVoice = AssetBundleManager.Instance.GetAsset<AudioItem>(opInitializingPath);

            yield return opInitializingVoice;
        }

        if (!opCalibrateWeaponPath.IsNullOrEmpty())
        {
            opCalibrateWeaponVoice = AssetBundleManager.Instance.GetAsset<AudioItem>(opCalibrateWeaponPath);

            yield return opCalibrateWeaponVoice;
        }

        if (!opWeaponCalibratedPath.IsNullOrEmpty())
        {
            opWeaponCalibratedVoice = AssetBundleManager.Instance.GetAsset<AudioItem>(opWeaponCalibratedPath);

            yield return opWeaponCalibratedVoice;
        }

        if (!opActivateBasePath.IsNullOrEmpty())
        {
            opActivateBaseVoice = AssetBundleManager.Instance.GetAsset<AudioItem>(opActivateBasePath);

            yield return opActivateBaseVoice;
        }

        if (!opBaseActivatesPath.IsNullOrEmpty())
        {
            opBaseActivatesVoice = AssetBundleManager.Instance.GetAsset<AudioItem>(opBaseActivatesPath);

            yield return opBaseActivatesVoice;
        }
    }

    public void ShowScanGauntlet()
    {
        scanGauntlet.SetActive(true);
        scanMarker.SetActive(false);

        gauntletRotationSet = true;

        StartCoroutine(PlayCalibrateWeaponVoice());
    }

    public void GauntletFound()
    {
        // The panel's own flag is cleared first, which stops its repeating hand-in-front reminder.
        scanGauntlet.GetComponent<InGameScanGauntlet>().GauntletFound();

        StartCoroutine(PlayWeaponCalibratedVoice());
    }
    
    public void ShowScanMarker()
    {
        // Clearing the flag and resetting the marker component lets MarkerFound run again for a
        // fresh scan.
        haveFoundFirstMarker = false;
        scanMarker.GetComponent<InGameScanMarker>().Reset();

        scanGauntlet.SetActive(false);
        scanMarker.SetActive(true);

        markerRotationSet = true;

        StartCoroutine(PlayActivateBaseVoice());
    }

    public void ShowShieldPopup()
    {
        shieldPopup.SetActive(true);
        // Five seconds until Update hides the popup; calling this again restarts the count.
        shieldTimer = 5f;
    }

    public void HideScreen()
    {
        scanGauntlet.SetActive(false);
        scanMarker.SetActive(false);
    }

    public void MarkerFound()
    {
        // Only the first detection after ShowScanMarker gets through, so the handler is subscribed
        // once and the voice plays once.
        if(haveFoundFirstMarker)
            return;

        haveFoundFirstMarker = true;

        // DetectionDone removes itself, so each subscription reaches GameplayManager once.
        scanMarker.GetComponent<InGameScanMarker>().OnDetectionDone += DetectionDone;

        StartCoroutine(MarkerFoundVoiceOver());
    }

    private IEnumerator MarkerFoundVoiceOver()
    {
        scanMarker.GetComponent<InGameScanMarker>().MarkerFound = true;

        yield return StartCoroutine(PlayBaseActivatedVoice());

        // Waits the length of the first sub-item's clip, even with voice-over off, so FoundMarker
        // comes after the voice. With an empty path the field stays null and FoundMarker runs at
        // once.
        if (opBaseActivatesVoice != null)
            yield return Yielders.WaitForSeconds(opBaseActivatesVoice.Asset.subItems[0].audioClip.length);

        scanMarker.GetComponent<InGameScanMarker>().FoundMarker();
    }

    #region Internal Functions
    private void Start()
    {
        scanGauntlet.SetActive(false);
        scanMarker.SetActive(false);

        StartCoroutine(InitializingVoice());
    }

    private void OnDestroy()
    {
        // Coroutines are stopped so none goes on to play or wait on a clip while the requests are
        // being unloaded.
        StopAllCoroutines();

        DestroyLoadedVoices();
    }
    #endregion

    private void DestroyLoadedVoices()
    {
        if (opInitializingVoice != null)
        {
            opInitializingVoice.Unload();
            opInitializingVoice = null;
        }

        if (opCalibrateWeaponVoice != null)
        {
            opCalibrateWeaponVoice.Unload();
            opCalibrateWeaponVoice = null;
        }

        if (opWeaponCalibratedVoice != null)
        {
            opWeaponCalibratedVoice.Unload();
            opWeaponCalibratedVoice = null;
        }

        if (opActivateBaseVoice != null)
        {
            opActivateBaseVoice.Unload();
            opActivateBaseVoice = null;
        }

        if (opBaseActivatesVoice != null)
        {
            opBaseActivatesVoice.Unload();
            opBaseActivatesVoice = null;
        }
    }

    private IEnumerator InitializingVoice()
    {
        // In stereo mode the initializing voice is held back five seconds.
        if (Manager<GameManager>.Instance.IsStereoSelected)
            yield return Yielders.WaitForSeconds(5f);

        if (!opInitializingPath.IsNullOrEmpty())
        {
            // Polling covers Start running before Init has begun the preload; the loop ends once
            // the request exists and its asset has loaded.
            while (opInitializingVoice == null || opInitializingVoice.Asset == null)
                yield return Yielders.WaitForSeconds(0.1f);

            if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
            {
                GameplayManager.Instance.PlayNewVoice(opInitializingVoice.Asset, 9);
                // Readiness waits for the clip length only when the voice plays, so with
                // voice-over off setup is ready straight away.
                yield return Yielders.WaitForSeconds(opInitializingVoice.Asset.subItems[0].audioClip.length);
            }
        }

        IsSetupReady = true;
    }

    /// <summary>
    /// Each of the four step voices follows this pattern: stop on an empty path, poll every 0.1 s
    /// for the loaded asset, then play only if voice-over is on. Unlike the initializing voice,
    /// none of them waits for its clip to end.
    /// </summary>
    private IEnumerator PlayCalibrateWeaponVoice()
    {
        if (opCalibrateWeaponPath.IsNullOrEmpty())
            yield break;

        while (opCalibrateWeaponVoice == null || opCalibrateWeaponVoice.Asset == null)
            yield return Yielders.WaitForSeconds(0.1f);

        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
            GameplayManager.Instance.PlayNewVoice(opCalibrateWeaponVoice.Asset, 9);
    }

    private IEnumerator PlayWeaponCalibratedVoice()
    {
        if (opWeaponCalibratedPath.IsNullOrEmpty())
            yield break;

        while (opWeaponCalibratedVoice == null || opWeaponCalibratedVoice.Asset == null)
            yield return Yielders.WaitForSeconds(0.1f);

        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
            GameplayManager.Instance.PlayNewVoice(opWeaponCalibratedVoice.Asset, 9);
    }

    private IEnumerator PlayActivateBaseVoice()
    {
        if (opActivateBasePath.IsNullOrEmpty())
            yield break;

        while (opActivateBaseVoice == null || opActivateBaseVoice.Asset == null)
            yield return Yielders.WaitForSeconds(0.1f);

        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
            GameplayManager.Instance.PlayNewVoice(opActivateBaseVoice.Asset, 9);
    }

    private IEnumerator PlayBaseActivatedVoice()
    {
        if (opBaseActivatesPath.IsNullOrEmpty())
            yield break;

        while (opBaseActivatesVoice == null || opBaseActivatesVoice.Asset == null)
            yield return Yielders.WaitForSeconds(0.1f);

        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
            GameplayManager.Instance.PlayNewVoice(opBaseActivatesVoice.Asset, 9);
    }

    private void DetectionDone()
    {
        scanMarker.GetComponent<InGameScanMarker>().OnDetectionDone -= DetectionDone;
        GameplayManager.Instance.DetectionDone();
    }

    public void HideShieldPopup()
    {
        shieldPopup.SetActive(false);
    }

    void Update()
    {
        // Counts down only after ShowShieldPopup has replaced the idle value.
        if(shieldTimer != -1f)
        {
            shieldTimer -= Time.deltaTime; 

            if(shieldTimer < 0f)
            {
                HideShieldPopup();
            }
        }
    }
}
