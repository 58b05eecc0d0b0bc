// Framework jobs F1-F5, F7: views, buttons, localization, audio, preferences, analytics.
using System;
using System.IO;
using System.Linq;
using Audio;
using Localization;
using LocalyticsUnity;
using Managers;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;

/// <summary>
/// Keeps the IViewInfo passed to Init so a test can check that the same object is handed back when
/// the view is shown again.
/// </summary>
public class FwScreenA : View
{
	public IViewInfo info;
	public override void Init(IViewInfo viewInfo) { base.Init(viewInfo); info = viewInfo; }
}

public class FwScreenB : View { }

public class FwPopup : View { }

public class FwInfo : IViewInfo { }

public class FrameworkTests : EngineTest
{
	/// <summary>
	/// The prefab's cameraPrefab field is cleared before instantiating, so the copy is built
	/// without a camera prefab.
	/// </summary>
	static UIManager NewUIManager()
	{
		var prefab = Host.Prefab<UIManager>();
		Set(prefab, "cameraPrefab", null);
		return UnityEngine.Object.Instantiate(prefab);
	}

	static void RegisterView<T>() where T : View
	{
		// Resources resolve at "UI/<Name>/<Name>", so FwScreenA registers at
		// "UI/FwScreenA/FwScreenA". The prefab carries a Canvas and a CanvasGroup next to the
		// view.
		Host.RegisterResource("UI/" + typeof(T).Name + "/" + typeof(T).Name, Host.Prefab(typeof(T).Name, typeof(Canvas), typeof(CanvasGroup), typeof(T)));
	}

	static AudioItem Item(string name, float length, AudioPickSubItemMode mode = AudioPickSubItemMode.Random, int clips = 1)
	{
		var item = ScriptableObject.CreateInstance<AudioItem>();
		item.name = name;
		item.pickMode = mode;
		// Sub-item i gets (i + 1) times the base sample count. With length 0.2 at 44100 Hz, clip 0
		// has 8820 samples and clip 1 has 17640, so clips of one item differ in length.
		item.subItems = Enumerable.Range(0, clips).Select(i => new AudioSubItem { audioClip = AudioClip.Create(name + i, (int)(length * 44100) * (i + 1), 1, 44100, false) }).ToArray();
		return item;
	}

	static Language NewLanguage(string name, string bundle, string id, string text)
	{
		var language = ScriptableObject.CreateInstance<Language>();
		// The JSON is built by concatenation, so bundle, id and text must hold no quotes or
		// backslashes.
		JsonUtility.FromJsonOverwrite("{\"bundles\":[{\"name\":\"" + bundle + "\",\"ids\":[\"" + id + "\"],\"pairs\":[{\"text\":\"" + text + "\"}]}]}", language);
		language.name = name;
		return language;
	}

	static void Click(Button button)
	{
		var data = new PointerEventData(EventSystem.current);
		// Down is sent before click, in the order a real press delivers them.
		button.OnPointerDown(data);
		button.OnPointerClick(data);
	}

	[Fact]
	public void F1_ViewsShowOnLayersWithIntroBackStackAndClose()
	{
		NewUIManager();
		RegisterView<FwScreenA>();
		RegisterView<FwScreenB>();
		string tag = null;
		UI.View.OnShowView += t => tag = t;
		IView shown = null, closed = null;
		UIManager.OnShowedView += (v, i) => shown = v;
		UIManager.OnClosedView += (v, i) => closed = v;
		var info = new FwInfo();

		UIManager.ShowView<FwScreenA>(ViewLayers.Main, info);
		// The transition is reported as soon as ShowView returns, before any frame runs.
		Assert.True(UIManager.Transitioning);
		Assert.True(Host.RunUntil(Shown<FwScreenA>, 30));
		var a = UIManager.GetInstance<FwScreenA>();
		Assert.Same(info, a.info);
		Assert.Same(a, shown);
		Assert.Equal("FwScreenA", tag);
		Assert.Equal("Main", a.transform.parent.name);
		Assert.Equal("Main", a.GetComponent<Canvas>().sortingLayerName);

		UIManager.ShowView<FwScreenB>();
		Assert.True(Host.RunUntil(Shown<FwScreenB>, 30));
		// One more frame after FwScreenB shows is needed before FwScreenA is gone and OnClosedView
		// has reported it.
		Host.Step();
		Assert.Null(UIManager.GetInstance<FwScreenA>());
		Assert.Same(a, closed);

		// Going back recreates FwScreenA with the info object it was first shown with.
		UIManager.PreviousMainView();
		Assert.True(Host.RunUntil(Shown<FwScreenA>, 30));
		Assert.Same(info, UIManager.GetInstance<FwScreenA>().info);
		Assert.Null(UIManager.GetInstance<FwScreenB>());

		var again = UIManager.GetInstance<FwScreenA>();
		UIManager.CloseView(again);
		Host.Run(2);
		Assert.Null(UIManager.GetInstance<FwScreenA>());
		Assert.Same(again, closed);
	}

	[Fact]
	public void F1_AMainViewThatFailsToLoadLeavesTheNextShowable()
	{
		NewUIManager();
		RegisterView<FwScreenA>();
		// This FwScreenB prefab has no Canvas and FwPopup is never registered. Both show calls are
		// expected to fail, and the test checks that a later show still succeeds.
		Host.RegisterResource("UI/FwScreenB/FwScreenB", Host.Prefab("FwScreenB", typeof(CanvasGroup), typeof(FwScreenB)));
		UIManager.ShowView<FwPopup>();
		Host.Run(5);
		UIManager.ShowView<FwScreenB>();
		Host.Run(5);
		UIManager.ShowView<FwScreenB>();
		Host.Run(5);
		UIManager.ShowView<FwScreenA>();
		Assert.True(Host.RunUntil(Shown<FwScreenA>, 30));
	}

	[Fact]
	public void F1_BackDuringAMainTransitionKeepsTheHistory()
	{
		NewUIManager();
		RegisterView<FwScreenA>();
		RegisterView<FwScreenB>();
		RegisterView<FwPopup>();
		UIManager.ShowView<FwScreenA>();
		Assert.True(Host.RunUntil(Shown<FwScreenA>, 30));
		UIManager.ShowView<FwScreenB>();
		Assert.True(Host.RunUntil(Shown<FwScreenB>, 30));
		UIManager.ShowView<FwPopup>();
		// Back is requested while FwPopup is still transitioning in. The popup still shows, and
		// the next back returns to FwScreenB.
		UIManager.PreviousMainView();
		Assert.True(Host.RunUntil(Shown<FwPopup>, 30));
		UIManager.PreviousMainView();
		Assert.True(Host.RunUntil(Shown<FwScreenB>, 30));
	}

	[Fact]
	public void F1_AViewInstanceShowsOnALayer()
	{
		NewUIManager();
		RegisterView<FwPopup>();
		var popup = new GameObject("Popup").AddComponent<FwPopup>();
		UIManager.ShowView(popup, ViewLayers.Prompt);
		Assert.True(Host.RunUntil(Shown<FwPopup>, 30));
		Assert.Same(popup, UIManager.GetInstance<FwPopup>());
		Assert.True(UIManager.IsLoaded(popup));
		Assert.True(UIManager.PromptOnScreen);
		UIManager.CloseView(popup);
		Host.Run(2);
		Assert.False(UIManager.IsLoaded(popup));
		Assert.False(UIManager.PromptOnScreen);
	}

	[Fact]
	public void F1_IntroAndOutroFadeTheCanvasGroup()
	{
		NewUIManager();
		var prefab = Host.Prefab("FwScreenA", typeof(Canvas), typeof(CanvasGroup), typeof(FwScreenA));
		Set(prefab.GetComponent<FwScreenA>(), "introDuration", 1f);
		Set(prefab.GetComponent<FwScreenA>(), "outroDuration", 1f);
		Host.RegisterResource("UI/FwScreenA/FwScreenA", prefab);

		UIManager.ShowView<FwScreenA>();
		// With a 1 s intro, alpha is mid-fade (0.3 to 0.7) at 0.5 s. At 1.1 s it is exactly 1 and
		// the transition is over.
		Host.RunSeconds(0.5f);
		var group = UIManager.GetInstance<FwScreenA>().GetComponent<CanvasGroup>();
		Assert.InRange(group.alpha, 0.3f, 0.7f);
		Assert.True(UIManager.Transitioning);
		Host.RunSeconds(0.6f);
		Assert.Equal(1f, group.alpha);
		Assert.False(UIManager.Transitioning);

		UIManager.CloseView(UIManager.GetInstance<FwScreenA>());
		Host.RunSeconds(0.5f);
		Assert.InRange(group.alpha, 0.3f, 0.7f);
		// Halfway through a 1 s outro, the view still exists.
		Assert.NotNull(UIManager.GetInstance<FwScreenA>());
	}

	[Fact]
	public void F2_ButtonPlaysItsSoundClosesItsViewAndOpensItsMenu()
	{
		NewUIManager();
		new GameObject("Audio").AddComponent<AudioManager>();
		RegisterView<FwScreenA>();
		RegisterView<FwPopup>();
		UIManager.ShowView<FwScreenA>();
		Host.RunUntil(Shown<FwScreenA>, 30);

		var button = new GameObject("Button").AddComponent<UButton>();
		button.transform.SetParent(UIManager.GetInstance<FwScreenA>().transform, false);
		var tap = Item("tap", 0.2f);
		Set(button, "audio", tap);
		Set(button, "closeView", true);
		// The menu to open is stored as an assembly-qualified type name.
		Set(button, "menu", typeof(FwPopup).AssemblyQualifiedName);
		Set(button, "layer", ViewLayers.Prompt);
		int clicks = 0;
		button.onClick.AddListener(() => clicks++);

		Click(button);
		Assert.Equal(1, clicks);
		Assert.True(AudioManager.IsPlaying(tap));
		// One click both closes the hosting view and shows FwPopup on the Prompt layer.
		Assert.True(Host.RunUntil(() => Shown<FwPopup>() && UIManager.GetInstance<FwScreenA>() == null, 30));
		Assert.True(UIManager.PromptOnScreen);
	}

	[Fact]
	public void F2_ButtonThrottlesAndClicksOnceWhenSingleClick()
	{
		NewUIManager();
		var button = new GameObject("Button").AddComponent<UButton>();
		// A click within 1 s of the last counted one is dropped. After 1.1 s the next click
		// counts.
		button.delayBetweenClicks = 1f;
		int clicks = 0;
		button.onClick.AddListener(() => clicks++);

		Click(button);
		Click(button);
		Assert.Equal(1, clicks);
		Host.RunSeconds(1.1f);
		Click(button);
		Assert.Equal(2, clicks);

		var single = new GameObject("Single").AddComponent<UButton>();
		// A single-click-only button counts only its first click.
		Set(single, "singleClickOnly", true);
		single.onClick.AddListener(() => clicks++);
		Click(single);
		Click(single);
		Assert.Equal(3, clicks);
	}

	[Fact]
	public void F2_ButtonIsBlockedWhileTransitioningOrWhileAPromptShows()
	{
		NewUIManager();
		RegisterView<FwPopup>();
		var button = new GameObject("Button").AddComponent<UButton>();
		button.disabledOnTransition = true;
		button.disabledWhenPromptActive = true;
		int clicks = 0;
		button.onClick.AddListener(() => clicks++);

		UIManager.ShowView<FwPopup>(ViewLayers.Prompt);
		// Both clicks are refused: the one sent while the prompt transitions in, and the one sent
		// once it shows.
		Click(button);
		Assert.True(Host.RunUntil(Shown<FwPopup>, 30));
		Click(button);
		Assert.Equal(0, clicks);

		UIManager.CloseView(UIManager.GetInstance<FwPopup>());
		Host.Run(2);
		Click(button);
		Assert.Equal(1, clicks);
	}

	[Fact]
	public void F2_DisabledButtonPlaysItsOtherSoundAndTints()
	{
		NewUIManager();
		new GameObject("Audio").AddComponent<AudioManager>();
		var image = new GameObject("Image").AddComponent<Image>();
		var button = new GameObject("Button").AddComponent<UButton>();
		Set(button, "colorWhenDisabled", true);
		Set(button, "adjustedGraphics", new System.Collections.Generic.List<Graphic> { image });
		var denied = Item("denied", 0.2f);
		Set(button, "audioNonInteractable", denied);
		int clicks = 0;
		button.onClick.AddListener(() => clicks++);

		button.Interactable = false;
		// The disabled tint keeps RGB and halves alpha, so white becomes (1, 1, 1, 0.5).
		// Re-enabling restores plain white.
		Assert.Equal(new Color(1f, 1f, 1f, 0.5f), image.color);
		Click(button);
		Assert.Equal(0, clicks);
		Assert.True(AudioManager.IsPlaying(denied));
		button.Interactable = true;
		Assert.Equal(Color.white, image.color);
	}

	[Fact]
	public void F2_ToggleButtonsOfAGroupKeepOneOn()
	{
		NewUIManager();
		var group = new GameObject("Group").AddComponent<UToggleButtonGroup>();
		var left = new GameObject("Left").AddComponent<UToggleButton>();
		var right = new GameObject("Right").AddComponent<UToggleButton>();
		group.RegisterToggle(left);
		group.RegisterToggle(right);

		Click(left);
		Assert.True(left.ToggleState);
		// A second click on the toggle that is already on leaves it on.
		Click(right);
		Click(right);
		Assert.True(right.ToggleState);
		Assert.False(left.ToggleState);
		group.SetAllTogglesOff();
		Assert.False(right.ToggleState);
	}

	[Fact]
	public void F3_LanguageFallsBackToTheLocaleOfItsCodeAndServesText()
	{
		new GameObject("Localization").AddComponent<LocalizationManager>();
		Host.RegisterResource("Localization/fr_FR", NewLanguage("fr_FR", "ui", "hello", "Bonjour"));
		Host.RegisterResource("Localization/en", NewLanguage("en", "ui", "hello", "Hello"));
		var tmp = new GameObject("Text").AddComponent<TextMeshProUGUI>();
		var text = tmp.gameObject.AddComponent<TextLocalization>();
		text.text = new TextID { bundleID = "ui", id = "hello" };
		Assert.Null(LocalizationManager.Metadata);
		Assert.Null(text.text.Metadata);
		Assert.Null((Texture2D)new TextureID { bundleID = "ui", id = "hello" });
		Assert.Equal("en", LocalizationManager.Language);

		// No fr_CA resource exists, so the load falls back to fr_FR, which shares the language
		// code. An unmatched code such as "xx" falls back to "en".
		LocalizationManager.Load("fr_CA");
		LocalizationManager.SaveLocale();
		Host.Step();
		Assert.Equal("fr_FR", LocalizationManager.Language);
		Assert.Equal("Bonjour", tmp.text);
		// A missing id yields "Text Not Found". A temporary text is shown with " *" appended.
		Assert.Equal("Text Not Found", (string)new TextID { bundleID = "ui", id = "bye" });
		Assert.Equal("Hi *", (string)new TextID { temporary = "Hi" });
		// SaveLocale writes the language under the "LOCALE" key of the active profile.
		Assert.Equal("fr_FR", Preference.ActiveProfile.GetValue<string>("LOCALE"));

		LocalizationManager.Load("xx");
		Assert.Equal("en", LocalizationManager.Language);
	}

	[Fact]
	public void F3_ProfileLoadRestoresTheSavedLocale()
	{
		new GameObject("Localization").AddComponent<LocalizationManager>();
		Host.RegisterResource("Localization/de_DE", NewLanguage("de_DE", "ui", "hello", "Hallo"));
		Host.RegisterResource("Localization/en", NewLanguage("en", "ui", "hello", "Hello"));
		Host.Step();
		// Profile "0000" has no LOCALE key yet, so the language stays "en".
		Preference.Load("0000");
		Assert.Equal("en", LocalizationManager.Language);

		Preference.ActiveProfile.SetValue("LOCALE", "de_DE");
		Preference.Save();
		// Reloading the profile after saving LOCALE switches the language, so the text reads
		// "Hallo".
		Preference.Load("0000");
		Assert.Equal("Hallo", (string)new TextID { bundleID = "ui", id = "hello" });
	}

	[Fact]
	public void F4_AudioPlaysItemsAndMusicWithMute()
	{
		var manager = new GameObject("Audio").AddComponent<AudioManager>();
		var shot = Item("shot", 0.5f);
		var obj = AudioManager.Play(shot);
		Assert.True(obj.IsPlaying);
		Assert.Same(shot, obj.AudioItem);
		Assert.Contains(obj, AudioManager.GetPlayingAudioObjects());
		Host.RunSeconds(0.6f);
		// The clip lasts 0.5 s. After 0.6 s plus one more frame, the object is no longer listed as
		// playing.
		Host.Step();
		Assert.False(AudioManager.IsPlaying(shot));
		Assert.Empty(AudioManager.GetPlayingAudioObjects());

		var menu = Item("menu", 1f);
		var music = AudioManager.PlayMusic(menu);
		Host.RunSeconds(2f);
		Assert.True(AudioManager.IsPlaying(menu));
		// Turning music off and MuteMainMusic each mute on their own. Unmuting the main music
		// clears the mute once music is enabled again.
		manager.MusicEnabled = false;
		Assert.True(music.audio.mute);
		manager.MusicEnabled = true;
		manager.MuteMainMusic(true);
		Assert.True(music.audio.mute);
		manager.MuteMainMusic(false);
		Assert.False(music.audio.mute);

		var lab = Item("lab", 1f);
		// Starting new music stops the music already playing.
		AudioManager.PlayMusic(lab);
		Assert.False(AudioManager.IsPlaying(menu));
		AudioManager.StopMusic();
		Assert.False(AudioManager.IsPlaying(lab));
	}

	[Fact]
	public void F4_SequenceItemPlaysItsClipsInOrderAndStopsByItem()
	{
		new GameObject("Audio").AddComponent<AudioManager>();
		var voice = Item("voice", 1f, AudioPickSubItemMode.Sequence, 2);
		var first = AudioManager.Play(voice);
		var second = AudioManager.Play(voice);
		// In Sequence mode, successive plays take sub-items in order. After OnLoad and Stop, the
		// next play starts again from the first clip.
		Assert.Same(voice.subItems[0].audioClip, first.audio.clip);
		Assert.Same(voice.subItems[1].audioClip, second.audio.clip);
		voice.OnLoad();
		AudioManager.Stop(voice);
		Assert.False(AudioManager.IsPlaying(voice));
		Assert.Same(voice.subItems[0].audioClip, AudioManager.Play(voice).audio.clip);
	}

	[Fact]
	public void F4_HeroAudioFollowsTheTimeScale()
	{
		new GameObject("Audio").AddComponent<AudioManager>();
		var time = new GameObject("Time").AddComponent<TimeManager>();
		var hero = new GameObject("HeroAudio").AddComponent<HeroAudioManager>();
		Host.Step();
		// After one frame, HeroAudioManager's AudioListener is the current listener.
		Assert.Same(hero.GetComponent<AudioListener>(), AudioManager.GetCurrentAudioListener());

		var slowed = hero.Play(Item("engine", 5f), true);
		var plain = hero.Play(Item("ui", 5f), false);
		// Items played with true take the time scale as pitch (0.5 gives 0.5). Items played with
		// false stay at pitch 1. After a timed ramp, SetTimeScale(1) brings pitch back to 1 within
		// two frames.
		time.SetTimeScale(0.5f);
		Host.Step();
		Assert.Equal(0.5f, slowed.audio.pitch);
		Assert.Equal(1f, plain.audio.pitch);
		time.SetTimeScale(0.2f, 1f, AnimationCurve.Linear(0f, 0f, 1f, 1f));
		Host.Step();
		time.SetTimeScale(1f);
		Host.Run(2);
		Assert.Equal(1f, slowed.audio.pitch);
	}

	[Fact]
	public void F5_PreferenceProfilesAreKeptApart()
	{
		int loaded = 0;
		// Fires once per Load, so three loads count 3.
		Preference.OnProfileLoaded += () => loaded++;
		Preference.Load("p1");
		Preference.ActiveProfile.SetValue("level", 3);
		Preference.ActiveProfile.SetValue("music", false);
		Preference.ActiveProfile.SetValue("locale", "fr_FR");
		Preference.Save();

		Preference.Load("p2");
		Assert.False(Preference.ActiveProfile.HasKey("level"));
		// A missing key reads as the type's default, here 0.
		Assert.Equal(0, Preference.ActiveProfile.GetValue<int>("level"));

		Preference.Load("p1");
		Assert.Equal(3, loaded);
		Assert.Equal(3, Preference.ActiveProfile.GetValue<int>("level"));
		Assert.False(Preference.ActiveProfile.GetValue<bool>("music"));
		Assert.Equal("fr_FR", Preference.ActiveProfile.GetValue<string>("locale"));
		// Each profile is saved to Preferences/<name>.json under persistentDataPath.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Preferences", "p1.json")));
	}

	[Fact]
	public void F7_AnalyticsTagsEventsAndShownScreens()
	{
		var analytics = new GameObject("Analytics").AddComponent<AnalyticManager>();
		Host.Step();
		analytics.AnalyticEvent("settings-sound", "toggle-sound", "on");
		var view = new GameObject("Screen").AddComponent<FwScreenB>();
		// Running a view's Intro tags the screen and logs a "screen-views" event named after the
		// view type. That event follows the one logged just before it.
		view.StartCoroutine(view.Intro());

		Assert.Equal(new[] { "FwScreenB" }, Localytics.Screens);
		Assert.Equal("on", Localytics.Events[0].Value["toggle-sound"]);
		Assert.Equal("screen-views", Localytics.Events[1].Key);
		Assert.Equal("FwScreenB", Localytics.Events[1].Value["screen-views"]);
	}

	[Fact]
	public void ManagerKeepsTheFirstInstanceAcrossScenes()
	{
		var first = new GameObject("Time").AddComponent<TimeManager>();
		var second = new GameObject("Time2").AddComponent<TimeManager>();
		Host.Step();
		Assert.Same(first, Manager<TimeManager>.Instance);
		// Unity's overloaded == reports a destroyed object as null, which Assert.Null would not
		// see. After one frame the duplicate TimeManager is gone.
		Assert.True(second == null);
		Host.RegisterScene("Other", null);
		// The first instance outlives a scene load and stays the Instance.
		UnityEngine.SceneManagement.SceneManager.LoadScene("Other");
		Host.Step();
		Assert.Same(first, TimeManager.Instance);
		Assert.False(first == null);
	}
}
