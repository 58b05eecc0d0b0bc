using UnityEngine;

/// <summary>
/// This class handle the bumblebee mask setup screen
/// </summary>
public class BumbleBeeMaskSetupScreen : UI.View
{
    private bool buttonPressed;
    private MaskSetupScreenViewInfo info;
    float waitMash = 0.3f;
    /// <summary>
    /// This method initialize the bumblebee mask setup screen elements
    /// </summary>
    /// <param name="viewInfo">View info dictionnary</param>
    public override void Init(UI.IViewInfo viewInfo)
    {
        base.Init(viewInfo);
        // Any other view info type leaves info null, and every branch then behaves as if the
        // screen was not opened from settings.
        info = viewInfo as MaskSetupScreenViewInfo;

        if (info != null && info.settingOrigin)
        {
            Manager<AnalyticManager>.Instance.AnalyticEvent("settings-setup",
                "steps", "steps5-ar-google");
        }
    }
    
    /// <summary>
    /// Callback method for the done button
    /// </summary>
    public void DonePressed()
    {
        if (waitMash > 0f)
            return;
        waitMash = 1f;

        Manager<GameManager>.Instance.PlayTapSound();
        buttonPressed = true;

        //if the user is opening the bumblebeemaskscreen from the settings screen
        if (info != null && info.settingOrigin) UI.UIManager.ShowView<SettingsScreen>(UI.ViewLayers.Main);
        else if (Manager<Audio.AudioManager>.Instance.MusicEnabled)
            UI.UIManager.ShowView<MusicSelectionScreen>(UI.ViewLayers.Main);
        else
        {
            Manager<GameManager>.Instance.IsAirPlaneMode();
        }
    }

    /// <summary>
    /// The lockout does not count down during UI transitions, so the 0.3 s and 1 s waits only run
    /// while this screen is idle.
    /// </summary>
    private void Update()
    {
        if (UI.UIManager.Transitioning)
        {
            return;
        }

        waitMash -= Time.deltaTime;
    }

    /// <summary>
    /// Callback method for the back button
    /// </summary>
    public void BackPressed()
    {
        if (waitMash > 0f)
            return;
        waitMash = 1f;
        Manager<GameManager>.Instance.PlayCloseTapSound();
        buttonPressed = true;

        //if the user opened this screen from the settings screen
        if (info != null && info.settingOrigin)
        {
            // The settings origin is passed on only in this branch. Otherwise VisionSetupScreen
            // gets no view info.
            var viewInfo = new MaskSetupScreenViewInfo {settingOrigin = true};
            UI.UIManager.ShowView<VisionSetupScreen>(UI.ViewLayers.Main, viewInfo);
        }
        else
        {
            //Navigate to vision steup screen
            UI.UIManager.ShowView<VisionSetupScreen>(UI.ViewLayers.Main);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void HelpClicked()
    {
        // This guard uses buttonPressed, not waitMash. Done and Back also set it and nothing here
        // resets it, so help opens at most once per screen instance and never after those buttons.
        if (buttonPressed) return;
        buttonPressed = true;

        Manager<GameManager>.Instance.PlayTapSound();

        HelpInfoScreenViewInfo viewInfo;
        //if the user is opening the setup screen from the settings screen
        if (info != null && info.settingOrigin)
            viewInfo = new HelpInfoScreenViewInfo { screenOrigin = HelpScreen.Origins.SETTINGS_SETUP5 };
        else viewInfo = new HelpInfoScreenViewInfo { screenOrigin = HelpScreen.Origins.SETUP5 };

        UI.UIManager.ShowView<HelpScreen>(UI.ViewLayers.Main, viewInfo);
    }
}

public class DownloadPopup : UI.View
{
    [SerializeField] private TMPro.TextMeshProUGUI additionalDataText;
    [SerializeField] private Localization.TextID descriptionDownloadTextid;
    
    private AppLauncher appLauncherScript;
    float waitMash = 0.3f;
    public override void Init(UI.IViewInfo viewInfo)
    {
        base.Init(viewInfo);

        var downloadPopupInfo = viewInfo as DownloadPopupInfo;
        // Without DownloadPopupInfo, appLauncherScript stays null and both buttons throw when
        // pressed.
        if (downloadPopupInfo == null) return;
        appLauncherScript = downloadPopupInfo.appLauncher;

        SetTotalSizeText(downloadPopupInfo.totalDownloadSize);
    }

    /// <summary>
    /// Download popup 'Download' button callback
    /// </summary>
    public void DownloadPressed()
    {
        if (waitMash > 0f)
            return;
        waitMash = 1f;

        Manager<GameManager>.Instance.PlayTapSound();

        appLauncherScript.StartAssetsBundleUpdate();
        UI.UIManager.CloseView(this);
    }

    /// <summary>
    /// Download popup 'Cancel' button callback
    /// </summary>
    public void CancelPressed()
    {
        if (waitMash > 0f)
            return;
        waitMash = 1f;

        Manager<GameManager>.Instance.PlayTapSound();
        appLauncherScript.CloseAppLauncher();
    }
    
    private void Update()
    {
        // As with the setup screen, the press lockout is frozen while the UI manager is
        // transitioning.
        if (UI.UIManager.Transitioning)
        {
            return;
        }

        if (waitMash > 0f)
        {
            waitMash -= Time.deltaTime;
        }
    }

    private void SetTotalSizeText(long downloadSize)
    {
        // Integer division truncates: 5,500,000 bytes gives 5, and anything under 1 MB shows as 0.
        long downloadSizeMB = downloadSize / 1024 / 1024;
        additionalDataText.text = string.Format(descriptionDownloadTextid, downloadSizeMB);
    }
}

public class DownloadPopupInfo : UI.IViewInfo
{
    public long totalDownloadSize;
    public AppLauncher appLauncher;
}
