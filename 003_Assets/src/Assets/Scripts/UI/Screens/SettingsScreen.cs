/*
 * Persists and edits the voice-over and glove-side settings and routes to the other settings
 * pages. SettingsData is the saved record: Load reads it into GameManager, each toggle changes
 * GameManager, and Save copies the values back and writes them. Sound is stored separately through
 * Preference. Navigation buttons share the waitMash cooldown, while toggles respond immediately.
 */
using System.Collections;
using Localization;
using UnityEngine;
using UnityEngine.UI;
using HeroVisionCore.Engine;
using HeroVisionCore.Engine.Manager;
using TMPro;
using Audio;

/// <summary>
/// Saved record whose defaults are voice-over on and the right hand.
/// </summary>
[System.Serializable]
public sealed class SettingsData
{
    // *** Public Variables ***

	//save
	public bool voiceOverOff  = false;
	public GameManager.HandSide handSide = GameManager.HandSide.RIGHT;
}

public class SettingsScreen : UI.View
{
    // *** Serialize Variables ***
    [SerializeField] private UToggleButtonGroup handToggleGroup;
    [SerializeField] private UToggleButton leftHandButton;
	[SerializeField] private UToggleButton rightHandButton;
	[SerializeField] private UToggleButton soundButton;
	[SerializeField] private UToggleButton voiceOverButton;
	[SerializeField] private TextMeshProUGUI versionNumberTxt;

	//texts
	[SerializeField] private TextID btnHelpContenttext = new TextID();
	[SerializeField] private TextID descHelpContenttext = new TextID();
	[SerializeField] private TextID descTermOfUsetext = new TextID();
	[SerializeField] private TextID titleHelpContenttext = new TextID();
	[SerializeField] private TextID titleTermOfUsetext = new TextID();
  	
    // *** Private Variables ***
    private bool buttonPressed = false;
	
	private SettingsData settingsSave;
	private string settingsDataFileName = "SettingsData";
	
	/// <summary>
	/// Cooldown in seconds. Navigation presses are ignored until it drops to zero or below, and
	/// each accepted press resets it to 1.0.
	/// </summary>
	private float waitMash = 0.3f;

	#region UI VIEW
    
    // *** Public Event Functions ***
	private void Update () {
		if (UI.UIManager.Transitioning)
			return;
		
		// Keeps decreasing below zero with no floor, and pauses during view transitions.
		waitMash -= Time.deltaTime;
	}

    public void BackPressed()
	{
		if(waitMash > 0)
			return;
		
		waitMash = 1.0f;
		
		Manager<GameManager>.Instance.PlayCloseTapSound();
		
		// Returns to the home screen only once asset bundles are loaded; otherwise the starting
		// screen is the way back.
		if (Manager<GameManager>.Instance.IsAssetsBundleLoaded)
		{
			UI.UIManager.ShowView<HomeScreen>(UI.ViewLayers.Main);
		}
		else
		{
			UI.UIManager.ShowView<StartingScreen>(UI.ViewLayers.Main);
		}
	}

    // *** View Implementation ***

	public override void Init(UI.IViewInfo viewInfo)
	{
		base.Init(viewInfo);

		versionNumberTxt.text = Application.version;
		
		handToggleGroup.RegisterToggle(leftHandButton);
		handToggleGroup.RegisterToggle(rightHandButton);

		// Without loaded asset bundles Load never runs, so settingsSave stays null while Save
		// relies on it. The sound and voice-over buttons and the left-hand button's parent are
		// hidden instead.
		if (Manager<GameManager>.Instance.IsAssetsBundleLoaded) {
			Load();
			StartCoroutine(SetToggle());
		} else {
			soundButton.gameObject.SetActive(false);
			voiceOverButton.gameObject.SetActive(false);
			leftHandButton.transform.parent.gameObject.SetActive(false);
		}
	}
	
	void Load()
	{	
		// A null result falls back to a new record with default values.
		settingsSave = Manager<GameManager>.Instance.Load<SettingsData>(settingsDataFileName);

		if(settingsSave == null)
			settingsSave = new SettingsData();

		// The record stores voice-over inverted, so voiceOverOff false enables voice-over.
		Manager<GameManager>.Instance.IsVoiceOverEnabled = !settingsSave.voiceOverOff;
		Manager<GameManager>.Instance.GloveSide = settingsSave.handSide;
	}

	#endregion

	#region BUTTON PROCESS

	public void OnChangeGameClicked()
	{
		if(waitMash > 0)
			return;

		waitMash = 1.0f;

		Manager<GameManager>.Instance.PlayTapSound ();
		UI.UIManager.ShowView<ExperienceSelection>(UI.ViewLayers.Main);
	}

	public void OnHelpClicked()
	{
		if(waitMash > 0)
			return;

		waitMash = 1.0f;

		Manager<GameManager>.Instance.PlayTapSound();

		HelpInfoScreenViewInfo viewInfo = new HelpInfoScreenViewInfo();
		// Tells the help screen it was opened from settings.
		viewInfo.screenOrigin = HelpScreen.Origins.SETTINGS;

		UI.UIManager.ShowView<HelpScreen>(UI.ViewLayers.Main, viewInfo);
	}

	public void OnLanguageClicked()
	{
		if(waitMash > 0)
			return;

		waitMash = 1.0f;

		Manager<GameManager>.Instance.PlayTapSound();
		UI.UIManager.ShowView<LanguagePopup>(UI.ViewLayers.Main);
	}

	/// <summary>
	/// Hand toggles bypass waitMash; each writes GloveSide, logs the side to analytics and saves at
	/// once.
	/// </summary>
	public void OnLeftHandToggled()
	{
		Manager<GameManager>.Instance.GloveSide = GameManager.HandSide.LEFT;
		Manager<GameManager>.Instance.PlayTapSound();
		Manager<AnalyticManager>.Instance.AnalyticEvent("settings-gauntlet", "hand-side", "left");

		Save();
	}

	public void OnPowerUpsClicked()
	{
		if(waitMash > 0)
			return;

		waitMash = 1.0f;

		Manager<GameManager>.Instance.PlayTapSound();
		UI.UIManager.ShowView<PowerupsPopup>(UI.ViewLayers.Main);
	}

	public void OnPrivacyClicked()
	{
		if(waitMash > 0)
			return;

		waitMash = 1.0f;

		Manager<GameManager>.Instance.PlayTapSound();
		UI.UIManager.ShowView<WebViewScreen>(UI.ViewLayers.Main);
	}

	public void OnRightHandToggled()
	{
		Manager<GameManager>.Instance.GloveSide = GameManager.HandSide.RIGHT;
		Manager<GameManager>.Instance.PlayTapSound();
		Manager<AnalyticManager>.Instance.AnalyticEvent("settings-gauntlet", "hand-side", "right");

		Save();
	}

	public void OnSetupClicked()
	{
		if(waitMash > 0)
			return;

		waitMash = 1.0f;

		Manager<GameManager>.Instance.PlayTapSound ();
		MarkerInfoScreenViewInfo markerInfoScreenViewInfo = new MarkerInfoScreenViewInfo();
		// Flags the marker info screen as opened from settings.
		markerInfoScreenViewInfo.settingOrigin = true;
		
		UI.UIManager.ShowView<MarkerInfoScreen>(UI.ViewLayers.Main, markerInfoScreenViewInfo);
	}

	public void OnSoundToggled()
	{
		Manager<GameManager>.Instance.PlayTapSound();
		// Music state is saved through Preference under MUSIC_ENABLED, not in SettingsData, and
		// PlayMenuMusic runs with the new state already set.
		Manager<AudioManager>.Instance.MusicEnabled = !Manager<AudioManager>.Instance.MusicEnabled;
		Manager<AnalyticManager>.Instance.AnalyticEvent ("settings-sound", "toggle-sound", Manager<AudioManager>.Instance.MusicEnabled ? "on" : "off");

		Preference.ActiveProfile.SetValue("MUSIC_ENABLED", Manager<AudioManager>.Instance.MusicEnabled);
		Manager<GameManager>.Instance.PlayMenuMusic();
		Save();
	}

	public void OnTermsOfUseClicked()
	{
		if(waitMash > 0)
			return;

		waitMash = 1.0f;

		Manager<GameManager>.Instance.PlayTapSound();

		HelpContentScreenViewInfo viewInfo = new HelpContentScreenViewInfo();
		viewInfo.title = titleTermOfUsetext;
		viewInfo.desc = descTermOfUsetext;
		viewInfo.btnName = btnHelpContenttext;
		// Terms-of-use content uses the serialized title and description texts with the shared
		// help button label, and records settings as the origin.
		viewInfo.kindScreen = HelpContentScreenViewKind.TERM_OF_USE;
		viewInfo.ScreenOrigins = HelpScreen.Origins.SETTINGS;

		UI.UIManager.ShowView<HelpContentScreen>(UI.ViewLayers.Main, viewInfo);
	}

	public void OnVoiceOverToggled()
	{
		Manager<GameManager>.Instance.PlayTapSound();
		Manager<GameManager>.Instance.IsVoiceOverEnabled = !Manager<GameManager>.Instance.IsVoiceOverEnabled;
		Save();
	}
		
	void Save()
	{
		// Copies the current values back from GameManager, so each handler changes GameManager
		// before calling it; the voice-over flag is stored inverted.
		settingsSave.voiceOverOff = !Manager<GameManager>.Instance.IsVoiceOverEnabled;
		settingsSave.handSide = Manager<GameManager>.Instance.GloveSide;

		Manager<GameManager>.Instance.Save(settingsDataFileName, settingsSave);
	}IEnumerator SetToggle () {
	    // Applies toggle states after the frame ends, taking them from GameManager and
	    // AudioManager. Each hand button is on only when GloveSide matches it.
	    yield return new WaitForEndOfFrame ();
	    soundButton.ToggleState = Manager<AudioManager>.Instance.MusicEnabled;
	    voiceOverButton.ToggleState = Manager<GameManager>.Instance.IsVoiceOverEnabled;
	    leftHandButton.ToggleState = Manager<GameManager>.Instance.GloveSide == GameManager.HandSide.LEFT;
	    rightHandButton.ToggleState = Manager<GameManager>.Instance.GloveSide == GameManager.HandSide.RIGHT;
	}
	#endregion
}
