// Menu jobs M10-M19: scans, radio, to the game, video tutorial, lab, generic popups, achievements, age gate, game flow, tutorials.
using System;
using System.Collections.Generic;
using System.Linq;
using Audio;
using Localization;
using LocalyticsUnity;
using Managers;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

public class MenuFlowTests : MenuTest
{
	/// <summary>
	/// Builds a named AudioItem with one sub-item whose clip is 44100 * 30 mono samples at 44100
	/// Hz, which is 30 seconds of audio. Tests can then compare the item by name or by reference.
	/// </summary>
	static AudioItem Item(string name)
	{
		var item = ScriptableObject.CreateInstance<AudioItem>();
		item.name = name;
		item.subItems = new[] { new AudioSubItem { audioClip = AudioClip.Create(name, 44100 * 30, 1, 44100, false) } };
		return item;
	}

	// A child of a prefab being built.
	static T Part<T>(Component parent, string name) where T : Component
	{
		var c = Host.Prefab(name, typeof(T)).GetComponent<T>();
		c.transform.SetParent(parent.transform, false);
		return c;
	}

	/// <summary>
	/// Waits for the generic popup and fails unless its private "reason" field matches. When
	/// several prompts queue, this pins the test to the expected one.
	/// </summary>
	static GenericPopup Popup(REASON_POPUP reason)
	{
		var popup = Wait<GenericPopup>();
		Assert.Equal(reason, Get<REASON_POPUP>(popup, "reason"));
		return popup;
	}

	/// <summary>
	/// Builds n ScriptableObjects of type T from JSON, for indices 0 to n-1. For example, n = 6
	/// yields templates for levels 0 through 5.
	/// </summary>
	static T[] List<T>(int n, Func<int, string> json) where T : ScriptableObject => Enumerable.Range(0, n).Select(i => Json<T>(json(i))).ToArray();

	// Upgrade lists: level i costs i * 100, weapon level i gives i + 3 missiles and 10 * i damage.
	static void Upgrades(object o)
	{
		// Both lists get the same six entries. Index 1 costs 100, targets 4 and deals 10 damage,
		// and index 2 costs 200. The lab tests spend from these prices.
		foreach (var name in new[] { "weapon", "armor" })
			Set(Get<UpgradeWeaponList>(o, name), "listUpgrades", List<UpgradeWeaponTemplate>(6, i => "{\"cost\":" + i * 100 + ",\"targetAmount\":" + (i + 3) + ",\"damage\":" + i * 10 + "}"));
		// Token lists use the same cost scale, with upgrade values 0, 5, 10 and so on.
		foreach (var name in new[] { "token1", "token2" })
			Set(Get<UpgradesList>(o, name), "listUpgrades", List<UpgradeTemplate>(6, i => "{\"cost\":" + i * 100 + ",\"upgrade\":" + i * 5 + "}"));
	}

	// The app as its scenes hold it: HeroCore, the managers, profile "0000", the global data, the "Empty" scene
	// (menu background, audio listener) and slot 1 chosen as ExperienceSelection does, which shows the home screen.
	GameManager Game(string completedTutorials = null, PlayerData player = null)
	{
		// Every load of "Empty" instantiates these two prefabs, so the scene callback must stay a
		// fresh lambda rather than shared instances.
		var background = Host.Prefab<HomeMenuManager>();
		var listener = Host.Prefab<SetAudioListener>();
		Host.RegisterScene("Empty", () => { Object.Instantiate(background); Object.Instantiate(listener); });
		View<HomeScreen>(v => { Upgrades(v); Part<TextMeshProUGUI>(Get<UButton>(v, "playButton"), "Label"); });
		// The configs limit progression slots to three. The tutorials are "level1" of type 1 and
		// "lab" of type 2. Each of the 17 achievements uses order i and rewards (i + 1) * 10. It
		// expects 10 for indices 0 to 2, 1 for index 16 and 5 otherwise. Achievement 16 therefore
		// completes in one step and pays 170.
		Managers("{\"powerUpConfig\":{\"assetName\":\"powerups\"},\"enemyConfig\":{\"assetName\":\"enemies\"},\"progressionConfig\":{\"maxProgressionCount\":3}}",
			"{\"m_TutorialID\":\"level1\",\"m_TutorialType\":1},{\"m_TutorialID\":\"lab\",\"m_TutorialType\":2}",
			string.Join(",", Enumerable.Range(0, 17).Select(i => "{\"order\":" + i + ",\"descriptif\":\"a" + i + "\",\"totalExpected\":" + (i < 3 ? 10 : i == 16 ? 1 : 5) + ",\"reward\":" + (i + 1) * 10 + "}")), null, (achievements, gameManager) =>
			{
				// Titles and descriptions are filled for all 17 indices, so any achievement shown
				// later reads back as "TitleN" and "DescN".
				var titles = new AchievementManager.Achievement();
				var descriptions = new AchievementManager.Achievement();
				for (int i = 0; i < 17; i++)
				{
					titles[i] = new TextID { temporary = "Title" + i };
					descriptions[i] = new TextID { temporary = "Desc" + i };
				}
				Set(achievements, "achievementTitle", titles);
				Set(achievements, "achievement", descriptions);
				Set(gameManager, "menuBackgroundMusic", Item("menu"));
				Set(gameManager, "labBackgroundMusic", Item("lab"));
			});
		SceneManager.LoadScene("Empty");
		// The player and tutorial files are saved into slot 0 before the slot is chosen. Selecting
		// it on the next line then loads them instead of the defaults. Passing "\"lab\"" marks the
		// lab tutorial as done.
		if (player != null) Save(0, player, "PlayerData");
		if (completedTutorials != null) Save(0, JsonUtility.FromJson<TutorialData>("{\"completedTutorialList\":[" + completedTutorials + "]}"), "TutorialData");
		game.OnProgressionSelected(slots[0], 1);
		Wait<HomeScreen>();
		return game;
	}

	/// <summary>
	/// Reads a save file of the currently selected progression. Assertions can then check what
	/// reached storage rather than what sits in memory.
	/// </summary>
	T Saved<T>(string file) where T : new() => HeroCore.ProgressionModule.GetProgressionSaveHandle(game.ProgressionId).LoadTextFile<T>(file);

	// The two scan scenes: the AR camera, the scan manager and its marker listener.
	static void ScanScenes()
	{
		// Each scan scene carries its own camera manager, and its listener answers a single map
		// id: 0 for the gauntlet and 1 for the role-play item. ReportMarker(0, ...) can only match
		// the gauntlet listener.
		Host.RegisterScene("ScanGauntletScene", () =>
		{
			new GameObject("Zappar").AddComponent<ZapparManager>();
			new GameObject("Scan").AddComponent<ScanGauntletManager>();
			new GameObject("Gauntlet").AddComponent<HandMapScanListener>().mapIdentifier = 0;
		});
		Host.RegisterScene("ScanRolePlayItem", () =>
		{
			new GameObject("Zappar").AddComponent<ZapparManager>();
			new GameObject("Scan").AddComponent<ScanRolePlay>();
			new GameObject("Stinger").AddComponent<RolePlayScanListener>().mapIdentifier = 1;
		});
		Views(typeof(ScanGauntletScreen), typeof(GauntletDetectedScreen), typeof(ScanGauntletErrorPopup), typeof(ScanRolePlayScreen), typeof(RolePlayDetectedScreen), typeof(ScanRolePlayErrorPopUp));
	}

	[Fact]
	public void M10_ScannedGauntletAndStingerShowTheirDetectedScreens()
	{
		Game();
		ScanScenes();
		game.ShowScanGauntlet();
		Wait<ScanGauntletScreen>().ReadyPressed();
		// The marker is reported only after ReadyPressed, because the second M10 test shows a
		// marker seen before ready is ignored.
		ZapparManager.Instance.ReportMarker(0, Vector3.forward, Quaternion.identity);
		var detected = Wait<GauntletDetectedScreen>();
		// The detected screen must come with the AR scene unloaded, so the scan scene does not
		// outlive its screen.
		Assert.False(SceneManager.GetSceneByName("ScanGauntletScene").IsValid());
		Assert.Equal("gauntlet-detected", Localytics.Events.Last(e => e.Key == "roleplay-item-scanned").Value["fail-reasons"]);

		detected.ConfirmPressed();
		Wait<ScanRolePlayScreen>().ReadyPressed();
		ZapparManager.Instance.ReportMarker(1, Vector3.forward, Quaternion.identity);
		Wait<RolePlayDetectedScreen>();
		Assert.True(game.IsRolePlay);
		Assert.False(SceneManager.GetSceneByName("ScanRolePlayItem").IsValid());
	}

	[Fact]
	public void M10_ScansSeeNothingBeforeReadyAndTimeOutToTheirErrorPopups()
	{
		Game();
		ScanScenes();
		game.ShowScanGauntlet();
		Wait<ScanGauntletScreen>().ReadyPressed();
		// After 14 seconds no error popup exists yet, so the scan timeout is longer than that. The
		// following Wait then lets it expire.
		Host.RunSeconds(14f);
		Assert.Null(UIManager.GetInstance<ScanGauntletErrorPopup>());
		Wait<ScanGauntletErrorPopup>();
		Assert.False(SceneManager.GetSceneByName("ScanGauntletScene").IsValid());
		Assert.Equal("fail", Localytics.Events.Last(e => e.Key == "gauntlet-detected").Value["status"]);

		game.ShowScanRolePlayItem();
		var screen = Wait<ScanRolePlayScreen>();
		// This marker is shown and lost again before ReadyPressed. The 14 seconds that follow must
		// still end in the error popup, with role-play left false.
		ZapparManager.Instance.ReportMarker(1, Vector3.forward, Quaternion.identity);
		Host.RunSeconds(2f);
		ZapparManager.Instance.ReportMarker(1, Vector3.forward, Quaternion.identity, false);
		screen.ReadyPressed();
		Host.RunSeconds(14f);
		Assert.Null(UIManager.GetInstance<RolePlayDetectedScreen>());
		Wait<ScanRolePlayErrorPopUp>();
		Assert.False(game.IsRolePlay);
		Assert.Equal("fail", Localytics.Events.Last(e => e.Key == "roleplay-item-scanned").Value["status"]);
	}

	/// <summary>
	/// Reaches the private "music" AudioObject of the AudioManager. It is null while no music
	/// object exists, which the video tutorial test asserts.
	/// </summary>
	static AudioObject Music => Get<AudioObject>(AudioManager.Instance, "music");

	[Fact]
	public void M11_RadioPreviewsAStationAndSelectsIt()
	{
		Game();
		new GameObject("Time").AddComponent<TimeManager>();
		new GameObject("HeroAudio").AddComponent<HeroAudioManager>();
		var stations = new[] { Item("rock"), Item("jazz") };
		var radio = Host.Prefab<RadioMusicManager>();
		// Station ids start at 7, not at list indices, so the test can tell a radio id from a
		// position. Rock is 7 and jazz is 8.
		Set(radio, "ListMusicItem", stations.Select((a, i) => new RadioMusicManager.RadioMusicInfo { id = 7 + i, audioItem = a, locId = new TextID { temporary = a.name } }).ToList());
		Object.Instantiate(radio);
		Views(typeof(GenericPopup));
		// Each station toggle joins the shared toggle group, so selecting one clears the other.
		// Each needle anchor sits at x = i, so the two needle positions differ.
		View<MusicSelectionScreen>(v => Set(v, "radioInfoList", Enumerable.Range(0, 2).Select(i =>
		{
			var toggle = Part<UToggleButton>(v, "Station" + i);
			toggle.Group = Get<UToggleButtonGroup>(v, "toggleGroup");
			var needle = Part<Transform>(v, "Needle" + i);
			needle.position = new Vector3(i, 0, 0);
			return new MusicSelectionScreen.ToggleRadioInfo { radioId = 7 + i, toggleList = toggle, needlePosition = needle };
		}).ToList()));
		// Keeps the menu track so the test can later prove it stopped once a station is chosen.
		var menu = Music.AudioItem;

		UIManager.ShowView<MusicSelectionScreen>();
		var screen = Wait<MusicSelectionScreen>();
		// The screen picks its own starting station, so the test reads it rather than assuming
		// index 0. The other station is then 1 - shown.
		var shown = Get<int>(screen, "selectedRadio");
		Assert.True(AudioManager.IsPlaying(stations[shown]));
		Assert.Equal(stations[shown].name + " *", Text(screen, "titleMusic"));
		// While a station previews, the menu music is muted rather than replaced.
		Assert.True(Music.audio.mute);

		int other = 1 - shown;
		screen.ChangeMusic(other);
		// 0.3 seconds lets the station switch finish before the play states, toggles and needle
		// are compared.
		Host.RunSeconds(0.3f);
		var infos = Get<List<MusicSelectionScreen.ToggleRadioInfo>>(screen, "radioInfoList");
		Assert.False(AudioManager.IsPlaying(stations[shown]));
		Assert.True(AudioManager.IsPlaying(stations[other]));
		Assert.True(infos[other].toggleList.ToggleState);
		Assert.False(infos[shown].toggleList.ToggleState);
		Assert.Equal(infos[other].needlePosition.position, Get<GameObject>(screen, "needle").transform.position);

		// Confirming stores the radio id (7 + other), swaps that item into the music object and
		// unmutes it. It then moves on to the airplane-mode prompt.
		screen.ButtonNextClicked();
		Assert.Equal(7 + other, RadioMusicManager.Instance.SelectedMusicId);
		Assert.Same(stations[other], Music.AudioItem);
		Assert.False(Music.audio.mute);
		Assert.False(AudioManager.IsPlaying(menu));
		Assert.Equal("BY_USER", Localytics.Events.Last(e => e.Key == "music-track-selected").Value["selection-type"]);
		Popup(REASON_POPUP.AIRPLANE_MODE);
	}

	[Fact]
	public void M12_AirplaneModeCheckThenTheTransitionLoadsTheGameInLandscape()
	{
		Game();
		Views(typeof(GenericPopup), typeof(TransitionScreen));
		Host.RegisterScene("BumblebeeGameScene", () => new GameObject("Level"));
		// Starting in portrait makes the later switch to LandscapeRight observable.
		Screen.orientation = ScreenOrientation.Portrait;

		game.IsAirPlaneMode();
		Popup(REASON_POPUP.AIRPLANE_MODE).GotItPresses();
		Wait<TransitionScreen>();
		Assert.True(game.IsStereoSelected);
		Assert.Contains(Localytics.Events, e => e.Key == "touch-time-played");
		// At 3 seconds the game scene is not loaded yet. At 4 seconds the screen is landscape, and
		// by 4.6 seconds the scene is active and the transition is gone.
		Host.RunSeconds(3f);
		Assert.False(SceneManager.GetSceneByName("BumblebeeGameScene").IsValid());
		Host.RunSeconds(1f);
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		Assert.True(Screen.width > Screen.height);
		Host.RunSeconds(0.6f);
		Assert.Equal("BumblebeeGameScene", SceneManager.GetActiveScene().name);
		Assert.Null(UIManager.GetInstance<TransitionScreen>());

		// With no network, IsAirPlaneMode goes straight to the transition and shows no popup.
		Host.InternetReachability = NetworkReachability.NotReachable;
		game.IsAirPlaneMode();
		Wait<TransitionScreen>();
		Assert.Null(UIManager.GetInstance<GenericPopup>());
	}

	// The tutorial video's player sits under its hidden video screen, as in the prefab.
	static void VideoTutorial(bool loads = true) => View<VideoTutorialScreen>(v =>
	{
		var video = Get<GameObject>(v, "videoScreen");
		var player = Get<MediaPlayerCtrl>(v, "videoMediaPlayerCtrl");
		player.transform.SetParent(video.transform, false);
		// Auto-play stands in for whether the video ever loads. The false case drives the timeout
		// test.
		player.m_bAutoPlay = loads;
		video.SetActive(false);
		Get<GameObject>(v, "buttonGotIt").SetActive(false);
	});

	[Fact]
	public void M13_VideoTutorialPlaysThenGotItChecksTheCameraAndScans()
	{
		Game();
		ScanScenes();
		VideoTutorial();
		UIManager.ShowView<VideoTutorialScreen>();
		var screen = Wait<VideoTutorialScreen>();
		// Opening the video screen leaves no music object, so nothing plays over the video.
		Assert.Null(Music);
		Assert.True(Get<GameObject>(screen, "loading").activeSelf);
		Host.RunSeconds(1f);
		Assert.False(Get<GameObject>(screen, "loading").activeSelf);
		Assert.False(Get<GameObject>(screen, "buttonGotIt").activeSelf);
		// The GotIt button stays hidden for the first seconds and appears by 6 seconds in total.
		Host.RunSeconds(5f);
		Assert.True(Get<GameObject>(screen, "buttonGotIt").activeSelf);

		screen.GotItClicked();
		Wait<ScanGauntletScreen>();
		Assert.Null(UIManager.GetInstance<VideoTutorialScreen>());
		// GotIt leads straight into the gauntlet scan, closes the video screen and does not load
		// the menu scene.
		Assert.False(SceneManager.GetSceneByName("BumblebeeMenuScene").IsValid());
	}

	[Fact]
	public void M13_VideoThatNeverLoadsTimesOutAndADeniedCameraStops()
	{
		Game();
		Views(typeof(GenericPopup));
		VideoTutorial(false);
		UIManager.ShowView<VideoTutorialScreen>();
		// After 16 seconds without loading, the error popup is not up yet. The Wait that follows
		// catches the VIDEO_ERROR prompt. Dismissing it counts the tutorial as seen and brings
		// music back.
		Host.RunSeconds(16f);
		Assert.Null(UIManager.GetInstance<GenericPopup>());
		Popup(REASON_POPUP.VIDEO_ERROR).GotItPresses();
		Assert.Null(UIManager.GetInstance<VideoTutorialScreen>());
		Assert.True(game.HasSeenVideoTuto);
		Assert.NotNull(Music);

		// With camera permission denied, GotIt raises NEED_CAMERA and keeps the video screen open.
		AndroidJavaObject.PermissionsGranted = false;
		UIManager.ShowView<VideoTutorialScreen>();
		Wait<VideoTutorialScreen>().GotItClicked();
		Popup(REASON_POPUP.NEED_CAMERA);
		Assert.NotNull(UIManager.GetInstance<VideoTutorialScreen>());
	}

	// The lab with its four tabs (the weapon tab first) and the tutorial bubble; the player's clicks select a tab.
	static readonly string[] Tabs = { "btnToken02", "btnToken01", "btnArmor", "btnWeapon" };
	/// <summary>
	/// Created by LabView and used by Tab and the achievement claim. Any test that selects UI
	/// objects must call LabView first.
	/// </summary>
	UnityEngine.EventSystems.EventSystem events;

	UpgradeScreen Lab()
	{
		// The lab view must be registered before LabPressed, or the home screen has no
		// UpgradeScreen to open.
		LabView();
		UIManager.GetInstance<HomeScreen>().LabPressed();
		return Wait<UpgradeScreen>();
	}

	void LabView()
	{
		View<UpgradeScreen>(v =>
		{
			Upgrades(v);
			v.textMissiles.temporary = "{0}";
			// Each new tab overwrites "currentButton", so the last one in Tabs, btnWeapon, starts
			// as the current tab.
			foreach (var tab in Tabs) Set(v, "currentButton", Part<UToggleButton>(v, tab));
			var bubble = Get<TutorialPopUp>(v, "tutoPopUp");
			Set(bubble, "title", Part<TextMeshProUGUI>(bubble, "Title"));
			Set(bubble, "description", Part<TextMeshProUGUI>(bubble, "Description"));
			bubble.labTitle.temporary = "lab";
			bubble.token2Title.temporary = "token2";
			bubble.weaponTitle.temporary = "weapon";
			bubble.upgradeTitle.temporary = "upgrade";
		});
		// A fresh EventSystem is created on each call. The field always refers to the latest one.
		events = new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
	}

	void Tab(UpgradeScreen lab, string name)
	{
		// Makes the tab the EventSystem's selected object before ClickElement is called. The 0.2
		// seconds that follow let the tab change settle before asserts.
		events.SetSelectedGameObject(lab.transform.Find(name).gameObject);
		lab.ClickElement();
		Host.RunSeconds(0.2f);
	}

	[Fact]
	public void M14_LabUpgradesWeaponArmorAndTokensForCurrency()
	{
		// Starting with 350 and the lab tutorial done makes the lab open straight into normal use.
		Game("\"lab\"", new PlayerData { numberCurency = 350 });
		var lab = Lab();
		var player = PlayerManager.Instance.PlayerInformation;
		var upgrade = Get<UButton>(lab, "upgrade");
		Assert.Equal("lab", Music.AudioItem.name);
		Assert.Equal("350", Text(lab, "currency"));
		// Level 1 items show the index 1 cost of 100 and a next missile count of 4, which is 1 +
		// 3.
		Assert.Equal("100", Text(lab, "txtNumber"));
		Assert.Equal("4 *", Text(lab, "txtNextLevelNumber"));

		// Reversed Tabs begins btnWeapon, btnArmor, btnToken01. Three upgrades at 100 each take
		// 350 down to 50.
		foreach (var tab in Tabs.Reverse().Take(3))
		{
			Tab(lab, tab);
			Assert.True(upgrade.interactable);
			lab.CLickUpgrade();
		}
		Assert.Equal(50, player.Currency);
		Assert.Equal(new[] { 4, 10, 4, 5 }, new[] { player.MaxMissiles, player.MissileDamages, player.Armor, player.DefenseToken });
		Assert.Equal(10f, player.ShieldTime);
		Assert.Equal("50", Text(lab, "currency"));
		// With 50 left, below the 100 a token's next level costs, the button is expected disabled.
		// Clicking anyway must leave token2 at level 1.
		Tab(lab, "btnToken02");
		Assert.False(upgrade.interactable);
		lab.CLickUpgrade();
		Assert.Equal(1, player.LevelUpgrade(3));

		var saved = Saved<PlayerData>("PlayerData");
		Assert.Equal(50, saved.numberCurency);
		// Three items reached level 2 and token2 stayed at 1. Each upgrade also advances the
		// first-upgrade achievement, which ends at 3.
		Assert.Equal(new[] { 2, 2, 2, 1 }, saved.levelUpgrades);
		Assert.Equal(3, AchievementManager.Instance.AchievementsList.PlayerAchivements[AchievementManager.Achievement.TECH_FIRST_UPGRADE].Progression);
		Assert.Contains(Localytics.Events, e => e.Key == "defense-repair-token");
	}

	[Fact]
	public void M14_LabKeepsAMaxedOutItemFromUpgrading()
	{
		// Armor already sits at level 5, the last index of its six-entry list, so its upgrade
		// button must stay disabled. Weapon at level 1 remains upgradable with the same money.
		Game("\"lab\"", new PlayerData { numberCurency = 350, levelUpgrades = new[] { 1, 5, 1, 1 } });
		var lab = Lab();
		var upgrade = Get<UButton>(lab, "upgrade");
		Tab(lab, "btnWeapon");
		Assert.True(upgrade.interactable);
		Tab(lab, "btnArmor");
		Assert.False(upgrade.interactable);
	}

	[Fact]
	public void M14_LabTutorialLeadsThroughTheTabsInOrderThenUpgrades()
	{
		// No completed tutorials are saved, so the lab tutorial runs. The player has exactly 100,
		// one upgrade's cost.
		Game(null, new PlayerData { numberCurency = 100 });
		var lab = Lab();
		var bubble = Get<TutorialPopUp>(lab, "tutoPopUp");
		Host.RunSeconds(0.5f);
		Assert.True(Get<GameObject>(lab, "tutoBLocker").activeSelf);
		Assert.True(Get<GameObject>(lab, "token2Finger").activeSelf);
		Assert.Equal("lab *", Text(bubble, "title"));
		Assert.False(Get<UButton>(lab, "upgrade").interactable);

		// During the tutorial an out-of-order tab is refused: armor stays off and weapon stays
		// current.
		Tab(lab, "btnArmor");
		Assert.False(lab.transform.Find("btnArmor").GetComponent<UToggleButton>().ToggleState);
		Assert.Equal("btnWeapon", Get<UToggleButton>(lab, "currentButton").name);
		// Walking btnToken02, btnToken01, btnArmor, btnWeapon in that order is accepted step by
		// step. Finishing on weapon unblocks the upgrade button.
		foreach (var tab in Tabs)
		{
			Tab(lab, tab);
			Assert.Equal(tab, Get<UToggleButton>(lab, "currentButton").name);
		}
		Assert.Equal("weapon *", Text(bubble, "title"));
		Assert.False(Get<GameObject>(lab, "tutoBLocker").activeSelf);
		Assert.True(Get<UButton>(lab, "upgrade").interactable);

		// The single upgrade spends all 100, raises weapon to level 2 and saves "lab" as
		// completed.
		lab.CLickUpgrade();
		Assert.Equal("upgrade *", Text(bubble, "title"));
		Assert.Equal(2, PlayerManager.Instance.PlayerInformation.LevelUpgrade(0));
		Assert.Equal(0, PlayerManager.Instance.PlayerInformation.Currency);
		Assert.Contains("lab", Saved<TutorialData>("TutorialData").CompletedTutorialList);
	}

	[Fact]
	public void M15_GenericPopupTextsAndGotItForEachReason()
	{
		Game();
		Host.RegisterScene("BumblebeeGameScene", null);
		Views(typeof(MarkerInfoScreen), typeof(TransitionScreen));
		View<GenericPopup>(v =>
		{
			// Reflection sets every public TextID field's text to its own field name. Each popup
			// text can then be traced back to the field that supplied it.
			foreach (var f in typeof(GenericPopup).GetFields().Where(f => f.FieldType == typeof(TextID))) ((TextID)f.GetValue(v)).temporary = f.Name;
			// The two templates show substitution: "[X]" becomes 10 seconds and "{0}" becomes
			// level 1 in the assertions below.
			v.serverErrorDesc.temporary = "retry in [X] s";
			v.simulationDesc.temporary = "level {0}";
		});
		var texts = new Dictionary<REASON_POPUP, string>();
		int callbacks = 0;
		foreach (REASON_POPUP reason in Enum.GetValues(typeof(REASON_POPUP)))
		{
			// Every reason is shown with a callback that counts its dismissal. UPDATE is closed
			// through CloseView instead of GotIt, and the totals below expect 14 counted
			// callbacks.
			UIManager.ShowView<GenericPopup>(ViewLayers.Prompt, new GenericPopupInfo { reason = reason, callback = () => callbacks++ });
			var popup = Popup(reason);
			texts[reason] = Text(popup, "title") + "|" + Text(popup, "description");
			if (reason == REASON_POPUP.INTERNET)
				Assert.True(!Get<UButton>(popup, "gotIt").gameObject.activeSelf && Get<UButton>(popup, "btnRetry").gameObject.activeSelf);
			if (reason == REASON_POPUP.UPDATE) UIManager.CloseView(popup);
			else popup.GotItPresses();
			Host.Run(3);
			Assert.Null(UIManager.GetInstance<GenericPopup>());
			// Some reasons lead on: MUTE opens the marker info screen, and AIRPLANE_MODE starts
			// the transition with stereo selected.
			if (reason == REASON_POPUP.MUTE) Wait<MarkerInfoScreen>();
			if (reason == REASON_POPUP.AIRPLANE_MODE) Assert.True(Wait<TransitionScreen>() != null && game.IsStereoSelected);
		}
		Assert.Equal(14, callbacks);
		// Going through the reasons also marks the mandatory break as seen on the player.
		Assert.True(PlayerManager.Instance.PlayerInformation.HasSeenMandatoryBreak);
		Assert.Equal("muteTitle *|muteDesc *", texts[REASON_POPUP.MUTE]);
		// INTERNET_VIDEO reuses the internet title and description, so the two reasons share one
		// text.
		Assert.Equal("internetTitle *|internetDesc *", texts[REASON_POPUP.INTERNET_VIDEO]);
		Assert.Equal(texts[REASON_POPUP.INTERNET], texts[REASON_POPUP.INTERNET_VIDEO]);
		Assert.Equal("serverErrorTitle *|retry in 10 s *", texts[REASON_POPUP.SERVER_ERROR]);
		Assert.Equal("simulationTitle *|level 1 *", texts[REASON_POPUP.SIMULATION]);
		// NEED_CAMERA's title is a fixed string rather than a field name, and TRY_AGAIN shows an
		// empty title.
		Assert.Equal("Camera Required", texts[REASON_POPUP.NEED_CAMERA].Split('|')[0]);
		Assert.Equal("|tryAgainDesc *", texts[REASON_POPUP.TRY_AGAIN]);
		Assert.Equal(14, texts.Values.Distinct().Count());
	}

	// Achievement rows "Row0i": a bar, texts, a "full" part with its claim button and reward, a hidden "claimed" part.
	static void AchievementRows() => View<AchievementScreen>(v =>
	{
		// Two rows, "Row00" and "Row01", each get the same named children. Each<T> creates one
		// part per row, optionally under a parent chosen per row, and returns them in row order.
		var rows = Enumerable.Range(0, 2).Select(i => Part<RectTransform>(v, "Row0" + i)).ToArray();
		T[] Each<T>(string name, Func<RectTransform, Component> parent = null) where T : Component => rows.Select(r => Part<T>(parent?.Invoke(r) ?? r, name)).ToArray();
		Set(v, "txtTitle", Each<TextMeshProUGUI>("Title"));
		Set(v, "txtDescs", Each<TextMeshProUGUI>("Desc"));
		Set(v, "txtProgressions", Each<TextMeshProUGUI>("Progression"));
		Set(v, "txtNumbers", Each<TextMeshProUGUI>("Reward"));
		Set(v, "progressionBars", Each<UnityEngine.UI.Image>("Fill", r => Part<RectTransform>(r, "Bar")));
		var full = Each<RectTransform>("Full");
		var claimed = Each<RectTransform>("Claimed");
		foreach (var part in full.Concat(claimed)) part.gameObject.SetActive(false);
		// These parts are not stored in fields. The test reaches them by path, such as
		// "Full/Currency" and "Full/Claim".
		Each<TextMeshProUGUI>("Currency", r => r.Find("Full"));
		Each<UButton>("Claim", r => r.Find("Full"));
		Each<UnityEngine.UI.Image>("Icon", r => Part<UButton>(r.Find("Claimed"), "Button"));
		Each<TextMeshProUGUI>("Amount", r => r.Find("Claimed"));
		Set(v, "progressionBar_fulls", full.Select(p => p.gameObject).ToArray());
		Set(v, "progressionBar_Claimeds", claimed.Select(p => p.gameObject).ToArray());
	});

	[Fact]
	public void M16_AchievementProgressPopupThenClaimSaved()
	{
		Game("\"lab\"");
		Views(typeof(AchievementPopup));
		AchievementRows();
		// Unlocking endless mode completes achievement 16, whose target is 1, and reports its
		// title to analytics.
		game.UnlockEndless();
		Assert.Equal(16, AchievementManager.Instance.NewAchievement);
		Assert.Equal("Title16 *", Localytics.Events.Last(e => e.Key == "achievements").Value["achievements-completed"]);

		LabView();
		// The progress popup appears only after leaving the lab, and opening it clears
		// NewAchievement back to -1.
		game.QuitToUpdate();
		Wait<UpgradeScreen>().BackPressed();
		var popup = Wait<AchievementPopup>();
		Assert.Equal("Title16 *|Desc16 *", Text(popup, "txtName") + "|" + Text(popup, "txtDescs"));
		Assert.Equal(-1, AchievementManager.Instance.NewAchievement);
		popup.Claim();
		var screen = Wait<AchievementScreen>();
		Assert.Null(UIManager.GetInstance<AchievementPopup>());
		string Cell(int i, string part) => screen.transform.Find("Row0" + i + "/" + part).GetComponent<TextMeshProUGUI>().text;
		// Row 0 shows achievement 16 done at 1 / 1 with reward (16 + 1) * 10 = 170. Row 1 shows an
		// achievement with target 10 at 0 / 10.
		Assert.Equal("Title16 *|1 / 1|170|0 / 10", Cell(0, "Title") + "|" + Cell(0, "Progression") + "|" + Cell(0, "Full/Currency") + "|" + Cell(1, "Progression"));
		var row = screen.transform.Find("Row00");

		// The claim button is selected in the EventSystem before ClaimClick, just as Tab does for
		// lab tabs.
		events.SetSelectedGameObject(row.Find("Full/Claim").gameObject);
		screen.ClaimClick();
		// Claiming swaps the row to its claimed part and hides the full part and the bar. It adds
		// 170 to the empty balance and saves both the claim and the money.
		Assert.True(row.Find("Claimed").gameObject.activeSelf && !row.Find("Full").gameObject.activeSelf && !row.Find("Bar").gameObject.activeSelf);
		Assert.Equal("170", Text(screen, "currency"));
		Assert.True(Saved<AchievementData>("AchievementData").achievementsList[16].Claimed);
		Assert.Equal(170, Saved<PlayerData>("PlayerData").numberCurency);
	}

	// The player types a date digit by digit in the age gate's field.
	static void Type(AgeGatePopup gate, string digits)
	{
		// The field is cleared and OnValueChanged is called after each digit, like keystrokes.
		// Formatting and validation then run on every partial entry.
		var field = Get<TMP_InputField>(gate, "text");
		field.text = "";
		gate.OnValueChanged();
		foreach (var digit in digits)
		{
			field.text += digit;
			gate.OnValueChanged();
		}
	}

	static GlobalData Global => HeroCore.SaveModule.GetGlobalSaveHandle().LoadTextFile<GlobalData>("GlobalData");

	[Fact]
	public void M17_YoungerLocksTheAgeGateFor6HoursThenOlderOpensTheStore()
	{
		Game();
		Views(typeof(GenericPopup), typeof(AgeGatePopup));
		game.AgeGatePopUp();
		var gate = Wait<AgeGatePopup>();
		// A date ten years back counts as younger. Done still enables, but it locks the gate
		// instead of opening the store.
		Type(gate, DateTime.Today.AddYears(-10).ToString("ddMMyyyy"));
		Assert.True(Get<UButton>(gate, "done").Interactable);
		gate.DoneClicked();
		Host.Run(3);
		Assert.Null(UIManager.GetInstance<AgeGatePopup>());
		Assert.Null(Host.LastOpenedUrl);
		Assert.True(Global.ageGateIsLocked);

		game.AgeGatePopUp();
		// While locked, asking for the gate shows TRY_AGAIN instead.
		Popup(REASON_POPUP.TRY_AGAIN).GotItPresses();
		Assert.Null(UIManager.GetInstance<AgeGatePopup>());

		var locked = Global;
		// The lock time is moved 6.1 hours back, saved and reloaded, so the six-hour lock has
		// expired when the gate is asked for again.
		locked.lockedTime = DateTime.Now.AddHours(-6.1).Ticks;
		HeroCore.SaveModule.GetGlobalSaveHandle().SaveTextFile("GlobalData", locked);
		game.LoadGlobalData();
		game.AgeGatePopUp();
		gate = Wait<AgeGatePopup>();
		Assert.False(Global.ageGateIsLocked);
		// A date twenty years back counts as older, and Done opens the store link.
		Type(gate, DateTime.Today.AddYears(-20).ToString("ddMMyyyy"));
		gate.DoneClicked();
		Assert.Equal("https://shop.example/en/store/item", Host.LastOpenedUrl);
	}

	[Fact]
	public void M17_DoneOnlyForAWholeValidDate()
	{
		Game();
		Views(typeof(AgeGatePopup));
		game.AgeGatePopUp();
		var gate = Wait<AgeGatePopup>();
		var done = Get<UButton>(gate, "done");
		Type(gate, "1203");
		// Partial input fills the placeholder, so "1203" shows as "12/03/YYYY" with Done off.
		Assert.Equal("12/03/YYYY", Text(gate, "placeholder"));
		Assert.False(done.Interactable);
		// Day 32, month 13, 30 February and day 00 are each refused even though they have eight
		// digits.
		foreach (var date in new[] { "32012000", "01132000", "30022000", "00012000" })
		{
			Type(gate, date);
			Assert.False(done.Interactable, date);
		}
		// A ninth digit is dropped, leaving "29022000". Because 2000 is a leap year, 29 February
		// is valid.
		Type(gate, "290220001");
		Assert.Equal("29022000", Get<TMP_InputField>(gate, "text").text);
		Assert.Equal("29/02/2000", Text(gate, "viewText"));
		Assert.True(done.Interactable);
	}

	[Fact]
	public void M18_LevelDoneRaisesTheDifficultyAndUnlocksEndlessAfterLevel10()
	{
		Game();
		var gameplay = new GameObject("Gameplay").AddComponent<GameplayManager>();
		// The gameplay manager is disabled so only its marker count matters.
		gameplay.enabled = false;
		var achievements = AchievementManager.Instance.AchievementsList.PlayerAchivements;
		// Levels 1 to 9 advance. The tenth call is refused while NbMarkerFound is 0, leaving level
		// 10 and achievement 0 at 9.
		for (int level = 1; level < 10; level++) game.LevelDone();
		game.LevelDone(); // level 10 is not done while no marker was found
		Assert.Equal(10, game.CurrentLevel);
		Assert.Equal(9, achievements[0].Progression);

		// NbMarkerFound is set through reflection. The next LevelDone then finishes level 10, goes
		// back to level 1 at MEDIUM and unlocks endless mode.
		typeof(GameplayManager).GetProperty("NbMarkerFound").SetValue(gameplay, 1); // the level's markers were seen
		game.LevelDone();
		Assert.Equal(1, game.CurrentLevel);
		Assert.Equal(GameManager.Difficulty.MEDIUM, game.GetDifficulty);
		Assert.Equal(GameManager.Difficulty.NORMAL, game.PreviousDifficulty);
		Assert.True(game.EndlessModeUnlocked);
		Assert.True(achievements[2].Claimable() && achievements[16].Claimable());
		Assert.Equal(16, AchievementManager.Instance.NewAchievement);
		Assert.Equal("10NORMAL", Localytics.Events.Last(e => e.Key == "level").Value["level-reached"]);

		// Twenty more levels raise MEDIUM to HARD.
		for (int level = 0; level < 20; level++) game.LevelDone();
		Assert.Equal(GameManager.Difficulty.HARD, game.GetDifficulty);
		// The data is saved before switching slots, so slot 1 keeps HARD and endless mode. Slot 2
		// starts fresh at NORMAL and locked.
		game.SaveGameplayData();
		game.OnProgressionSelected(slots[1], 2);
		Assert.Equal(GameManager.Difficulty.NORMAL, game.GetDifficulty);
		Assert.False(game.EndlessModeUnlocked);
		game.OnProgressionSelected(slots[0], 1);
		Assert.Equal(GameManager.Difficulty.HARD, game.GetDifficulty);
		Assert.True(game.EndlessModeUnlocked);
	}

	[Fact]
	public void M18_GameInLandscapeThenMandatoryBreakInTheLabWithACountdown()
	{
		Game("\"lab\"");
		LabView();
		Views(typeof(GenericPopup));
		Host.RegisterScene("BumblebeeGameScene", () => new GameObject("Level"));
		// Loading the game leaves one scene open and switches to landscape within a second.
		game.LoadGameScene();
		Host.RunSeconds(1f);
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		Assert.Equal(1, SceneManager.sceneCount);
		Assert.Equal("BumblebeeGameScene", SceneManager.GetActiveScene().name);

		// ForcePause and the started countdown are set before QuitForMandatory, which returns to
		// portrait, the menu scenes and the lab. Dismissing the break prompt follows that.
		game.ForcePause = true;
		game.InitCoundownBetweenGame();
		game.QuitForMandatory();
		Wait<UpgradeScreen>();
		Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		Assert.True(SceneManager.GetSceneByName("Empty").IsValid() && SceneManager.GetSceneByName("BumblebeeMenuScene").IsValid());
		Assert.False(SceneManager.GetSceneByName("BumblebeeGameScene").IsValid());
		Popup(REASON_POPUP.MANDATORY_BREAK).GotItPresses();
		Assert.True(PlayerManager.Instance.PlayerInformation.HasSeenMandatoryBreak);
		Assert.True(game.IsCountdownBetweenGames);
		// The countdown starts between 50 and 59 seconds. Running it to 0.5 seconds short leaves
		// it above zero, and 0.6 seconds more brings it to zero or below.
		Assert.InRange(game.CountDownBetweenGames, 50f, 59f);
		Host.RunSeconds(game.CountDownBetweenGames - 0.5f);
		Assert.True(game.CountDownBetweenGames > 0f);
		Host.RunSeconds(0.6f);
		Assert.True(game.CountDownBetweenGames <= 0f);
	}

	[Fact]
	public void M19_TutorialStateIsSavedPerSlotAndLoadedWithTheHero()
	{
		Game();
		var tutorials = TutorialManager.Instance;
		Assert.False(tutorials.IsTutorialCompleted(ETutorial.BUMBLEBEE_LEVEL1));
		// ETutorial.None always counts as completed.
		Assert.True(tutorials.IsTutorialCompleted(ETutorial.None));
		tutorials.StartTutorial(ETutorial.BUMBLEBEE_LEVEL1);
		// Stopping a started tutorial marks it completed and saves its id, "level1", in the slot's
		// file.
		tutorials.StopTutorial();
		Assert.True(tutorials.IsTutorialCompleted(ETutorial.BUMBLEBEE_LEVEL1));
		Assert.Equal(new[] { "level1" }, Saved<TutorialData>("TutorialData").CompletedTutorialList);

		// Slot 2 has its own tutorial file without "level1". Returning to slot 1 reloads it, while
		// "lab" stays incomplete there.
		game.OnProgressionSelected(slots[1], 2);
		Assert.False(tutorials.IsTutorialCompleted(ETutorial.BUMBLEBEE_LEVEL1));
		game.OnProgressionSelected(slots[0], 1);
		Assert.True(tutorials.IsTutorialCompleted(ETutorial.BUMBLEBEE_LEVEL1));
		Assert.False(tutorials.IsTutorialCompleted(ETutorial.LAB));
	}
}
