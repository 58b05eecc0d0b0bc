/*
 * Presents the help topic menu and routes the back button to the screen that opened it. Init
 * stores the origin, which arrives in a HelpInfoScreenViewInfo. BackPressed reads that origin to
 * pick the view to show. HelpTopicClicked stamps the same origin onto the chosen topic's content
 * info, so the content screen can return along the same path. Update counts down the shared
 * waitMash timer, and both BackPressed and Update use it to ignore repeated taps.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HelpScreen : View
{
    /// <summary>
    /// Plain SETUPn values return to setup step n. SETTINGS_SETUPn values return to the same step,
    /// but flag it as reached from settings.
    /// </summary>
    public enum Origins
    {
        SETUP1,
        SETUP2,
        SETUP3,
        SETUP4,
        SETUP5,
        SETTINGS,
        SETTINGS_SETUP1,
        SETTINGS_SETUP2,
        SETTINGS_SETUP3,
        SETTINGS_SETUP4,
        SETTINGS_SETUP5
    }

    /// <summary>
    /// Serialized content descriptors, indexed by the topic button's index; each entry is changed
    /// in place on every click.
    /// </summary>
    [SerializeField] private List<HelpContentScreenViewInfo> viewInfoList;
    private HelpInfoScreenViewInfo info;
    private bool buttonPressed;
    /// <summary>
    /// Starts positive, so back presses in the first 0.3 s of unpaused time after the screen
    /// appears are ignored.
    /// </summary>
    private float waitMash = 0.3f;

    public void BackPressed()
    {
        // Debounce: after an accepted press, further presses are ignored for about one second of
        // non-transition frames.
        if (waitMash > 0f) return;
        waitMash = 1f;
        if (info != null) Debug.Log(info.screenOrigin);
        Manager<GameManager>.Instance.PlayCloseTapSound();
        // Without origin info the code skips the switch and falls through to loading the menu
        // scene and showing HomeScreen.
        if (info != null)
        {
            switch (info.screenOrigin)
            {
                case HelpScreen.Origins.SETTINGS:
                    UIManager.ShowView<SettingsScreen>(ViewLayers.Main);
                    break;
                case HelpScreen.Origins.SETUP1:
                    UIManager.ShowView<SetUpGauntletScreen>(ViewLayers.Main);
                    break;
                case Origins.SETUP2:
                    UIManager.ShowView<MarkerInfoScreen>(ViewLayers.Main);
                    break;
                case Origins.SETUP3:
                    UIManager.ShowView<MaskSetupScreen>(ViewLayers.Main);
                    break;
                case Origins.SETUP4:
                    UIManager.ShowView<VisionSetupScreen>(ViewLayers.Main);
                    break;
                case Origins.SETUP5:
                    UIManager.ShowView<BumbleBeeMaskSetupScreen>(ViewLayers.Main);
                    break;
                case HelpScreen.Origins.SETTINGS_SETUP1:
                    // The settings variants pass settingOrigin = true so the setup screen knows it
                    // was opened from settings rather than the first-run flow.
                    SetUpGauntletScreenViewInfo setUpGauntletScreenViewInfo = new SetUpGauntletScreenViewInfo()
                    {
                        settingOrigin = true
                    };
                    UIManager.ShowView<SetUpGauntletScreen>(ViewLayers.Main, setUpGauntletScreenViewInfo);
                    break;
                case HelpScreen.Origins.SETTINGS_SETUP2:
                    MarkerInfoScreenViewInfo markerInfoScreenViewInfo = new MarkerInfoScreenViewInfo()
                    {
                        settingOrigin = true
                    };
                    UIManager.ShowView<MarkerInfoScreen>(ViewLayers.Main, markerInfoScreenViewInfo);
                    break;
                case HelpScreen.Origins.SETTINGS_SETUP3:
                    MaskSetupScreenViewInfo maskSetupScreenViewInfo = new MaskSetupScreenViewInfo()
                    {
                        settingOrigin = true
                    };
                    UIManager.ShowView<MaskSetupScreen>(ViewLayers.Main, maskSetupScreenViewInfo);
                    break;
                case HelpScreen.Origins.SETTINGS_SETUP4:
                    MaskSetupScreenViewInfo visionSetupScreenViewInfo = new MaskSetupScreenViewInfo()
                    {
                        settingOrigin = true
                    };
                    UIManager.ShowView<VisionSetupScreen>(ViewLayers.Main, visionSetupScreenViewInfo);
                    break;
                case HelpScreen.Origins.SETTINGS_SETUP5:
                    MaskSetupScreenViewInfo bumbleBeeMaskSetupScreenViewInfo = new MaskSetupScreenViewInfo()
                    {
                        settingOrigin = true
                    };
                    UIManager.ShowView<BumbleBeeMaskSetupScreen>(ViewLayers.Main, bumbleBeeMaskSetupScreenViewInfo);
                    break;
                // Every declared Origins member has its own case, so only a value outside the enum
                // reaches this branch.
                default:
                    Manager<GameManager>.Instance.ShowHomeScreen();
                    break;
            }
            // Returning here keeps the scene reload below for the case with no origin info.
            return;
        }
        SceneManager.LoadScene("BumblebeeMenuScene");
        UIManager.ShowView<HomeScreen>(ViewLayers.Main);
    }

    public void HelpTopicClicked(int index)
    {
        Manager<GameManager>.Instance.PlayTapSound();
        // Without origin info, the topic screen is told it came from SETTINGS, so its back
        // navigation has a defined target.
        if (info != null)
        {
            // This writes to the shared serialized entry, so the origin stays on it until the next
            // click overwrites it.
            this.viewInfoList[index].ScreenOrigins = this.info.screenOrigin;
        }
        else
        {
            this.viewInfoList[index].ScreenOrigins = Origins.SETTINGS;
        }
        UIManager.ShowView<HelpContentScreen>(ViewLayers.Main, viewInfoList[index]);
        // Only indexes 0 to 2 get a label; any other index leaves text empty and no analytics
        // event is sent.
        string text = string.Empty;
        if (index == 0)
        {
            text = "General Issues";
        }
        else if (index == 1)
        {
            text = "Hardware Issues";
        }
        else if (index == 2)
        {
            text = "Game/App Issues";
        }
        if (!string.IsNullOrEmpty(text))
        {
            Manager<AnalyticManager>.Instance.AnalyticEvent("settings-help", "topic-selected", text);
        }
    }

    private void Update()
    {
        // The debounce timer freezes during view transitions, so the lockout isn't used up by
        // animation time.
        if (UIManager.Transitioning) return;
        waitMash -= Time.deltaTime;
    }

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);
        // A null result or a different info type leaves info null, which selects the fallback
        // paths in both handlers.
        info = (viewInfo as HelpInfoScreenViewInfo);
    }
}
