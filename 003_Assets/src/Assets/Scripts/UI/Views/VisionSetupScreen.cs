/*
 * Setup step screen with Done, Back and Help buttons that open the next or previous mask setup
 * screen or help. waitMash is a debounce countdown: it starts at 0.3 s and falls only while
 * UIManager is not transitioning. Done and Back are ignored until it reaches 0, and each accepted
 * press resets it to 1 s. The settingOrigin flag from the view info is passed on to the next
 * screen and picks the help origin.
 */
using UI;
using UnityEngine;

public class VisionSetupScreen : View
{
    private bool buttonPressed;

    private MaskSetupScreenViewInfo info;

    private float waitMash = .3f;

    /// <summary>
    /// Triggered when the DONE button is pressed
    /// </summary>
    public void DonePressed()
    {
        // E.g. a Done press 0.2 s after an accepted press, with waitMash at 0.8, is ignored.
        if (waitMash >0)
        {
            return;
        }

        waitMash = 1;
        Manager<GameManager>.Instance.PlayTapSound();
        buttonPressed = true;

        if (info != null && info.settingOrigin)
        {
            MaskSetupScreenViewInfo maskSetupInfo = new MaskSetupScreenViewInfo();
            maskSetupInfo.settingOrigin = true;

            UIManager.ShowView<BumbleBeeMaskSetupScreen>(ViewLayers.Main, maskSetupInfo);
        }
        else
        {
            UIManager.ShowView<BumbleBeeMaskSetupScreen>(ViewLayers.Main);
        }
    }

    protected void Update()
    {
        if (UIManager.Transitioning)
        {
            return;
        }
        waitMash -= Time.deltaTime;
    }

    /// <summary>
    /// Triggered when the BACK button is pressed
    /// </summary>
    public void BackPressed()
    {
        if (waitMash > 0)
        {
            return;
        }

        waitMash = 1;

        buttonPressed = true;

        Manager<GameManager>.Instance.PlayCloseTapSound();

        if (info != null && info.settingOrigin)
        {
            MaskSetupScreenViewInfo viewInfo = new MaskSetupScreenViewInfo();
            viewInfo.settingOrigin = true;
            UIManager.ShowView<MaskSetupScreen>(ViewLayers.Main, viewInfo);
        }
        else
        {
            UIManager.ShowView<MaskSetupScreen>(ViewLayers.Main);
        }
    }

    /// <summary>
    /// Triggered when the HELP button is pressed
    /// </summary>
    public void HelpClicked()
    {
        // Help uses buttonPressed instead, which every button sets and nothing here clears, so
        // Help works once and not after Done or Back.
        if (buttonPressed)
        {
            return;
        }

        buttonPressed = true;

        Manager<GameManager>.Instance.PlayTapSound();

        HelpInfoScreenViewInfo viewInfo;

        if (info != null && info.settingOrigin)
        {
            viewInfo = new HelpInfoScreenViewInfo();
            viewInfo.screenOrigin = HelpScreen.Origins.SETTINGS_SETUP4;
        }
        else
        {
            viewInfo = new HelpInfoScreenViewInfo();
            viewInfo.screenOrigin = HelpScreen.Origins.SETUP4;
        }

        UIManager.ShowView<HelpScreen>(ViewLayers.Main, viewInfo);
    }

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);
        // Null or other info types leave info null, meaning the non-settings path.
        info = viewInfo as MaskSetupScreenViewInfo;

        if (info != null)
        {
            if (info.settingOrigin)
            {
                // Analytics are sent only for the settings flow.
                Manager<AnalyticManager>.Instance.AnalyticEvent("settings-setup", "steps", "steps4-vision");
            }
        }
    }
}
