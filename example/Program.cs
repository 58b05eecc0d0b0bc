// The host's part of starting the game, which Unity and the project's scenes, prefabs and server do on a device: it
// registers the scenes the launch loads and the view prefabs (blank placeholders), writes the content a server holds
// (HeroCore's configs in bundles, the versioning file) and serves it on the shipped appconfig's serverUrl (127.0.0.1),
// then loads scene "AppLauncher", runs frames and prints the game's log and the views that show. Where a screen waits
// for the player (StartingScreen, DownloadPopup) it presses Download; it stops at PromoScreen or ExperienceSelection.
// Usage: dotnet run --project example [-- <persistentDataPath>]   (a new folder under the temp folder when none is given)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using AppLaunch.Updater;
using HeroVisionCore.Engine.Core;
using HeroVisionCore.Engine.Enemy;
using Torrotor.Framework.AssetBundle;
using UI;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

static class Program
{
	static int Main(string[] args)
	{
		Console.SetError(Console.Out);
		Host.LogToConsole = true;
		Host.PersistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "HeroVisionExample", DateTime.Now.ToString("yyyyMMdd-HHmmss")));
		Console.WriteLine("persistentDataPath: " + Host.PersistentDataPath);
		var config = new AppConfig(Resources.Load<TextAsset>("appconfig").text);
		var server = Serve(Publish(config), config.ServerUrl.Url);
		Register();

		SceneManager.LoadScene("AppLauncher");
		var views = new HashSet<string>();
		while (Time.time < 120f)
		{
			Host.Step();
			var now = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b is View || b is ILoadingScreen).Select(b => b.GetType().Name).ToHashSet();
			foreach (var v in now.Except(views)) Console.WriteLine($"[{Time.time:0.0} s] shows {v}");
			foreach (var v in views.Except(now)) Console.WriteLine($"[{Time.time:0.0} s] hides {v}");
			views = now;
			Press<StartingScreen>(s => s.DownloadPressed());
			Press<DownloadPopup>(p => p.DownloadPressed());
			var menu = new[] { nameof(PromoScreen), nameof(ExperienceSelection) }.FirstOrDefault(views.Contains);
			if (menu != null && !UIManager.Transitioning)
			{
				Console.WriteLine("Reached " + menu + ". Run again with the same folder for a later launch:");
				Console.WriteLine("  dotnet run --project example -- " + Host.PersistentDataPath);
				server.Close();
				return 0;
			}
		}
		Console.WriteLine("No menu after 120 s of game time.");
		return 1;
	}

	// The player presses a screen's button once, a second after it showed.
	static readonly Dictionary<Object, float> seen = new Dictionary<Object, float>();
	static void Press<T>(Action<T> press) where T : View
	{
		var view = UIManager.GetInstance<T>();
		if (view == null || UIManager.Transitioning) return;
		if (!seen.TryGetValue(view, out var since)) seen[view] = Time.time;
		else if (since >= 0 && Time.time - since > 1f)
		{
			seen[view] = -1;
			Console.WriteLine($"[{Time.time:0.0} s] the player presses Download on {typeof(T).Name}");
			press(view);
		}
	}

	// What the inspector sets on a serialized field.
	static void Set(object o, string field, object value) =>
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

	// The scenes of the launch and the view prefabs at Resources/UI/<T>/<T> (a Canvas on the root, placeholders in fields).
	static void Register()
	{
		var launcher = Host.Prefab("AppLauncher", typeof(AppLauncher)).GetComponent<AppLauncher>();
		var popup = Host.Prefab<InternetPopup>();
		JsonUtility.FromJsonOverwrite("{\"internetTitle\":[\"No internet\"],\"internetDesc\":[\"Connect, then try again.\"]}", popup);
		Set(launcher, "loadingScreen", Host.Prefab<AssetBundleDownloadProgress>().gameObject);
		Set(launcher, "splashScreen", Host.Prefab<SplashScreen>().gameObject);
		Set(launcher, "popUp", popup.gameObject);
		Set(launcher, "postUpdateSceneToLoad", "Main");
		Host.RegisterScene("AppLauncher", () => Object.Instantiate(launcher));

		var ui = Host.Prefab<UIManager>();
		Set(ui, "cameraPrefab", null);
		Host.RegisterScene("Main", () =>
		{
			new GameObject("GameManager", typeof(GameManager));
			Object.Instantiate(ui);
		});
		var podium = Host.Prefab<ChangeFigures>();
		Host.RegisterScene("BumblebeeMenuScene", () => Object.Instantiate(podium));
		Host.RegisterScene("Empty", null);

		View<StartingScreen>();
		JsonUtility.FromJsonOverwrite("{\"descriptionDownloadTextid\":{\"temporary\":\"Download {0} MB?\"}}", View<DownloadPopup>());
		View<PromoScreen>();
		Set(View<ExperienceSelection>(), "experienceEntryPrefab", Host.Prefab<ExperienceSelectionSlot>().gameObject);
	}

	static T View<T>() where T : View
	{
		var view = Host.Prefab<T>();
		view.gameObject.AddComponent<Canvas>();
		Host.RegisterResource("UI/" + typeof(T).Name + "/" + typeof(T).Name, view.gameObject);
		return view;
	}

	// The server's folder: HeroCore's configs (blank) in the bundles the shipped HeroCoreConfig names, as <bundle>_<md5>,
	// the manifest bundle "v1" and the versioning file, under <environment>/AssetBundles/<platform>.
	static string Publish(AppConfig config)
	{
		var root = Path.Combine(AppContext.BaseDirectory, "server");
		if (Directory.Exists(root)) Directory.Delete(root, true);
		var dir = Directory.CreateDirectory(Path.Combine(root, config.Environment, "AssetBundles", PlatformNameUtil.GetPlatformForAssetBundles(Application.platform))).FullName;
		var core = Resources.Load<HeroCoreConfig>("Core/HeroCoreConfig");
		var powerUps = ScriptableObject.CreateInstance(typeof(HeroCoreConfig).Assembly.GetType("HeroVisionCore.Engine.PowerUp.PowerUpConfig"));
		var enemies = ScriptableObject.CreateInstance<EnemyModuleConfig>();
		powerUps.name = core.PowerUpConfig.AssetName;
		enemies.name = core.EnemyConfig.AssetName;
		var checksums = new List<string>();
		var bundles = new[] { (path: core.PowerUpConfig, asset: powerUps), (path: core.EnemyConfig, asset: (ScriptableObject)enemies) }.GroupBy(a => a.path.AssetBundle).ToArray();
		foreach (var bundle in bundles)
		{
			var file = Path.Combine(dir, bundle.Key);
			AssetBundleWriter.Write(file, bundle.Select(a => a.asset).ToArray());
			var md5 = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant();
			checksums.Add($"{{\"assetBundleName\":\"{bundle.Key}\",\"fileSize\":{new FileInfo(file).Length},\"checksum\":\"{md5}\"}}");
			File.Move(file, file + "_" + md5);
		}
		AssetBundleWriter.WriteManifest(Path.Combine(dir, "v1"), bundles.Select(b => b.Key).ToArray());
		File.WriteAllText(Path.Combine(dir, VersionData.GetFileName(config.GameVersion)),
			$"{{\"gameVersion\":\"{config.GameVersion}\",\"assetbundleVersion\":\"v1\",\"checksums\":[{string.Join(",", checksums)}]}}");
		return root;
	}

	// Serves the folder's files over http on the url (404 for anything else).
	static HttpListener Serve(string root, string url)
	{
		var listener = new HttpListener();
		listener.Prefixes.Add(url.TrimEnd('/') + "/");
		listener.Start();
		Task.Run(async () =>
		{
			while (listener.IsListening)
			{
				var context = await listener.GetContextAsync();
				var file = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
				context.Response.StatusCode = File.Exists(file) ? 200 : 404;
				if (File.Exists(file)) await context.Response.OutputStream.WriteAsync(File.ReadAllBytes(file));
				context.Response.Close();
			}
		});
		return listener;
	}
}
