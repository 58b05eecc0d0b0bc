/*
 * Screen offering scan, continue and back buttons. Init disables the scan and continue buttons and
 * starts a coroutine. If HomeMenuManager preloaded the stinger sound, the coroutine waits for it
 * to load, plays it when voice-over is on and holds until about a second before the sound ends. It
 * then re-enables both buttons. Each handler is gated by the shared waitMash timer, which Update
 * counts down outside screen transitions.
 */
using System.Collections;
using Audio;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Manager;
using UI;
using Utils;

public class GauntletDetectedScreenViewInfo : IViewInfo
{
    public bool settingOrigin;
}

public class GauntletDetectedScreen : View
{
    [UnityEngine.SerializeField]
    private UButton scanWeaponButton;

    [UnityEngine.SerializeField]
    private UButton continueButton;

    [UnityEngine.SerializeField]
    private AssetPath opSpecialStingerPath;

    private IAssetRequest<AudioItem> opSpecialStinger;

    /// <summary>
    /// Tap lock in seconds: handlers do nothing while it is positive and set it to 1 when they act,
    /// so the first 0.3 s on screen also ignores taps.
    /// </summary>
    private float waitMash = 0.3f;

    public void ConfirmPressed()
    {
        if (waitMash > 0)
            return;

        waitMash = 1f;

        Manager<GameManager>.Instance.PlayTapSound();

        Manager<GameManager>.Instance.ShowScanRolePlayItem();
    }

    public void ContinuePressed()
    {

        if (waitMash > 0)
            return;

        waitMash = 1f;

        Manager<GameManager>.Instance.IsRolePlay = false;

        Manager<GameManager>.Instance.PlayTapSound();

        // Players who haven't seen the video tutorial get an IMPORTANT popup. GenericPopup runs
        // its callback when the popup is dismissed, and that callback opens the mask setup screen.
        if (Manager<GameManager>.Instance.HasSeenVideoTuto)
        {
            if (Manager<AudioManager>.Instance.MusicEnabled)
                UIManager.ShowView<MusicSelectionScreen>(ViewLayers.Main);
            else
                Manager<GameManager>.Instance.IsAirPlaneMode();
        }
        else
        {
            GenericPopupInfo viewInfo = new GenericPopupInfo() { reason = REASON_POPUP.IMPORTANT, callback = delegate () { UIManager.ShowView<MaskSetupScreen>(ViewLayers.Main); } };
            UIManager.ShowView<GenericPopup>(ViewLayers.Prompt, viewInfo);
        }
    }

    public void BackPressed()
    {
        if (waitMash > 0)
            return;

        waitMash = 1f;

        Manager<GameManager>.Instance.PlayCloseTapSound();

        UIManager.ShowView<SetUpGauntletScreen>(ViewLayers.Main);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Stops the button coroutine so it no longer runs once the view is destroyed.
        StopAllCoroutines();
    }

    private void Update()
    {
        if (UIManager.Transitioning)
            return;

        if (waitMash > 0)
            waitMash -= UnityEngine.Time.deltaTime;
    }

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);

        scanWeaponButton.Interactable = false;
        continueButton.Interactable = false;

        StartCoroutine(ToggleButtonOnCoroutine());
    }

    private IEnumerator ToggleButtonOnCoroutine()
    {
        if (AbstractScopedManager<HomeMenuManager>.Instance.IsPreloadedAudio(opSpecialStingerPath))
        {
            // Polls every 0.1 s until the preloaded clip reports as loaded.
            while (!AbstractScopedManager<HomeMenuManager>.Instance.IsAudioLoaded(opSpecialStingerPath))
                yield return Yielders.WaitForSeconds(0.1f);

            opSpecialStinger = AbstractScopedManager<HomeMenuManager>.Instance.GetPreloadedAudio(opSpecialStingerPath);

            if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
                AudioManager.Play(opSpecialStinger.Asset);

            // Waits one second less than the first sub-item's clip, e.g. a 3.5 s clip gives 2.5 s,
            // so the buttons unlock shortly before the sound ends.
            yield return Yielders.WaitForSeconds(opSpecialStinger.Asset.subItems[0].audioClip.length - 1f);
        }

        // Reached at once when no stinger was preloaded.
        scanWeaponButton.Interactable = true;
        continueButton.Interactable = true;
    }
}
