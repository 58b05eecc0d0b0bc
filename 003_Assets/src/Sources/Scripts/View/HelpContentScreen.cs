/*
 * Shows a help or legal text page described by HelpContentScreenViewInfo. Init picks one of three
 * layouts from the info's kind. The privacy policy goes in its own scroller with the action button
 * shown. Terms of use are split across two text fields when very long. Other help pages show the
 * button only for a valid absolute URL. BackPressed returns to settings for the two legal pages
 * and to HelpScreen, with the stored origin, for the rest; OnBuyClicked opens a fixed privacy
 * address or the info's url.
 */
using System;
using Localization;
using TMPro;
using UI;
using UnityEngine;

[Serializable]
public class HelpContentScreenViewInfo : IViewInfo
{
    public TextID title;
    public TextID desc;
    public TextID btnName;
    public HelpContentScreenViewKind kindScreen;
    public HelpScreen.Origins ScreenOrigins;
    public string url;
}

public class HelpContentScreen : View
{
    private HelpContentScreenViewInfo helpInfo;
    bool buttonPressed = false;

    [SerializeField]
    private TextMeshProUGUI titleTextField;

    [SerializeField]
    private TextMeshProUGUI btnTextField;

    [Space(10)]
    [SerializeField]
    private GameObject viewportScroller;

    [SerializeField]
    private TextMeshProUGUI descTextField;

    [SerializeField]
    private TextMeshProUGUI descOverflowTextField;

    [Space(10)]
    [SerializeField]
    private GameObject privacyViewportScroller;

    [SerializeField]
    private TextMeshProUGUI descTextFieldPrivacy;


    [Space(10)]

    [SerializeField]
    private UButton buyBtn;
    private HelpContentScreenViewKind kindScreen;

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);

        // The as cast yields null for any other info type, and the next lines then throw.
        helpInfo = viewInfo as HelpContentScreenViewInfo;

        titleTextField.text = helpInfo.title;
        btnTextField.text = helpInfo.btnName;

        kindScreen = helpInfo.kindScreen;

        if (kindScreen == HelpContentScreenViewKind.PRIVACY_POLICY)
        {
            viewportScroller.SetActive(false);
            privacyViewportScroller.SetActive(true);

            descTextFieldPrivacy.text = helpInfo.desc;
            buyBtn.gameObject.SetActive(true);
        }
        else if(kindScreen == HelpContentScreenViewKind.TERM_OF_USE)
        {
            viewportScroller.SetActive (true);
            privacyViewportScroller.SetActive(false);
            buyBtn.gameObject.SetActive(false);
            
            string desc = helpInfo.desc;
            string overflowDesc = string.Empty;

            // Text longer than 16384 characters is split, preferably just after the last newline
            // that lies before that index.
            if (desc.Length > 16384)
            {
                int index = 0;
                int totalLength = desc.Length;
                int newlineIndex = 0;
                while (index < totalLength)
                {
                    // Each pass jumps to the next newline, so index ends one past the last newline
                    // found before 16384.
                    newlineIndex = desc.IndexOf("\n", index, totalLength - index);
                    if (newlineIndex == -1 || newlineIndex >= 16384)
                        break;

                    index = newlineIndex + 1;

                }

                // Example: 20000 characters with newlines at 9000 and 17000 give index 9001, so
                // the first field gets 9001 characters and the overflow field the other 10999.
                // With no newline before 16384, index stays 0 and the cut falls at exactly 16384.
                overflowDesc = index > 0 ? desc.Substring(index, desc.Length - index) : desc.Substring(16384, desc.Length - 16384);
                desc = index > 0 ? desc.Substring(0, index) : desc.Substring(0, 16384);
            }

            descTextField.text = desc;
            descOverflowTextField.text = overflowDesc;

            TMPro.FontStyles fontStyle = titleTextField.fontStyle;
            if((fontStyle & TMPro.FontStyles.Underline) != TMPro.FontStyles.Underline)
            {
                // Terms pages underline the title, and nothing in this class removes the underline
                // again.
                titleTextField.fontStyle |= TMPro.FontStyles.Underline;
            }

        }
        else 
        {

            viewportScroller.SetActive (true);
            privacyViewportScroller.SetActive(false);
            descTextField.text = helpInfo.desc;
            descOverflowTextField.text = string.Empty;

            //Button appear only if available
            buyBtn.gameObject.SetActive (Uri.IsWellFormedUriString (helpInfo.url, UriKind.Absolute));

        }

    }

    public void BackPressed()
    {
        buttonPressed = true;
        Manager<GameManager>.Instance.PlayCloseTapSound();

        // Legal pages return to settings; other pages reopen HelpScreen with the origin stored in
        // the info.
        if (kindScreen == HelpContentScreenViewKind.PRIVACY_POLICY || kindScreen == HelpContentScreenViewKind.TERM_OF_USE)
        {
            UIManager.ShowView<SettingsScreen>();
        }
        else
        {
            HelpInfoScreenViewInfo viewInfo = new HelpInfoScreenViewInfo() { screenOrigin = helpInfo.ScreenOrigins };
            UIManager.ShowView<HelpScreen>(ViewLayers.Main, viewInfo);
        }
        
    }

    public void OnBuyClicked()
    {
        Manager<GameManager>.Instance.PlayTapSound();

        if (kindScreen == HelpContentScreenViewKind.PRIVACY_POLICY)
        {
            // The privacy policy uses a fixed address rather than the info's url.
            Application.OpenURL("http://www.toys.example/app_esrb_privacy");
        }
        else
        {
            Application.OpenURL(helpInfo.url);
        }
    }
}
