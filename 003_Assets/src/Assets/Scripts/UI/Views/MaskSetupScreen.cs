/*
 * A setup screen between the gauntlet setup and the vision setup, whose Done, Back and Help
 * buttons share one cooldown, waitMash. Update counts it down only while UIManager is not
 * transitioning. A press while it is still positive does nothing, and an accepted press resets it
 * to one second, so a second tap within that second is dropped. When the view info has
 * settingOrigin set, Init sends an analytics event and both directions pass settingOrigin on;
 * otherwise the neighbouring screens are shown without info.
 */
using UI;
using UnityEngine;

public class MaskSetupScreenViewInfo : IViewInfo
{
    public bool settingOrigin;
}

/// <summary>
/// Setup step 3: put the phone in the mask. Done goes on to the vision setup, back to the gauntlet setup.
/// </summary>
public class MaskSetupScreen : View
{
    private MaskSetupScreenViewInfo info;

    /// <summary>
    /// Positive at start, so taps in the first 0.3 seconds after opening are dropped.
    /// </summary>
    private float waitMash = 0.3f;

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);
        info = viewInfo as MaskSetupScreenViewInfo;

        if (info != null && info.settingOrigin)
        {
            Manager<AnalyticManager>.Instance.AnalyticEvent("settings-setup", "steps", "steps3-mask");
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
            UIManager.ShowView<VisionSetupScreen>(ViewLayers.Main, new MaskSetupScreenViewInfo { settingOrigin = true });
        else
            UIManager.ShowView<VisionSetupScreen>(ViewLayers.Main);
    }

    public void BackPressed()
    {
        if (waitMash > 0f)
            return;
        waitMash = 1f;
        Manager<GameManager>.Instance.PlayCloseTapSound();

        if (info != null && info.settingOrigin)
            UIManager.ShowView<SetUpGauntletScreen>(ViewLayers.Main, new SetUpGauntletScreenViewInfo { settingOrigin = true });
        else
            UIManager.ShowView<SetUpGauntletScreen>(ViewLayers.Main);
    }

    public void HelpClicked()
    {
        if (waitMash > 0f)
            return;
        waitMash = 1f;
        Manager<GameManager>.Instance.PlayTapSound();

        HelpInfoScreenViewInfo viewInfo = new HelpInfoScreenViewInfo();
        viewInfo.screenOrigin = info != null && info.settingOrigin ? HelpScreen.Origins.SETTINGS_SETUP3 : HelpScreen.Origins.SETUP3;
        UIManager.ShowView<HelpScreen>(ViewLayers.Main, viewInfo);
    }
}
