// The updater (L2), the persistent bundle mirror (L5) and loading from bundles (L6), on bundles that the tests
// build with the stand-in's writer and serve from a temp folder on 127.0.0.1.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using AppLaunch.Updater;
using HeroVisionCore.Engine.Core;
using HeroVisionCore.Engine.Enemy;
using HeroVisionCore.Engine.PowerUp;
using Managers;
using Torrotor.Framework.AssetBundle;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace BundleTesting;

using Assert = Xunit.Assert;
using Debug = UnityEngine.Debug;
using Logger = Torrotor.Framework.AssetBundle.Logger;
using Object = UnityEngine.Object;

/// <summary>
/// Two instances are linked through next, and only the first gets a name, so loading "Data" and
/// reading next.power checks that a reference to an unnamed object in the same bundle comes back
/// with the asset.
/// </summary>
public class BundleData : ScriptableObject
{
	public int power;
	public BundleData next;
}

/// <summary>
/// muzzle points at a child of the prefab, so after instantiation the test can check that the
/// reference follows the copy rather than the stored prefab.
/// </summary>
public class BundleProbe : MonoBehaviour
{
	public string label;
	public Transform muzzle;
}

/// <summary>
/// Every override does nothing or returns at once: EffectActivated calls its callback immediately
/// and TrySpawn returns false, so in these tests the power-up only supplies an id to the
/// PowerUpConfig it is published in.
/// </summary>
public class BundlePowerUp : PowerUpTemplate
{
	public override void EffectActivated(Action callback) => callback();
	public override void EffectBegin(PowerUpRepresentation representation) { }
	public override void EffectEnd() { }
	public override bool TrySpawn(float deltaTime, bool isEndless) => false;
	public override Vector3 SpawnPosition => Vector3.zero;
}

public class BundleTests : EngineTest
{
	/// <summary>
	/// An empty component that exists to own coroutines; Run and Mirror start theirs on it.
	/// </summary>
	class Runner : MonoBehaviour { }

	/// <summary>
	/// Each test instance gets its own server, disposed before the base cleanup runs.
	/// </summary>
	readonly BundleServer server = new BundleServer();
	readonly Runner runner;

	public BundleTests()
	{
		runner = new GameObject("runner").AddComponent<Runner>();
	}

	public override void Dispose()
	{
		server.Dispose();
		base.Dispose();
	}

	/// <summary>
	/// The platform folder name is used both on the server side and under the persistent data path,
	/// so published files and the files the updater writes are compared by the same relative names.
	/// </summary>
	static string Platform => PlatformNameUtil.GetPlatformForAssetBundles(Application.platform);
	/// <summary>
	/// The updater writes downloaded bundles and its integrity flag here, and the GameUpdate tests
	/// read them back from this folder.
	/// </summary>
	static string Local => Path.Combine(Application.persistentDataPath, "AssetBundles", Platform);

	// Bundle "data" holds two linked BundleData, bundle "props" a prefab with a BundleProbe pointing at its child.
	static void PublishContent(string dir)
	{
		var first = ScriptableObject.CreateInstance<BundleData>();
		first.name = "Data";
		first.power = 7;
		// The second instance gets no name; it is reached only through first.next.
		first.next = ScriptableObject.CreateInstance<BundleData>();
		first.next.power = 8;
		var probe = Host.Prefab("Probe", typeof(BundleProbe)).GetComponent<BundleProbe>();
		probe.label = "ready";
		probe.muzzle = Host.Prefab("Muzzle").transform;
		// Parenting with worldPositionStays false keeps the muzzle's local pose and makes it part
		// of the probe prefab's hierarchy.
		probe.muzzle.SetParent(probe.transform, false);
		// Publishes two bundles, "data" and "props", into dir; the tests later find their files by
		// the "data_" and "props_" name prefixes.
		BundleServer.Publish(dir, ("data", new Object[] { first }), ("props", new Object[] { probe.gameObject }));
	}

	bool Run(IEnumerator routine)
	{
		// Then sets done once the routine, run as a nested coroutine, has finished; the result is
		// whether Host.RunUntil saw that happen.
		var done = false;
		runner.StartCoroutine(Then(routine, () => done = true));
		return Host.RunUntil(() => done);
	}

	static IEnumerator Then(object wait, Action end)
	{
		// Yielding an IEnumerator waits for it as a nested coroutine; other objects, such as the
		// asset requests the tests pass in, are waited on however Unity treats them.
		yield return wait;
		end();
	}

	/// <summary>
	/// serverUrl is spliced into the JSON unescaped, so it must contain no quote or backslash;
	/// environment "prod" matches the folder ServerFolder names, and assetBundleVersion is left
	/// empty.
	/// </summary>
	AppConfig Config(string serverUrl) => new AppConfig("{\"serverUrl\":\"" + serverUrl + "\",\"environment\":\"prod\",\"gameVersion\":\"1.0\",\"assetBundleVersion\":\"\"}");

	string ServerFolder => server.VersionFolder("prod");

	/// <summary>
	/// The mirror starts its coroutines on runner, logs at LogLevel.None and gets true as its last
	/// argument.
	/// </summary>
	PersistentAssetbundle Mirror() => new PersistentAssetbundle(runner.StartCoroutine, new ServerUrl(server.Url), Debug.unityLogger, Logger.LogLevel.None, true);

	static void Sync(PersistentAssetbundle mirror)
	{
		var sync = mirror.SyncLocalFiles(new AssetBundleVersion("v1"), "1.0", 1, true);
		Assert.True(Host.RunUntil(() => sync.Complete));
		// Success must hold once the sync is complete; on failure the error list becomes the
		// assertion message.
		Assert.True(sync.Success, string.Join("; ", sync.Error));
	}

	[Fact]
	public void PersistentAssetbundle_MirrorsTheServerVersion()
	{
		// The mirror tests publish straight into the server's platform folder, while the
		// GameUpdate tests publish into the "prod" version folder.
		PublishContent(Directory.CreateDirectory(Path.Combine(server.Folder, Platform)).FullName);
		var mirror = Mirror();
		var version = new AssetBundleVersion("v1");
		// Both requests are started before the wait, which ends only when both are complete; only
		// then is each checked for success.
		var fetches = new[] { mirror.FetchVersioningInfo("1.0", 1), mirror.FetchManifest(1, version) };
		Assert.True(Host.RunUntil(() => fetches.All(f => f.Complete)) && fetches.All(f => f.Success));
		// A game version with no published versioning file fails, and it must not leave a file for
		// that version in the persistent folder.
		var missing = mirror.FetchVersioningInfo("2.0", 1);
		Assert.True(Host.RunUntil(() => missing.Complete));
		Assert.False(missing.Success);
		Assert.False(File.Exists(Path.Combine(mirror.PersistentPath.FullName, VersionData.GetFileName("2.0"))));
		// This is a forced check before any sync, and the persistent folder holds no bundles yet,
		// so the version is reported absent.
		var before = mirror.HasVersion(version, "1.0", true, 1, true);
		Assert.True(Host.RunUntil(() => before.Complete));
		Assert.False(before.HasVersion);
		// A file that no version lists is written before syncing, which shows that Sync deletes
		// files outside the version.
		var stale = Path.Combine(mirror.PersistentPath.FullName, "old_bundle");
		File.WriteAllText(stale, "old");

		Sync(mirror);
		var after = mirror.HasVersion(version, "1.0", true, 1, true);
		Assert.True(Host.RunUntil(() => after.Complete));
		Assert.True(after.HasVersion);
		Assert.False(File.Exists(stale));
		// The stale file is written again to test ClearUnusedFiles on its own; afterwards the
		// persistent folder holds exactly the server folder's file names, no more and no fewer.
		File.WriteAllText(stale, "old");
		Assert.True(Run(mirror.ClearUnusedFiles(version, "1.0")));
		var files = Directory.GetFiles(Path.Combine(server.Folder, Platform)).Select(Path.GetFileName).OrderBy(a => a);
		Assert.Equal(files, mirror.PersistentPath.GetFiles().Select(f => f.Name).OrderBy(a => a));

		// Not forced: the manifest already in the persistent folder, with the integrity check.
		var local = mirror.HasVersion(version, "1.0", false, 1, true);
		Assert.True(Host.RunUntil(() => local.Complete) && local.Success && local.HasVersion);
		// Overwriting one data bundle makes the integrity check fail: the call still succeeds, but
		// it reports the version as absent.
		File.WriteAllText(mirror.PersistentPath.GetFiles("data_*")[0].FullName, "corrupt");
		local = mirror.HasVersion(version, "1.0", false, 1, true);
		Assert.True(Host.RunUntil(() => local.Complete) && local.Success);
		Assert.False(local.HasVersion);
	}

	[Fact]
	public void PersistentAssetbundle_ResyncReplacesOnlyTheCorruptBundle()
	{
		var dir = Directory.CreateDirectory(Path.Combine(server.Folder, Platform)).FullName;
		PublishContent(dir);
		var mirror = Mirror();
		var fetch = mirror.FetchVersioningInfo("1.0", 1);
		Assert.True(Host.RunUntil(() => fetch.Complete));
		Sync(mirror);
		// Bundle files are the names containing an underscore, minus the .json files; the
		// persistent copy of bundles[0] is then corrupted.
		var bundles = Directory.GetFiles(dir, "*_*").Where(f => !f.EndsWith(".json")).Select(Path.GetFileName).ToArray();
		File.WriteAllText(Path.Combine(mirror.PersistentPath.FullName, bundles[0]), "corrupt");

		// After the second sync, every bundle, the corrupted one included, must have the same MD5
		// as the server copy.
		Sync(mirror);
		foreach (var bundle in bundles)
			Assert.Equal(BundleServer.Md5(Path.Combine(dir, bundle)), BundleServer.Md5(Path.Combine(mirror.PersistentPath.FullName, bundle)));
	}

	/// <summary>
	/// Runs a full GameUpdate against the server without checking Error; each caller decides
	/// whether it must be null.
	/// </summary>
	GameUpdate Download()
	{
		var config = Config(server.Url);
		var update = new GameUpdate(() => config, null, true);
		Assert.True(Run(update.Update()));
		return update;
	}

	[Fact]
	public void GameUpdate_DownloadsMissingAndCorruptBundles()
	{
		// Publishes under the "prod" version folder that the Config URL leads to.
		PublishContent(ServerFolder);
		var bundles = Directory.GetFiles(ServerFolder, "*_*").Where(f => !f.EndsWith(".json")).ToArray();
		Directory.CreateDirectory(Local);
		// Local is seeded with a corrupt copy of the first bundle and no copy of the others.
		File.WriteAllText(Path.Combine(Local, Path.GetFileName(bundles[0])), "corrupt");
		var config = Config(server.Url);
		var update = new GameUpdate(() => config, null, true);
		var loaded = false;
		update.OnVersionDataLoaded += () => loaded = true;
		Assert.True(Run(update.LoadVersionData()));
		Assert.True(loaded);
		// The size to download is the sum of every bundle on the server, so the corrupt local copy
		// counts in full, just as a missing one does.
		Assert.Equal(bundles.Sum(f => new FileInfo(f).Length), update.TotalFileSize());

		var done = false;
		var progress = new List<(double p, long bytes, long total)>();
		update.OnDownloadDone += () => done = true;
		update.OnProgressUpdate += (p, bytes, total) => progress.Add((p, bytes, total));
		Assert.True(Run(update.Update()));
		Assert.Null(update.Error);
		Assert.True(done);
		foreach (var bundle in bundles) Assert.Equal(BundleServer.Md5(bundle), BundleServer.Md5(Path.Combine(Local, Path.GetFileName(bundle))));
		// Once every bundle matches the server, the integrity_v1 flag file exists in Local.
		Assert.True(File.Exists(Path.Combine(Local, "integrity_v1")));
		// The last progress report must be 1.0 to three decimals, and at least one report must
		// show downloaded bytes equal to the total bundle size.
		Assert.Equal(1.0, progress.Last().p, 3);
		Assert.Contains(progress, e => e.bytes == e.total && e.total == bundles.Sum(f => new FileInfo(f).Length));
	}

	[Fact]
	public void GameUpdate_WithoutServer_FailsWithCode1()
	{
		// Nothing listens on a free port, so loading the version data fails with error code 1 and
		// OnVersionDataLoaded never fires.
		var update = new GameUpdate(() => Config("http://127.0.0.1:" + BundleServer.FreePort()), null, true);
		var loaded = false;
		update.OnVersionDataLoaded += () => loaded = true;
		Assert.True(Run(update.LoadVersionData()));
		Assert.False(loaded);
		Assert.Equal(1, update.Error.ErrorCode);
	}

	[Fact]
	public void GameUpdate_OfflineWithoutVersioningFile_NeedsInternet()
	{
		// Reachability stays NotReachable for the whole test, including the second update.
		Host.InternetReachability = NetworkReachability.NotReachable;
		var update = new GameUpdate(() => Config(server.Url), null, true);
		var needed = false;
		update.needInternet += () => needed = true;
		Assert.True(Run(update.Update()));
		// With no network and no versioning file in Local, Update raises needInternet and ends
		// with error code 601.
		Assert.True(needed);
		Assert.Equal(601, update.Error.ErrorCode);

		// The versioning file is there but the bundles never came whole: no integrity flag.
		PublishContent(ServerFolder);
		// Only the versioning file is copied to Local; the bundles and the integrity flag are
		// absent, so the update still needs the network and never reports done.
		File.Copy(Path.Combine(ServerFolder, VersionData.GetFileName("1.0")), Path.Combine(Directory.CreateDirectory(Local).FullName, VersionData.GetFileName("1.0")));
		needed = false;
		var done = false;
		update.OnDownloadDone += () => done = true;
		Assert.True(Run(update.Update()));
		Assert.True(needed && !done);
		Assert.Equal(601, update.Error.ErrorCode);
	}

	[Fact]
	public void GameUpdate_BundleNotMatchingItsChecksum_FailsWithoutIntegrityFlag()
	{
		PublishContent(ServerFolder);
		var bundle = Directory.GetFiles(ServerFolder, "props_*").Single();
		// Appending one byte after publishing changes the props bundle's contents, so the update
		// fails with code 1 and leaves neither that file nor the integrity flag in Local.
		File.AppendAllText(bundle, " ");
		var update = Download();
		Assert.Equal(1, update.Error.ErrorCode);
		Assert.False(File.Exists(Path.Combine(Local, Path.GetFileName(bundle))));
		Assert.False(File.Exists(Path.Combine(Local, "integrity_v1")));
	}

	AssetBundleManager InitManager()
	{
		var update = Download();
		Assert.Null(update.Error);
		var manager = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
		// Init is wrapped in Then so that whatever it returns is yielded from a coroutine; bundles
		// are read from Local through a file URL, with the version data the update just loaded.
		Assert.True(Run(Then(manager.Init(new ServerUrl("file:///" + Local), update.VersionData), () => { })));
		return manager;
	}

	[Fact]
	public void AssetBundleManager_GetsScriptableObjectsAndPrefabsOfDownloadedBundles()
	{
		PublishContent(ServerFolder);
		var manager = InitManager();
		var data = manager.GetAsset<BundleData>(new AssetPath("Data", "data"));
		// The second request goes through AssetBundleManager.Instance rather than the local
		// reference.
		var prefab = AssetBundleManager.Instance.GetAsset<GameObject>(new AssetPath("Probe", "props"));
		// Each request is yielded inside Then and waited on before its Asset is read.
		Assert.True(Run(Then(data, () => { })) && Run(Then(prefab, () => { })));
		Assert.Equal(7, data.Asset.power);
		Assert.Equal(8, data.Asset.next.power);
		var probe = Object.Instantiate(prefab.Asset).GetComponent<BundleProbe>();
		Assert.Equal("ready", probe.label);
		// The instance's muzzle is parented to the instance itself, so the child reference was
		// remapped when the prefab was instantiated.
		Assert.Same(probe.transform, probe.muzzle.parent);
		// An empty asset name gives no request at all.
		Assert.Null(manager.GetAsset<BundleData>(new AssetPath("", "data")));
	}

	[Fact]
	public void HeroCore_Init_LoadsItsConfigsThroughAssetBundleManager()
	{
		var shield = ScriptableObject.CreateInstance<BundlePowerUp>();
		// powerUpId is written by reflection through Set; the id list expected below holds exactly
		// this one id.
		Set(shield, "powerUpId", new PowerUpId("shield"));
		// PowerUpConfig is looked up by its full name in the assembly that defines PowerUpTemplate
		// and is created as a plain ScriptableObject.
		var powerUps = ScriptableObject.CreateInstance(typeof(PowerUpTemplate).Assembly.GetType("HeroVisionCore.Engine.PowerUp.PowerUpConfig"));
		powerUps.name = "PowerUpConfig";
		Set(powerUps, "database", new PowerUpTemplate[] { shield });
		var enemies = ScriptableObject.CreateInstance<EnemyModuleConfig>();
		enemies.name = "EnemyModuleConfig";
		// The asset names set above, "PowerUpConfig" and "EnemyModuleConfig", are the names that
		// the HeroCoreConfig JSON below asks for in the "core" bundle.
		BundleServer.Publish(ServerFolder, ("core", new Object[] { powerUps, enemies }));
		var config = ScriptableObject.CreateInstance<HeroCoreConfig>();
		JsonUtility.FromJsonOverwrite("{\"powerUpConfig\":{\"assetBundle\":\"core\",\"assetName\":\"PowerUpConfig\"},\"enemyConfig\":{\"assetBundle\":\"core\",\"assetName\":\"EnemyModuleConfig\"},\"progressionConfig\":{\"maxProgressionCount\":3}}", config);

		// Downloads the bundles and initialises the manager, from which HeroCore then reads both
		// configs.
		InitManager();
		Assert.True(Run(Then(HeroCore.Init(config, AssetBundleManager.Instance), () => { })));
		Assert.Equal(new[] { new PowerUpId("shield") }, HeroCore.PowerUpModule.AllPowerUpIds);
		// The enemy config was published without waves, so the enemy module reports no levels.
		Assert.Equal(0, HeroCore.EnemyModule.NbLevel);
	}
}
