// Menu jobs M1-M9: promo, save slots, home, settings, language, help, web page, power-ups, setup wizard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Audio;
using HeroVisionCore.Engine.Achievement;
using Localization;
using LocalyticsUnity;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

/// <summary>
/// Each test builds the menu scene through Menu or OpenSettings, registers the views it needs, then
/// drives the screens by calling their button handlers directly and waits for the next view before
/// asserting on private fields read by name.
/// </summary>
public class MenuTests : MenuTest
{
	// Views here show within 300 frames.
	static T Wait<T>() where T : IView => Wait<T>(300);

	// The menu scene, with the localization and web managers and English.
	void Menu()
	{
		// The English resource is registered before Managers runs, so it is already in place when
		// the LocalizationManager is added in the callback.
		Host.RegisterResource("Localization/en", Language("en", "Language"));
		// "Empty" is a scene with no content, loaded by the start-screen test to take the menu
		// scene out of the way.
		Host.RegisterScene("Empty", null);
		// maxProgressionCount 3 gives three slot ids in slots, which the slot list shows as three
		// entries. There is one tutorial, "level1". The 17 achievements each expect 5 and reward
		// 10.
		Managers("{\"powerUpConfig\":{\"assetBundle\":\"core\",\"assetName\":\"powerups\"},\"enemyConfig\":{\"assetBundle\":\"core\",\"assetName\":\"enemies\"},\"progressionConfig\":{\"maxProgressionCount\":3}}",
			"{\"m_TutorialID\":\"level1\",\"m_TutorialType\":1}", string.Join(",", Enumerable.Repeat("{\"totalExpected\":5,\"reward\":10}", 17)), () =>
			{
				// Localization and web are added through the more callback, so they come after the
				// audio manager and before analytics.
				new GameObject("Localization").AddComponent<LocalizationManager>();
				new GameObject("Web").AddComponent<Modules.Web.WebModule>();
			});
	}

	/// <summary>
	/// Builds a Language with a single bundle "ui" whose one id "title" maps to the given text,
	/// named after the locale code; the language test reads "Langue" through this id after
	/// switching to fr_FR.
	/// </summary>
	static Language Language(string name, string title)
	{
		var language = ScriptableObject.CreateInstance<Language>();
		// The title is pasted into the JSON unescaped, so it must not contain quotes or
		// backslashes.
		JsonUtility.FromJsonOverwrite("{\"bundles\":[{\"name\":\"ui\",\"ids\":[\"title\"],\"pairs\":[{\"text\":\"" + title + "\"}]}]}", language);
		language.name = name;
		return language;
	}

	/// <summary>
	/// Registers the slot list with an entry prefab whose level and difficulty TextIDs carry
	/// temporary texts. The assertions expect " *" after temporary texts, so level 4 reads "Level
	/// 04 *".
	/// </summary>
	static void Slots() => View<ExperienceSelection>(v =>
	{
		var slot = Host.Prefab<ExperienceSelectionSlot>();
		Get<TextID>(slot, "textLevel").temporary = "Level {0}";
		Get<TextID>(slot, "textMedium").temporary = "Medium";
		Set(v, "experienceEntryPrefab", slot.gameObject);
	});

	// Home with upgrade lists costing 0, 100, 200, ... and a label on its Play button.
	static void Home() => View<HomeScreen>(v =>
	{
		// Both upgrade lists get five entries costing i * 100 for i = 0..4, that is 0, 100, 200,
		// 300, 400.
		foreach (var name in new[] { "weapon", "armor" })
			Set(Get<UpgradeWeaponList>(v, name), "listUpgrades", Enumerable.Range(0, 5).Select(i => Json<UpgradeWeaponTemplate>("{\"cost\":" + i * 100 + "}")).ToArray());
		// The token lists get the same five costs, as UpgradeTemplate instead of
		// UpgradeWeaponTemplate.
		foreach (var name in new[] { "token1", "token2" })
			Set(Get<UpgradesList>(v, name), "listUpgrades", Enumerable.Range(0, 5).Select(i => Json<UpgradeTemplate>("{\"cost\":" + i * 100 + "}")).ToArray());
		// The Play button gets a TextMeshProUGUI child so the home test can read its countdown and
		// "Play *" through GetComponentInChildren.
		Host.Prefab("Label", typeof(TextMeshProUGUI)).transform.SetParent(Get<UButton>(v, "playButton").transform, false);
		// "Story {0}" is filled with the difficulty text, which already ends in " *", so the home
		// screen shows "Story medium * *".
		v.textlevel.temporary = "Story {0}";
		v.textMedium.temporary = "medium";
		v.txtPlay.temporary = "Play";
	});

	// A player's way to the settings: slot 1, Home, Settings.
	SettingsScreen OpenSettings()
	{
		// Home and Settings are registered before the slot is chosen, because choosing it shows
		// Home straight away.
		Menu();
		Home();
		Views(typeof(SettingsScreen));
		// The second argument is the slot's index plus one here and in the settings test (slots[1]
		// with 2).
		game.OnProgressionSelected(slots[0], 1);
		Wait<HomeScreen>().SettingsPressed();
		return Wait<SettingsScreen>();
	}

	/// <summary>
	/// With no global data saved, starting the slot selection shows the promo first; Buy Now opens
	/// the age gate, and Get Started goes on to the slot list and closes the promo.
	/// </summary>
	[Fact]
	public void M1_PromoOnFirstRunLeadsToSlotsOrToTheAgeGate()
	{
		Menu();
		Slots();
		Views(typeof(PromoScreen), typeof(AgeGatePopup));
		game.StartingExperienceSelection();
		var promo = Wait<PromoScreen>();
		// The seen flag is already in the global save file while the promo is still on screen.
		Assert.True(HeroCore.SaveModule.GetGlobalSaveHandle().LoadTextFile<GlobalData>("GlobalData").hasSeenPromoScreen);

		promo.BuyNow();
		Wait<AgeGatePopup>();
		promo.GetStarted();
		Wait<ExperienceSelection>();
		Assert.Null(UIManager.GetInstance<PromoScreen>());
	}

	/// <summary>
	/// Slot 0 has no files, slot 1 has all three, and slot 2 has only PlayerData; the test checks
	/// how each is listed, deletes slot 2, then loads slots 1 and 2.
	/// </summary>
	[Fact]
	public void M2_SlotsListSelectAndDeleteWithSaveFiles()
	{
		Menu();
		Slots();
		Home();
		// Save also writes an empty "progression" record for the slot if none exists.
		Save(1, new GameplayData { currentLevel = 4, difficulty = GameManager.Difficulty.MEDIUM, WeaponActivated = new List<int> { 1, 0, 0, 0, 0, 0 } }, "GameplayData");
		Save(1, new PlayerData { numberCurency = 120 }, "PlayerData");
		Save(1, new SettingsData { voiceOverOff = true, handSide = GameManager.HandSide.LEFT }, "SettingsData");
		Save(2, new PlayerData { numberCurency = 7 }, "PlayerData");
		// The global data is saved with the promo marked as seen and then reloaded, so
		// StartingExperienceSelection goes straight to the slot list.
		HeroCore.SaveModule.GetGlobalSaveHandle().SaveTextFile("GlobalData", new GlobalData { hasSeenPromoScreen = true });
		game.LoadGlobalData();

		game.StartingExperienceSelection();
		var list = Wait<ExperienceSelection>();
		var entries = Get<List<ExperienceSelectionSlot>>(list, "slotList");
		// Slot 2, with only PlayerData, still counts as not empty.
		Assert.Equal(new[] { true, false, false }, entries.Select(s => s.SlotIsEmpty));
		Assert.Equal("Level 04 *", Text(entries[1], "levelText"));
		Assert.Equal("Medium *", Text(entries[1], "levelType"));
		Assert.Equal("120", Text(entries[1], "curencyText"));

		// Cancelling after the delete click must leave the slot untouched; the 1.1 s run lets the
		// prompt's timed transition finish.
		entries[2].OnDeleteClicked();
		list.OnCancelDeletePressed();
		Host.RunSeconds(1.1f);
		Assert.False(entries[2].SlotIsEmpty);
		entries[2].OnDeleteClicked();
		Assert.True(Get<GameObject>(list, "deleteEntryPrompt").activeSelf);
		list.OnDeletePressed();
		Host.RunSeconds(1.1f);
		Assert.False(Get<GameObject>(list, "deleteEntryPrompt").activeSelf);
		Assert.True(entries[2].SlotIsEmpty);
		// Deleting slot 2 removes its PlayerData file from the progression module.
		Assert.False(HeroCore.ProgressionModule.ProgressionDataExists(slots[2], "PlayerData"));

		// Selecting slot 1 loads its gameplay, settings and player files into GameManager,
		// PlayerManager, WeaponManager and AchievementManager; voiceOverOff = true becomes
		// IsVoiceOverEnabled = false.
		entries[1].OnSlotSelected();
		var home = Wait<HomeScreen>();
		Assert.Equal(slots[1], game.ProgressionId);
		Assert.Equal(4, game.CurrentLevel);
		Assert.Equal(GameManager.Difficulty.MEDIUM, game.GetDifficulty);
		Assert.Equal(GameManager.HandSide.LEFT, game.GloveSide);
		Assert.False(game.IsVoiceOverEnabled);
		Assert.Equal(120, PlayerManager.Instance.Curency);
		Assert.NotNull(AchievementManager.Instance.AchievementsList);
		Assert.Equal("120", Text(home, "curency"));
		Assert.Equal(1, WeaponManager.Instance.WeaponActivated[0]);

		game.StartingExperienceSelection();
		// The entry list is read again from the view that has just been shown.
		Get<List<ExperienceSelectionSlot>>(Wait<ExperienceSelection>(), "slotList")[2].OnSlotSelected();
		Wait<HomeScreen>();
		Assert.Equal(slots[2], game.ProgressionId);
		// The deleted slot loads six zeros, so slot 1's activated weapon does not carry over.
		Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, WeaponManager.Instance.WeaponActivated);
	}

	/// <summary>
	/// Going back from the start screen to the slot list and on to the scan must leave only the
	/// scan scene loaded, with no menu scene under it.
	/// </summary>
	[Fact]
	public void M2_SlotsAfterTheStartScreenLeaveNoMenuSceneUnderTheScan()
	{
		Menu();
		Slots();
		Home();
		Views(typeof(StartingScreen));
		HeroCore.SaveModule.GetGlobalSaveHandle().SaveTextFile("GlobalData", new GlobalData { hasSeenPromoScreen = true });
		game.LoadGlobalData();
		// Loading "Empty" first removes the menu scene, so the next assertion shows that
		// ShowStartScreen loads it back.
		SceneManager.LoadScene("Empty");
		game.ShowStartScreen();
		Host.Step();
		Assert.True(SceneManager.GetSceneByName("BumblebeeMenuScene").IsValid());
		game.StartingExperienceSelection();
		Get<List<ExperienceSelectionSlot>>(Wait<ExperienceSelection>(), "slotList")[1].OnSlotSelected();
		Wait<HomeScreen>();
		// The scan scene is registered only now, just before it is needed.
		Host.RegisterScene("ScanGauntletScene", null);
		game.ShowScanGauntlet(true);
		// Half a second is enough for ShowScanGauntlet's scene switch to complete.
		Host.RunSeconds(0.5f);
		Assert.True(SceneManager.GetSceneByName("ScanGauntletScene").IsValid());
		Assert.False(SceneManager.GetSceneByName("BumblebeeMenuScene").IsValid());
	}

	/// <summary>
	/// Slot 0 is at level 5 on medium, with endless unlocked, 150 currency and one achievement at 1
	/// of 1. The countdown is started before the slot is chosen.
	/// </summary>
	[Fact]
	public void M3_HomeShowsTheSlotCountsDownAndChoosesAMode()
	{
		Menu();
		Home();
		Views(typeof(GenericPopup));
		Save(0, new GameplayData { currentLevel = 5, difficulty = GameManager.Difficulty.MEDIUM, endlessModeUnlocked = true }, "GameplayData");
		Save(0, new PlayerData { numberCurency = 150 }, "PlayerData");
		// The one finished achievement is what the home screen counts as claimable ("1").
		Save(0, new AchievementData { achievementsList = new[] { JsonUtility.FromJson<AchievementProgression>("{\"totalExpected\":1,\"progression\":1}") } }, "AchievementData");
		game.InitCoundownBetweenGame();
		game.OnProgressionSelected(slots[0], 1);

		var home = Wait<HomeScreen>();
		var play = Get<UButton>(home, "playButton");
		Assert.Equal("150", Text(home, "curency"));
		Assert.Equal("Story medium * *", Text(home, "storyMode"));
		Assert.True(Get<GameObject>(home, "labNotif").activeSelf);
		Assert.True(Get<GameObject>(home, "achievementNotif").activeSelf);
		Assert.Equal("1", Text(home, "achievementClaimable"));
		Assert.False(play.interactable);
		// While the countdown runs, the Play button stays disabled and its label shows the
		// countdown text instead of "Play".
		Assert.Equal("58", play.GetComponentInChildren<TextMeshProUGUI>().text);
		// After 60 s the countdown has ended, so the button is enabled and labelled again.
		Host.RunSeconds(60f);
		Assert.True(play.interactable);
		Assert.Equal("Play *", play.GetComponentInChildren<TextMeshProUGUI>().text);

		// Holding Alpha0 for one frame sets the current level to 10.
		Input.SetKey(KeyCode.Alpha0, true);
		Host.Step();
		Assert.Equal(10, game.CurrentLevel);
		home.PlayPressed();
		// Pressing Play logs an "ar-return-rate" event.
		Assert.Equal("ar-return-rate", Localytics.Events.Last().Key);
		Assert.False(play.gameObject.activeSelf);
		Assert.True(Get<GameObject>(home, "gameModePanel").activeSelf);
		// Simulation stays disabled even though endless is unlocked.
		Assert.False(Get<UButton>(home, "simulationPanel").Interactable);
		home.EndlessSelected();
		Assert.True(game.IsEndlessMode);
		// Choosing endless sets the mode and shows a popup with the MUTE reason.
		Assert.Equal(REASON_POPUP.MUTE, Get<REASON_POPUP>(Wait<GenericPopup>(), "reason"));
	}

	/// <summary>
	/// On a fresh slot the lab is locked and Play starts the story directly. Once the level 1
	/// tutorial has run, the lab opens and Play offers the second mode panel, with simulation
	/// disabled and help shown.
	/// </summary>
	[Fact]
	public void M3_FirstGamesGoStraightToTheStoryThenOfferTheModesWithoutSimulation()
	{
		Menu();
		Home();
		Views(typeof(GenericPopup), typeof(MarkerInfoScreen));
		game.OnProgressionSelected(slots[0], 1);
		var home = Wait<HomeScreen>();
		Assert.False(Get<UButton>(home, "labButton").Interactable);
		Assert.False(Get<GameObject>(home, "labNotif").activeSelf);
		home.PlayPressed();
		Assert.False(game.IsEndlessMode || game.IsSimulationMode);
		Wait<GenericPopup>().GotItPresses();
		Wait<MarkerInfoScreen>();

		// Starting and then stopping the level 1 tutorial is what unlocks the lab and the mode
		// panel on the next visit to Home.
		TutorialManager.Instance.StartTutorial(ETutorial.BUMBLEBEE_LEVEL1);
		TutorialManager.Instance.StopTutorial();
		game.OnProgressionSelected(slots[0], 1);
		home = Wait<HomeScreen>();
		Assert.True(Get<UButton>(home, "labButton").Interactable);
		home.PlayPressed();
		Assert.True(Get<GameObject>(home, "gameModePanel2").activeSelf);
		Assert.False(Get<UButton>(home, "simulationPanel2").Interactable);
		Assert.True(Get<GameObject>(home, "helpPanel2").activeSelf);
	}

	[Fact]
	public void M4_SettingsAreSavedAndReadBack()
	{
		var settings = OpenSettings();
		// Slots is registered late, since only OnChangeGameClicked at the end needs the slot list.
		Slots();
		// The defaults are the right hand and voice over on.
		Assert.True(Get<UToggleButton>(settings, "rightHandButton").ToggleState);
		Assert.True(Get<UToggleButton>(settings, "voiceOverButton").ToggleState);
		settings.OnLeftHandToggled();
		settings.OnSoundToggled();
		settings.OnVoiceOverToggled();
		Assert.False(AudioManager.Instance.MusicEnabled);
		// A new launch reads profile "0000" again: the choice is kept and the menu music stays muted.
		AudioManager.Instance.MusicEnabled = true;
		Preference.Load("0000");
		Assert.False(Preference.ActiveProfile.GetValue<bool>(GameManager.MUSIC_ENABLED));
		game.PlayMenuMusic();
		Assert.False(AudioManager.Instance.MusicEnabled);
		// game.Load reads the SettingsData file of the slot currently selected, here slot 0.
		var saved = game.Load<SettingsData>("SettingsData");
		Assert.Equal(GameManager.HandSide.LEFT, saved.handSide);
		Assert.True(saved.voiceOverOff);
		settings.BackPressed();

		// Slot 1 has no settings file and comes up with the right hand, so settings are kept per
		// slot; going back to slot 0 brings back left hand and no voice over.
		game.OnProgressionSelected(slots[1], 2);
		Assert.Equal(GameManager.HandSide.RIGHT, game.GloveSide);
		game.OnProgressionSelected(slots[0], 1);
		Assert.Equal(GameManager.HandSide.LEFT, game.GloveSide);
		Assert.False(game.IsVoiceOverEnabled);
		Wait<HomeScreen>().SettingsPressed();
		settings = Wait<SettingsScreen>();
		Assert.True(Get<UToggleButton>(settings, "leftHandButton").ToggleState);
		Assert.False(Get<UToggleButton>(settings, "rightHandButton").ToggleState);
		Assert.False(Get<UToggleButton>(settings, "soundButton").ToggleState);
		Assert.False(Get<UToggleButton>(settings, "voiceOverButton").ToggleState);
		// Change game leads back to the slot list.
		settings.OnChangeGameClicked();
		Wait<ExperienceSelection>();
	}

	/// <summary>
	/// The popup's 13 toggles share one group. English starts on toggle 0, and ChangeLocale(3)
	/// switches to fr_FR, sets TextMeshPro's language, relabels the popup's localized title and
	/// logs the choice. The locale survives a profile reload.
	/// </summary>
	[Fact]
	public void M5_LanguageIsLoadedSavedAndRelocalized()
	{
		var settings = OpenSettings();
		// The French resource must be registered before ChangeLocale so the new locale can load
		// it.
		Host.RegisterResource("Localization/fr_FR", Language("fr_FR", "Langue"));
		View<LanguagePopup>(v =>
		{
			Set(v, "toggleList", Enumerable.Range(0, 13).Select(i =>
			{
				var toggle = Host.Prefab("Toggle" + i, typeof(UToggleButton)).GetComponent<UToggleButton>();
				toggle.transform.SetParent(v.transform, false);
				toggle.Group = Get<UToggleButtonGroup>(v, "toggleGroup");
				return toggle;
			}).ToList());
			// The popup's TextLocalization is bound to ui/title so that relocalization shows up in
			// its text.
			v.GetComponentInChildren<TextLocalization>().text = new TextID { bundleID = "ui", id = "title" };
		});
		settings.OnLanguageClicked();
		var popup = Wait<LanguagePopup>();
		var toggles = Get<List<UToggleButton>>(popup, "toggleList");
		Assert.True(toggles[0].ToggleState);

		popup.ChangeLocale(3);
		Assert.Equal("fr_FR", LocalizationManager.Language);
		Assert.Equal(SystemLanguage.French, TMP_Settings.CurrentSystemLanguage);
		Assert.Equal("Langue", popup.GetComponentInChildren<TextMeshProUGUI>().text);
		Assert.Equal("french", Localytics.Events.Last().Value["language-selected"]);
		popup.BackPressed();
		Wait<SettingsScreen>().OnLanguageClicked();
		// After reopening the popup, exactly one toggle is on: index 3.
		Assert.Equal(new[] { 3 }, Enumerable.Range(0, 13).Where(i => Get<List<UToggleButton>>(Wait<LanguagePopup>(), "toggleList")[i].ToggleState));

		Preference.Load("0000");
		Assert.Equal("fr_FR", LocalizationManager.Language);
		// Casting a TextID to string resolves it in the current language, so this checks the
		// reloaded locale.
		Assert.Equal("Langue", (string)new TextID { bundleID = "ui", id = "title" });
	}

	[Fact]
	public void M6_HelpTopicsTermsAndPrivacyPagesReturnToTheirOrigin()
	{
		var settings = OpenSettings();
		// Builds a page whose title is the given word and whose description is that word plus "
		// text", both as temporary texts.
		HelpContentScreenViewInfo Page(string title, HelpContentScreenViewKind kind) => new HelpContentScreenViewInfo { title = new TextID { temporary = title }, desc = new TextID { temporary = title + " text" }, btnName = new TextID(), kindScreen = kind };
		View<HelpScreen>(v => Set(v, "viewInfoList", new List<HelpContentScreenViewInfo> { Page("General", HelpContentScreenViewKind.HELP), Page("Privacy", HelpContentScreenViewKind.PRIVACY_POLICY) }));
		View<HelpContentScreen>();
		settings.OnHelpClicked();
		Wait<HelpScreen>().HelpTopicClicked(0);
		// The analytics label for topic 0 is "General Issues", not the page's own title.
		Assert.Equal("General Issues", Localytics.Events.Last().Value["topic-selected"]);
		var page = Wait<HelpContentScreen>();
		Assert.Equal("General *", Text(page, "titleTextField"));
		Assert.Equal("General text *", Text(page, "descTextField"));
		// The buy button is hidden on a HELP page, while the privacy page uses it to open its
		// link.
		Assert.False(Get<UButton>(page, "buyBtn").gameObject.activeSelf);
		page.BackPressed();
		Wait<HelpScreen>().HelpTopicClicked(1);
		page = Wait<HelpContentScreen>();
		Assert.Equal("Privacy text *", Text(page, "descTextFieldPrivacy"));
		Assert.True(Get<GameObject>(page, "privacyViewportScroller").activeSelf);
		page.OnBuyClicked();
		// Host records the last URL opened, which is how the privacy link is checked.
		Assert.Equal("http://www.toys.example/app_esrb_privacy", Host.LastOpenedUrl);
		page.BackPressed();

		settings = Wait<SettingsScreen>();
		// The terms are 200 lines of 99 x's plus a newline, so 100 characters per line and 20000
		// in all.
		var terms = string.Concat(Enumerable.Repeat(new string('x', 99) + "\n", 200));
		Get<TextID>(settings, "descTermOfUsetext").temporary = terms;
		settings.OnTermsOfUseClicked();
		page = Wait<HelpContentScreen>();
		// The two fields together hold the whole text with the " *" suffix, so the split loses
		// nothing.
		Assert.Equal(terms + " *", Text(page, "descTextField") + Text(page, "descOverflowTextField"));
		Assert.EndsWith("\n", Text(page, "descTextField"));
		// Cutting at the last line break within 16384 characters keeps 163 whole lines, 16300
		// characters; 164 lines would be 16400.
		Assert.InRange(Text(page, "descTextField").Length, 16300, 16384);
		Assert.NotEmpty(Text(page, "descOverflowTextField"));
		page.BackPressed();
		Wait<SettingsScreen>().OnHelpClicked();
		Wait<HelpScreen>().BackPressed();
		Wait<SettingsScreen>();
	}

	[Fact]
	public void M7_PrivacyPageOfTheLocaleOpensInTheWebModule()
	{
		var settings = OpenSettings();
		View<WebViewScreen>(v =>
		{
			// The dictionary is created from the field's declared type, with nonPublic allowed, so
			// any Dictionary<string, string> subtype the view declares still fits the field.
			var pages = (Dictionary<string, string>)Activator.CreateInstance(Field(v, "languagePolicyName").FieldType, true);
			pages["en"] = "privacy_en.html";
			Set(v, "languagePolicyName", pages);
		});
		// The English page is written to StreamingAssets/ShortHTML, the folder the web view reads
		// the mapped file name from.
		Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "ShortHTML"));
		File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "ShortHTML", "privacy_en.html"), "<p>privacy</p>");
		settings.OnPrivacyClicked();
		var web = Wait<WebViewScreen>();
		Assert.Equal("<p>privacy</p>", Modules.Web.WebModule.Instance.Html);
		web.BackPressed();
		Wait<SettingsScreen>();
		// Leaving the web view clears the module's HTML.
		Assert.Null(Modules.Web.WebModule.Instance.Html);
	}

	[Fact]
	public void M8_PowerUpCarouselSelectsByArrowsAndByTap()
	{
		var settings = OpenSettings();
		var names = new[] { "Auto", "Beam", "Super", "Energon" };
		var icons = names.Select(n => new Texture2D(1, 1) { name = n }).ToArray();
		View<PowerupsPopup>(v =>
		{
			// The popup instantiates this referenced PowerUpItem prefab once per info, which gives
			// the 4 children of container.
			var item = new GameObjectRef();
			Set(item, "reference", Host.Prefab<PowerUpItem>().gameObject);
			Set(v, "powerUpItem", item);
			Set(v, "powerUpsInfos", names.Select((n, i) => new PowerupsPopup.PowerUpsInfo { powerUpName = new TextID { temporary = n }, powerUpDescription = new TextID(), iconNormal = new Texture2D(1, 1), iconSelected = icons[i] }).ToArray());
		});
		settings.OnPowerUpsClicked();
		var popup = Wait<PowerupsPopup>();
		var items = Get<List<PowerUpItem>>(popup, "powerUps");
		Assert.Equal(4, Get<Transform>(popup, "container").childCount);
		// An item counts as selected when its scale is 1.5 on all axes.
		int[] Selected() => Enumerable.Range(0, 4).Where(i => items[i].transform.localScale == new Vector3(1.5f, 1.5f, 1.5f)).ToArray();
		Assert.Equal(new[] { 0 }, Selected());
		popup.NextPressed();
		Assert.Equal(new[] { 1 }, Selected());
		Assert.Equal("Beam *", Text(popup, "selectedPowerUpTitle"));
		// Tapping item 3 selects the last item, and Next then stays on it instead of wrapping
		// around.
		items[3].Selected();
		popup.NextPressed();
		Assert.Equal(new[] { 3 }, Selected());
		Assert.Same(icons[3], Get<RawImage>(popup, "selectedPowerUpIcon").texture);
		// Item 1, no longer selected, shows its normal look again.
		Assert.True(Get<GameObject>(items[1], "normal").activeSelf);
		popup.PreviousPressed();
		Assert.Equal(new[] { 2 }, Selected());
		popup.BackPressed();
		Wait<SettingsScreen>();
	}

	/// <summary>
	/// These are the views of the setup wizard, shared by both setup tests.
	/// </summary>
	static readonly Type[] Wizard = { typeof(MarkerInfoScreen), typeof(SetUpGauntletScreen), typeof(MaskSetupScreen), typeof(VisionSetupScreen), typeof(BumbleBeeMaskSetupScreen), typeof(HelpScreen), typeof(GenericPopup) };

	[Fact]
	public void M9_SetupWizardChecksTheCameraScansAndWalksForwardAndBack()
	{
		Menu();
		Home();
		Views(Wizard);
		game.OnProgressionSelected(slots[0], 1);
		Wait<HomeScreen>();
		UIManager.ShowView<MarkerInfoScreen>();
		// With camera permission off, the gauntlet screen disables Scan and shows the NEED_CAMERA
		// popup.
		AndroidJavaObject.PermissionsGranted = false;
		Wait<MarkerInfoScreen>().DonePressed();
		var gauntlet = Wait<SetUpGauntletScreen>();
		Assert.False(Get<UButton>(gauntlet, "scanButton").Interactable);
		Assert.Equal(REASON_POPUP.NEED_CAMERA, Get<REASON_POPUP>(UIManager.GetInstance<GenericPopup>(), "reason"));
		UIManager.GetInstance<GenericPopup>().GotItPresses();
		AndroidJavaObject.PermissionsGranted = true;
		gauntlet.HelpClicked();
		Wait<HelpScreen>().BackPressed();
		// After granting permission, the help round trip shows the gauntlet screen again, and Scan
		// is now enabled.
		gauntlet = Wait<SetUpGauntletScreen>();
		Assert.True(Get<UButton>(gauntlet, "scanButton").Interactable);
		Host.RegisterScene("ScanGauntletScene", null);
		// From Home, Scan loads the scan scene.
		gauntlet.ScanSelected();
		Host.Step();
		Assert.True(SceneManager.GetSceneByName("ScanGauntletScene").IsValid());

		// The chain Mask, Vision and BumbleBee mask is walked forward, then Back on each screen
		// returns step by step to Home.
		UIManager.ShowView<MaskSetupScreen>();
		Wait<MaskSetupScreen>().DonePressed();
		Wait<VisionSetupScreen>().DonePressed();
		Wait<BumbleBeeMaskSetupScreen>().BackPressed();
		Wait<VisionSetupScreen>().BackPressed();
		Wait<MaskSetupScreen>().BackPressed();
		Wait<SetUpGauntletScreen>().BackSelected();
		Wait<MarkerInfoScreen>().BackPressed();
		Wait<HomeScreen>();

		// With music disabled, finishing the BumbleBee mask step shows the AIRPLANE_MODE popup.
		AudioManager.Instance.MusicEnabled = false;
		UIManager.ShowView<BumbleBeeMaskSetupScreen>();
		Wait<BumbleBeeMaskSetupScreen>().DonePressed();
		Assert.Equal(REASON_POPUP.AIRPLANE_MODE, Get<REASON_POPUP>(Wait<GenericPopup>(), "reason"));
	}

	/// <summary>
	/// Started from Settings, the gauntlet hides Scan, and ScanSelected moves on to the mask step
	/// instead of loading a scene; the last Done returns to Settings.
	/// </summary>
	[Fact]
	public void M9_SetupFromTheSettingsWalksEveryStepBackToTheSettings()
	{
		var settings = OpenSettings();
		Views(Wizard);
		settings.OnSetupClicked();
		Wait<MarkerInfoScreen>().DonePressed();
		var gauntlet = Wait<SetUpGauntletScreen>();
		Assert.False(Get<UButton>(gauntlet, "scanButton").gameObject.activeSelf);
		gauntlet.HelpClicked();
		Wait<HelpScreen>().BackPressed();
		Wait<SetUpGauntletScreen>().ScanSelected();
		Wait<MaskSetupScreen>().DonePressed();
		Wait<VisionSetupScreen>().HelpClicked();
		Wait<HelpScreen>().BackPressed();
		Wait<VisionSetupScreen>().DonePressed();
		Wait<BumbleBeeMaskSetupScreen>().DonePressed();
		Wait<SettingsScreen>();
		// Each step is logged on arrival, so gauntlet and vision are logged a second time after
		// their help round trips.
		Assert.Equal(new[] { "steps1-marker", "steps2-gauntlet", "steps2-gauntlet", "steps3-mask", "steps4-vision", "steps4-vision", "steps5-ar-google" },
			Localytics.Events.Where(e => e.Key == "settings-setup").Select(e => e.Value["steps"]));
	}
}
