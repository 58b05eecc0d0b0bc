/*
 * A setup screen whose Done, Back and Help buttons share one cooldown, waitMash. Update counts it
 * down only while UIManager is not transitioning. A press that comes while it is still positive is
 * dropped, and an accepted press resets it to one second. When the view info has settingOrigin
 * set, Init sends an analytics event and each button stays in the settings flow. With no info, or
 * info of another type, Back returns home instead.
 */
using UI;
using UnityEngine;

public class MarkerInfoScreenViewInfo : IViewInfo
{
    public bool settingOrigin;
}

/// <summary>
/// Setup step 1: how to place the markers. Done goes on to the gauntlet setup.
/// </summary>
public class MarkerInfoScreen : View
{
    private MarkerInfoScreenViewInfo info;

    /// <summary>
    /// Starts at 0.3 so taps in the screen's first 0.3 seconds of non-transition time are ignored.
    /// </summary>
    private float waitMash = 0.3f;

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);
        info = viewInfo as MarkerInfoScreenViewInfo;

        if (info != null && info.settingOrigin)
        {
            Manager<AnalyticManager>.Instance.AnalyticEvent("settings-setup", "steps", "steps1-marker");
        }
    }

    private void Update()
    {
        if (UIManager.Transitioning)
            return;

        waitMash -= Time.deltaTime;
    }

    public void DonePressed()
    {
        if (waitMash > 0f)
            return;
        waitMash = 1f;
        Manager<GameManager>.Instance.PlayTapSound();

        if (info != null && info.settingOrigin)
            UIManager.ShowView<SetUpGauntletScreen>(ViewLayers.Main, new SetUpGauntletScreenViewInfo { settingOrigin = true });
        else
            UIManager.ShowView<SetUpGauntletScreen>(ViewLayers.Main);
    }

    public void BackPressed()
    {
        if (waitMash > 0f)
            return;
        waitMash = 1f;
        Manager<GameManager>.Instance.PlayCloseTapSound();

        if (info != null && info.settingOrigin)
            UIManager.ShowView<SettingsScreen>(ViewLayers.Main);
        else
            Manager<GameManager>.Instance.ShowHomeScreen();
    }

    public void HelpClicked()
    {
        if (waitMash > 0f)
            return;
        waitMash = 1f;
        Manager<GameManager>.Instance.PlayTapSound();

        HelpInfoScreenViewInfo viewInfo = new HelpInfoScreenViewInfo();
        viewInfo.screenOrigin = info != null && info.settingOrigin ? HelpScreen.Origins.SETTINGS_SETUP2 : HelpScreen.Origins.SETUP2;
        UIManager.ShowView<HelpScreen>(ViewLayers.Main, viewInfo);
    }
}
