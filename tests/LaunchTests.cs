// Launch jobs L1-L4 and the way from the launch to the save slots (M1, M2): scene "AppLauncher" loaded as Unity loads
// the first scene, the shipped Resources/appconfig (pointed at this test's server) and Resources/Core/HeroCoreConfig,
// HeroCore's configs in bundles served on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppLaunch;
using AppLaunch.Updater;
using HeroVisionCore.Engine.Core;
using HeroVisionCore.Engine.Enemy;
using Managers;
using Torrotor.Framework.AssetBundle;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

/// <summary>
/// Each test builds a fresh bundle server and publishes a "prod" version folder to it. It then
/// loads scenes and advances host-simulated frames or seconds until a screen shows. It checks the
/// screens, the files under the persistent data path and the log. Views raised through UIManager
/// are recorded in shown.
/// </summary>
public class LaunchTests : EngineTest
{
	/// <summary>
	/// Serves the published version folders on the test's URL; disposed before the base engine
	/// teardown.
	/// </summary>
	readonly BundleServer server = new BundleServer();
	/// <summary>
	/// Type names of the views raised through UIManager.OnShowedView, in order; tests use it to
	/// prove a screen was never shown.
	/// </summary>
	readonly List<string> shown = new List<string>();

	public LaunchTests()
	{
		// The power-up config type is looked up by name in HeroCoreConfig's assembly, then both
		// configs are named after the asset names HeroCoreConfig expects.
		var core = Resources.Load<HeroCoreConfig>("Core/HeroCoreConfig");
		var powerUps = ScriptableObject.CreateInstance(typeof(HeroCoreConfig).Assembly.GetType("HeroVisionCore.Engine.PowerUp.PowerUpConfig"));
		var enemies = ScriptableObject.CreateInstance<EnemyModuleConfig>();
		powerUps.name = core.PowerUpConfig.AssetName;
		enemies.name = core.EnemyConfig.AssetName;
		// Both configs go into the single bundle named by the power-up entry, in the "prod" folder
		// of the server.
		BundleServer.Publish(server.VersionFolder("prod"), (core.PowerUpConfig.AssetBundle, new Object[] { powerUps, enemies }));
		// Runs after publishing, so the rewritten appconfig points at a server that already holds
		// the bundle.
		Register();
	}

	public override void Dispose()
	{
		server.Dispose();
		base.Dispose();
	}

	/// <summary>
	/// Transform.Find returns null for a missing child, so a wrong field name fails here with a
	/// NullReferenceException.
	/// </summary>
	static T Child<T>(Component c, string field) where T : Component => c.transform.Find(field).GetComponent<T>();

	// What the project's scenes and prefabs hold, as a new process finds them.
	void Register()
	{
		var shipped = Resources.Load<TextAsset>("appconfig").text;
		// The shipped server URL is read through AppConfig, and every occurrence of that text is
		// replaced by this server's URL before the text is registered under the same resource
		// name.
		Host.RegisterResource("appconfig", new TextAsset(shipped.Replace(new AppConfig(shipped).ServerUrl.Url, server.Url)));

		// A prefab set up once; the "AppLauncher" scene factory instantiates a fresh copy on every
		// load.
		var launcher = Host.Prefab("AppLauncher", typeof(AppLauncher)).GetComponent<AppLauncher>();
		var popup = Host.Prefab<InternetPopup>();
		// FromJsonOverwrite sets only the two listed fields and leaves the rest of the popup as
		// the prefab has it.
		JsonUtility.FromJsonOverwrite("{\"internetTitle\":[\"No internet\"],\"internetDesc\":[\"Connect, then try again\"]}", popup);
		Set(launcher, "loadingScreen", Host.Prefab<AssetBundleDownloadProgress>().gameObject);
		Set(launcher, "splashScreen", Host.Prefab<SplashScreen>().gameObject);
		Set(launcher, "popUp", popup.gameObject);
		Set(launcher, "postUpdateSceneToLoad", "Main");
		Host.RegisterScene("AppLauncher", () => Object.Instantiate(launcher));

		var ui = Host.Prefab<UIManager>();
		Set(ui, "cameraPrefab", null);
		var managers = new Component[] { ui, Host.Prefab<PlayerManager>(), Host.Prefab<TutorialManager>(), Host.Prefab<AchievementManager>(), Host.Prefab<WeaponManager>() };
		// The Main scene creates GameManager and AnalyticManager on one object, then instantiates
		// each manager prefab in the order listed.
		Host.RegisterScene("Main", () =>
		{
			new GameObject("GameManager", typeof(GameManager), typeof(AnalyticManager));
			foreach (var m in managers) Object.Instantiate(m);
		});
		var podium = Host.Prefab<ChangeFigures>();
		Host.RegisterScene("BumblebeeMenuScene", () => Object.Instantiate(podium));
		// Registered with a null factory, so loading it builds no content.
		Host.RegisterScene("Empty", null);

		View<StartingScreen>();
		View<DownloadPopup>();
		View<PromoScreen>();
		View<ExperienceSelection>(v => Set(v, "experienceEntryPrefab", Host.Prefab<ExperienceSelectionSlot>().gameObject));
		View<HomeScreen>(v =>
		{
			// Each of the two weapon lists and the two token lists gets five new empty templates
			// as its listUpgrades.
			foreach (var list in new ScriptableObject[] { Get<UpgradeWeaponList>(v, "weapon"), Get<UpgradeWeaponList>(v, "armor") })
				Set(list, "listUpgrades", Enumerable.Range(0, 5).Select(i => ScriptableObject.CreateInstance<UpgradeWeaponTemplate>()).ToArray());
			foreach (var list in new ScriptableObject[] { Get<UpgradesList>(v, "token1"), Get<UpgradesList>(v, "token2") })
				Set(list, "listUpgrades", Enumerable.Range(0, 5).Select(i => ScriptableObject.CreateInstance<UpgradeTemplate>()).ToArray());
		});
		// Register runs again on Restart, so clearing here leaves only the views of the current
		// launch in shown.
		shown.Clear();
		UIManager.OnShowedView += (v, i) => shown.Add(v.GetType().Name);
	}

	// A new process on the same device: fresh engine and statics (EngineTest's constructor again), the same files.
	void Restart()
	{
		var old = Host.PersistentDataPath;
		// Re-runs EngineTest's parameterless non-public constructor on this same instance, which
		// gives a fresh engine and a new persistent data path while the test object and its server
		// stay alive.
		typeof(EngineTest).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes).Invoke(this, null);
		// Copies every file from the old data path, keeping its relative layout, then deletes the
		// old path's parent folder recursively.
		foreach (var file in Directory.GetFiles(old, "*", SearchOption.AllDirectories))
		{
			var to = Path.Combine(Host.PersistentDataPath, Path.GetRelativePath(old, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		Directory.Delete(Path.GetDirectoryName(old), true);
		Register();
	}

	/// <summary>
	/// Folder where downloaded bundles land: persistentDataPath/AssetBundles/&lt;platform name&gt;;
	/// tests look for core_* and integrity_v1 there.
	/// </summary>
	static string Local => Path.Combine(Application.persistentDataPath, "AssetBundles", PlatformNameUtil.GetPlatformForAssetBundles(Application.platform));

	static StartingScreen FirstLaunch()
	{
		SceneManager.LoadScene("AppLauncher");
		return Wait<StartingScreen>();
	}

	// From the start screen: Download, the size popup, Download.
	static void Download()
	{
		FirstLaunch().DownloadPressed();
		Wait<DownloadPopup>().DownloadPressed();
	}

	[Fact]
	public void L1_FirstLaunch_SplashThenTheStartScreen()
	{
		SceneManager.LoadScene("AppLauncher");
		// One frame is enough for the launcher to show its splash screen.
		Host.Step();
		Assert.NotNull(Object.FindObjectOfType<SplashScreen>());
		// Thirteen seconds in, no GameManager exists yet; the start screen shows only after 14.6 s
		// of game time.
		Host.RunSeconds(13f);
		Assert.True(Manager<GameManager>.Instance == null);

		Wait<StartingScreen>();
		Assert.True(Time.time > 14.6f);
		Assert.True(SceneManager.GetSceneByName("BumblebeeMenuScene").IsValid());
		Assert.Null(Object.FindObjectOfType<SplashScreen>());
		Assert.Null(Object.FindObjectOfType<AppLauncher>());
		// Reaching the start screen alone must not mark the first asset download as done in the
		// profile.
		Assert.False(Preference.ActiveProfile.HasKey(GameManager.FIRST_LOAD_ASSET_DOWNLOADED));
	}

	[Fact]
	public void L2_DownloadFromTheStartScreen_ThenPromoAndTheSlots()
	{
		FirstLaunch().DownloadPressed();
		var popup = Wait<DownloadPopup>();
		Assert.NotNull(Object.FindObjectOfType<AssetBundleDownloadProgress>());
		// The size popup shows before anything is written: the progress object exists, but no core
		// bundle is on disk yet.
		Assert.False(Directory.Exists(Local) && Directory.GetFiles(Local, "core_*").Any());

		popup.DownloadPressed();
		var promo = Wait<PromoScreen>();
		var bundle = Directory.GetFiles(server.VersionFolder("prod"), "core_*").Single();
		// The local bundle must match the served one byte for byte (same MD5), and integrity_v1 is
		// written beside it.
		Assert.Equal(BundleServer.Md5(bundle), BundleServer.Md5(Path.Combine(Local, Path.GetFileName(bundle))));
		Assert.True(File.Exists(Path.Combine(Local, "integrity_v1")));
		Assert.NotNull(AssetBundleManager.Instance);
		Assert.NotNull(HeroCore.EnemyModule);
		Assert.Null(Object.FindObjectOfType<AssetBundleDownloadProgress>());

		promo.GetStarted();
		Wait<ExperienceSelection>();
		Assert.Equal(3, Object.FindObjectsOfType<ExperienceSelectionSlot>().Length);
	}

	[Fact]
	public void L2_CancelOnTheSizePopup_BackToTheStartScreen()
	{
		FirstLaunch().DownloadPressed();
		Wait<DownloadPopup>().CancelPressed();
		Wait<StartingScreen>();
		Assert.Null(Object.FindObjectOfType<AppLauncher>());
		Assert.Null(Object.FindObjectOfType<AssetBundleDownloadProgress>());
		Assert.False(Directory.Exists(Local) && Directory.GetFiles(Local, "core_*").Any());
	}

	[Fact]
	public void L2_NextLaunch_TheProfileKnowsTheDownload_UpdatesWithoutAsking()
	{
		Download();
		Wait<PromoScreen>();
		// The new process sees the old profile and files, and keeps the same server.
		Restart();

		SceneManager.LoadScene("AppLauncher");
		Wait<ExperienceSelection>(900);
		// With the download recorded, the launch goes straight to the slots without either prompt.
		Assert.DoesNotContain("DownloadPopup", shown);
		Assert.DoesNotContain("StartingScreen", shown);
		Assert.NotNull(HeroCore.EnemyModule);
	}

	[Fact]
	public void L3_NoInternet_PopupUnlocksAfter10s_GotItTriesAgain()
	{
		Host.InternetReachability = NetworkReachability.NotReachable;
		FirstLaunch().DownloadPressed();
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<InternetPopup>() != null, 300));
		var popup = Object.FindObjectOfType<InternetPopup>();
		var gotIt = Child<UButton>(popup, "gotIt");
		// The button unlocks between 9.5 s and 10.1 s after the popup appears.
		Host.RunSeconds(9.5f);
		Assert.False(gotIt.Interactable);
		Host.RunSeconds(0.6f);
		Assert.True(gotIt.Interactable);

		Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// GotIt retries with the network back and lands on the promo screen without showing the
		// size popup again.
		popup.GotIt();
		Wait<PromoScreen>();
		Assert.True(File.Exists(Path.Combine(Local, "integrity_v1")));
		Assert.DoesNotContain("DownloadPopup", shown);
	}

	[Fact]
	public void L3_DownloadFailing_Code1_OpensTheNoInternetPopup()
	{
		FirstLaunch().DownloadPressed();
		var popup = Wait<DownloadPopup>();
		// The bundle is removed from the server after the size popup, so the download itself
		// fails, logs code 1 and leaves no integrity file.
		File.Delete(Directory.GetFiles(server.VersionFolder("prod"), "core_*").Single());
		popup.DownloadPressed();
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<InternetPopup>() != null, 300));
		Assert.Contains(Host.Logs, l => l.Contains("CheckUpdate error --> 1"));
		Assert.False(File.Exists(Path.Combine(Local, "integrity_v1")));
	}

	[Fact]
	public void L3_VersioningFileFailing_Code1_OpensTheNoInternetPopup()
	{
		// With the versioning file gone, the failure comes before the size popup could show.
		File.Delete(Directory.GetFiles(server.VersionFolder("prod"), "versioning_*").Single());
		FirstLaunch().DownloadPressed();
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<InternetPopup>() != null, 300));
		Assert.DoesNotContain("DownloadPopup", shown);
	}

	[Fact]
	public void L4_DevConsole_InjectsThePickedConfigAndLoadsTheLauncher()
	{
		var dev = Host.Prefab("DevLauncher", typeof(AppLauncherWithDevConsole)).GetComponent<AppLauncherWithDevConsole>();
		var choices = ScriptableObject.CreateInstance<DevConsoleConfig>();
		// Index 1 in both lists is this server and "prod"; index 0 points at port 1.
		JsonUtility.FromJsonOverwrite("{\"servers\":[\"http://127.0.0.1:1\",\"" + server.Url + "\"],\"environments\":[\"dev\",\"prod\"]}", choices);
		Set(dev, "devConsoleConfig", choices);
		Set(dev, "devConsolePrefab", Host.Prefab<DevConsole>().gameObject);
		Host.RegisterScene("DevLauncher", () => Object.Instantiate(dev));
		SceneManager.LoadScene("DevLauncher");
		Host.Run(3);
		var console = Object.FindObjectOfType<DevConsole>();
		Assert.Equal("DevLauncher", SceneManager.GetActiveScene().name);
		// Until Start is clicked, only the console runs; no launcher exists yet.
		Assert.Null(Object.FindObjectOfType<AppLauncher>());

		Child<Dropdown>(console, "serverDropdown").value = 1;
		Child<Dropdown>(console, "environmentDropdown").value = 1;
		Child<InputField>(console, "gameVersionField").text = "1.1";
		Child<InputField>(console, "assetBundleVersionField").text = "v2";
		// The label combines the selected server and environment.
		Assert.Equal(server.Url + "/prod", Child<Text>(console, "serverUrl").text);
		console.OnStartClick();
		Host.Step();
		// One frame after OnStartClick, the console object is destroyed, the picked values sit in
		// the static AppLauncher.config, and exactly one launcher runs in the AppLauncher scene.
		Assert.True(console == null);
		var config = AppLauncher.config;
		Assert.Equal((server.Url, "prod", "1.1", "v2"), (config.ServerUrl.Url, config.Environment, config.GameVersion, config.AssetBundleVersion.VersionName));
		Assert.Equal("AppLauncher", SceneManager.GetActiveScene().name);
		Assert.Single(Object.FindObjectsOfType<AppLauncher>());
	}

	[Fact]
	public void M2_FromTheLaunch_ASlotLeadsHome()
	{
		Download();
		Wait<PromoScreen>().GetStarted();
		var slot = Wait<ExperienceSelection>().GetComponentInChildren<ExperienceSelectionSlot>();
		Assert.True(slot.SlotIsEmpty);
		slot.OnSlotSelected();
		Wait<HomeScreen>();
		// A new game in the first empty slot takes the first progression id and saves its
		// "progression" data.
		Assert.Equal(HeroCore.ProgressionModule.AllProgressionIds[0], Manager<GameManager>.Instance.ProgressionId);
		Assert.True(HeroCore.ProgressionModule.ProgressionDataExists(Manager<GameManager>.Instance.ProgressionId, "progression"));
	}
}
