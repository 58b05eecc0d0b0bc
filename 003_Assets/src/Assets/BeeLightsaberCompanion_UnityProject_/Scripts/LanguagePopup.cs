/*
 * Lets the player pick the app language from a toggle list and keeps settings, text rendering and
 * analytics in step with that choice. Three parallel readonly lists share one index: the locale
 * key to load, the analytics label, and the system language handed to TextMesh Pro. Toggle button
 * index i must therefore match entry i in all three. Init subscribes to the view-shown event, so
 * toggles become interactive only once the view has been shown. It also starts a coroutine that
 * marks the toggle for the current locale.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Preference;
using Localization;

public class LanguagePopup : View
{
    [SerializeField] private List<UToggleButton> toggleList;
    [SerializeField] private UToggleButtonGroup toggleGroup;
    [SerializeField] private TextLocalization languageTitle;
	/// <summary>
	/// Locale keys resolved through the conversion table at construction; 13 entries, in the same
	/// order as the two lists below.
	/// </summary>
	private readonly List<string> localeList = new List<string>() { LocalizationManager.conversionTable["English United States"],
																	LocalizationManager.conversionTable["Spanish Mexico"],
																	LocalizationManager.conversionTable["Spanish Spain"],
																	LocalizationManager.conversionTable["French France"],
																	LocalizationManager.conversionTable["Italian Italy"],
																	LocalizationManager.conversionTable["Portuguese Brazil"],
																	LocalizationManager.conversionTable["German Germany"],
																	LocalizationManager.conversionTable["Russian Russia"] ,
																	LocalizationManager.conversionTable["Chinese"] ,
																	LocalizationManager.conversionTable["Dutch NL"] ,
																	LocalizationManager.conversionTable["Polish Poland"] ,
																	LocalizationManager.conversionTable["Greek Greece"] ,
																	LocalizationManager.conversionTable["Turkish Turkey"]};
	private readonly List<string> localeListAnalytic = new List<string>() { "english",
																			"spanish (mexico)",
																			"spanish (catalan)",
																			"french",
																			"italian",
																			"portuguese (brazil)",
																			"german",
																			"russian",
																			"chinese (simplified)",
																			"dutch",
																			"polish",
																			"greek",
																			"turkish"};
	/// <summary>
	/// Both Spanish entries map to the same system language; only the locale key and analytics
	/// label tell them apart.
	/// </summary>
	private readonly List<SystemLanguage> systemLanguages = new List<SystemLanguage>() { SystemLanguage.English,
																							SystemLanguage.Spanish,
																							SystemLanguage.Spanish,
																							SystemLanguage.French,
																							SystemLanguage.Italian,
																							SystemLanguage.Portuguese,
																							SystemLanguage.German,
																							SystemLanguage.Russian,
																							SystemLanguage.Chinese,
																							SystemLanguage.Dutch,
																							SystemLanguage.Polish,
																							SystemLanguage.Greek,
																							SystemLanguage.Turkish};

    private bool buttonPressed;
	private float waitMash = 0.3f;

    public override void Init(IViewInfo viewInfo)
    {
        UIManager.OnShowedView += ViewShowing;
        StartCoroutine(InitToggle());
    }

    /// <summary>
    /// Unsubscribes on the first call, so toggles are enabled once per Init.
    /// </summary>
    private void ViewShowing(IView screen, IViewInfo viewinfo)
    {
        UIManager.OnShowedView -= ViewShowing;
        for (int i = 0; i < toggleList.Count; i++)
        {
            toggleList[i].Interactable = true;
        }
    }

    public void BackPressed()
    {
        // Disabling the toggles stops them from reacting while the settings screen takes over.
        for (int i = 0; i < toggleList.Count; i++)
        {
            toggleList[i].enabled = false;
        }
        Manager<GameManager>.Instance.PlayCloseTapSound();
        UIManager.ShowView<SettingsScreen>(ViewLayers.Main);
    }

    public void ChangeLocale(int index)
    {
        Manager<GameManager>.Instance.PlayTapSound();
        QuitPopupInfo quitPopupInfo = new QuitPopupInfo();
        quitPopupInfo.previousLanguage = ActiveProfile.GetValue<string>("LOCALE");
        quitPopupInfo.previousSystemLanguage = TMPro.TMP_Settings.CurrentSystemLanguage.ToString();
        // Loads the locale, sets the TextMesh Pro system language and persists the choice, then
        // refreshes the title so it shows in the new language right away.
        LocalizationManager.Load(localeList[index]);
        TMPro.TMP_Settings.CurrentSystemLanguage = systemLanguages[index];
        LocalizationManager.SaveLocale();
        languageTitle.Localize();
        Manager<AnalyticManager>.Instance.AnalyticEvent("settings-language", "language-selected", localeListAnalytic[index]);
    }

    private IEnumerator InitToggle()
    {
        // Waits one frame so the toggle group is ready before its state is changed.
        yield return new WaitForEndOfFrame();
        string savedLocale = LocalizationManager.Language;
        int index = 0;
        // The last matching entry wins; if the saved locale isn't in the list, index stays 0 and
        // English is marked.
        for (int i = 0; i < localeList.Count; i++)
        {
            if(localeList[i] == savedLocale)
            {
                index = i;
            }
        }
        toggleGroup.SetAllTogglesOff();
        // The bounds and null check skip marking any toggle when the list has fewer buttons than
        // locales.
        if(index < toggleList.Count && toggleList[index] != null)
            toggleList[index].ToggleState = true;
    }
}
