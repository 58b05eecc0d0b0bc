/*
 * A setup view with scan, back and help actions whose behaviour depends on settingOrigin in the
 * view info. When opened from settings, it hides the scan button, logs an analytics step, and
 * routes each action to screens flagged as settings-origin. Otherwise it hides the done button and
 * keeps scanning disabled until a camera-access reply reaches ReceivedCamAccess. waitMash
 * debounces input: Update counts it down except during UI transitions, each action is ignored
 * while it is above zero, and an accepted action sets it to one second.
 */
using HeroVisionCore.Engine.Manager;
using UI;
using UnityEngine;

public class SetUpGauntletScreen : View
{
    [SerializeField]
    UButton scanButton;

    [SerializeField]
    GameObject doneButton;

    /// <summary>
    /// Starting at 0.3 makes taps in the first 0.3 s after the view appears do nothing.
    /// </summary>
    private float waitMash = 0.3f;

    SetUpGauntletScreenViewInfo info;

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);
        info = viewInfo as SetUpGauntletScreenViewInfo;

        if (info != null && info.settingOrigin)
        {
            Manager<AnalyticManager>.Instance.AnalyticEvent("settings-setup", "steps", "steps2-gauntlet");
            scanButton.gameObject.SetActive(false);
        }
        else
        {
            scanButton.Interactable = false;
            doneButton.SetActive(false);
            CameraAccess();
        }
    }

    void Update()
    {
        if (UIManager.Transitioning)
            return;

        if (waitMash > 0f)
            waitMash -= Time.deltaTime;
    }

    public void ScanSelected()
    {
        if (waitMash > 0f)
            return;

        waitMash = 1f;
        Manager<GameManager>.Instance.PlayTapSound();

        if (info != null && info.settingOrigin)
        {
            // This local shadows the info field; it only flags the next screen as opened from
            // settings.
            MaskSetupScreenViewInfo info = new MaskSetupScreenViewInfo();
            info.settingOrigin = true;
            UIManager.ShowView<MaskSetupScreen>(ViewLayers.Main, info);
        }
        else
        {
            Manager<GameManager>.Instance.ShowScanGauntlet(true);
        }
    }

    public void BackSelected()
    {
        if (waitMash > 0f)
            return;

        waitMash = 1f;
        Manager<GameManager>.Instance.PlayCloseTapSound();

        if (info != null && info.settingOrigin)
        {
            MarkerInfoScreenViewInfo info = new MarkerInfoScreenViewInfo();
            info.settingOrigin = true;
            UIManager.ShowView<MarkerInfoScreen>(ViewLayers.Main, info);
        }
        else
        {
            UIManager.ShowView<MarkerInfoScreen>(ViewLayers.Main, null);
        }
    }

    public void HelpClicked()
    {
        if (waitMash > 0f)
            return;

        waitMash = 1f;
        Manager<GameManager>.Instance.PlayTapSound();

        if (info != null && info.settingOrigin)
        {
            HelpInfoScreenViewInfo helpInfo = new HelpInfoScreenViewInfo();
            helpInfo.screenOrigin = HelpScreen.Origins.SETTINGS_SETUP1;
            UIManager.ShowView<HelpScreen>(ViewLayers.Main, helpInfo);
        }
        else
        {
            HelpInfoScreenViewInfo helpInfo = new HelpInfoScreenViewInfo();
            helpInfo.screenOrigin = HelpScreen.Origins.SETUP1;
            UIManager.ShowView<HelpScreen>(ViewLayers.Main, helpInfo);
        }
    }

    private void CameraAccess()
    {
        // Passes this object's name and the string "ReceivedCamAccess". That method has no caller
        // inside this class, so the two names must stay in step with the callback.
        MiscWrapper.HasCameraAccess(gameObject.name, "ReceivedCamAccess");
    }

    private void ReceivedCamAccess(string response)
    {
        // bool.Parse accepts "True" or "False" in any case and throws on any other text.
        bool hasCamAccess = bool.Parse(response);

        // Without access, scanning stays disabled and a camera prompt opens on the prompt layer.
        if (!hasCamAccess)
        {
            scanButton.Interactable = false;
            GenericPopupInfo popupInfo = new GenericPopupInfo();
            popupInfo.reason = REASON_POPUP.NEED_CAMERA;
            UIManager.ShowView<GenericPopup>(ViewLayers.Prompt, popupInfo);
        }
        else
        {
            scanButton.Interactable = true;
        }
    }
}
