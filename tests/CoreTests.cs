// Jobs of the base parts: F6 saves, F8 diagnostics, F9 lens, and the engine parts of G6, G8, G12, M16.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HeroVisionCore.Engine.Achievement;
using HeroVisionCore.Engine.Core;
using HeroVisionCore.Engine.Enemy;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using HeroVisionCore.Engine.Progression;
using HeroVisionCore.Engine.Save;
using HeroVisionCore.Engine.Targetable;
using Torrotor.Framework.AssetBundle;
using Torrotor.Framework.Diagnostics;
using UnityEngine;
using HeroVisionCore.Engine.Zappar;
using Managers;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;


public class CoreTests : EngineTest
{
	[Serializable] public class Slot { public int level; public string name; }

	public class TestPowerUp : PowerUpTemplate
	{
		public int begun, ended;
		public override void EffectActivated(Action callback) => callback();
		public override void EffectBegin(PowerUpRepresentation representation) => begun++;
		public override void EffectEnd() => ended++;
		public override bool TrySpawn(float deltaTime, bool isEndless) => true;
		public override Vector3 SpawnPosition => new Vector3(1, 2, 3);
	}

	public class FixedPositionner : Positionner { public override Vector3 Position => new Vector3(0, 0, 5); }

	public class Runner : MonoBehaviour { }

	public class GazeButton : TargetableButton { }

	public class Scoped : AbstractScopedManager<Scoped> { protected override void Initialize() { } }

	static readonly Type PowerUpConfig = typeof(PowerUpTemplate).Assembly.GetType("HeroVisionCore.Engine.PowerUp.PowerUpConfig");

	static ScriptableObject PowerUps(params PowerUpTemplate[] templates)
	{
		var config = ScriptableObject.CreateInstance(PowerUpConfig);
		Set(config, "database", templates);
		Set(config, "powerUpGroups", new[] { ScriptableObject.CreateInstance<PowerUpGroup>() });
		Set(config, "spawnCheckInterval", 1f);
		return config;
	}

	static EnemyModuleConfig Enemies(EnemyTemplate template = null, EnemyWave wave = null)
	{
		var config = ScriptableObject.CreateInstance<EnemyModuleConfig>();
		Set(config, "enemies", template == null ? new EnemyTemplate[0] : new[] { template });
		Set(config, "wave", wave == null ? new EnemyWave[0] : new[] { wave });
		return config;
	}

	readonly string served = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "HeroVisionTests", "core-" + Guid.NewGuid().ToString("N"))).FullName;

	public override void Dispose()
	{
		base.Dispose();
		Directory.Delete(served, true);
	}

	// HeroCore started as the launch starts it: its configs in bundle "core" (prefabs in bundle "props") read by AssetBundleManager.
	void InitCore(ScriptableObject powerUpConfig = null, EnemyModuleConfig enemyConfig = null, params Object[] props)
	{
		powerUpConfig = powerUpConfig ?? PowerUps();
		enemyConfig = enemyConfig ?? Enemies();
		powerUpConfig.name = "powerups";
		enemyConfig.name = "enemies";
		BundleServer.Publish(served, ("core", new Object[] { powerUpConfig, enemyConfig }), ("props", props));
		var manager = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
		var config = Json<HeroCoreConfig>("{\"powerUpConfig\":{\"assetBundle\":\"core\",\"assetName\":\"powerups\"},\"enemyConfig\":{\"assetBundle\":\"core\",\"assetName\":\"enemies\"},\"progressionConfig\":{\"maxProgressionCount\":3}}");
		new GameObject("launcher").AddComponent<Runner>().StartCoroutine(Launch());
		System.Collections.IEnumerator Launch()
		{
			yield return manager.Init(new ServerUrl("file:///" + served), VersionData.LoadLocal(new DirectoryInfo(served), "1.0"));
			yield return HeroCore.Init(config, manager);
		}
		Assert.True(Host.RunUntil(() => HeroCore.EnemyModule != null, 100), string.Join("\n", Host.Logs));
	}

	[Fact]
	public void F6_SavesTextAndBinaryFilesAndProgressionSlots()
	{
		// Slot 3 as an earlier launch left it: its folder is named by the stable hash of "progression2".
		var earlier = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Save", "-634952850")).FullName;
		File.WriteAllText(Path.Combine(earlier, "hero"), "{\"level\":5}");
		InitCore();
		var global = HeroCore.SaveModule.GetGlobalSaveHandle();
		global.SaveTextFile("slot.json", new Slot { level = 4, name = "bee" });
		global.SaveBinaryFile("slot.bin", new Slot { level = 7 });
		Assert.Equal(4, global.LoadTextFile<Slot>("slot.json").level);
		Assert.Equal(7, global.LoadBinaryFile<Slot>("slot.bin").level);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Save", "global", "slot.json")));
		Assert.Equal(0, global.LoadTextFile<Slot>("missing.json").level);
		Assert.True(global.FileExists("missing.json"));

		var progression = HeroCore.ProgressionModule;
		Assert.Equal(3, progression.AllProgressionIds.Length);
		var first = progression.AllProgressionIds[0];
		var second = progression.AllProgressionIds[1];
		progression.SetProgressionData(first, "hero", new Slot { level = 9 });
		Assert.True(progression.ProgressionDataExists(first, "hero"));
		Assert.False(progression.ProgressionDataExists(second, "hero"));
		Assert.Equal(9, progression.GetProgressionData<Slot>(first, "hero").level);
		Assert.True(progression.ProgressionDataExists(progression.AllProgressionIds[2], "hero"));
		Assert.Equal(5, progression.GetProgressionData<Slot>(progression.AllProgressionIds[2], "hero").level);
		progression.ResetProgression(first);
		Assert.False(progression.ProgressionDataExists(first, "hero"));
	}

	[Fact]
	public void F9_LensSettingsAreSavedAndReadBack()
	{
		InitCore();
		Assert.Equal(0.064f, HeroCore.ZapparLens.InterLensDistance);
		HeroCore.ZapparLens.InterLensDistance = 0.07f;
		var saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "Save", "global", "ZapparLens", "ZapparLensConfig"));
		Assert.Contains("\"interLensDistance\": 0.07", saved);
		HeroCore.ZapparLens.VerticalDistanceToLensCenterAndroid = 0.02f;
		HeroCore.ZapparLens.TheiPhoneXVerticalDistanceToLensCenter = 0.12f;
		var reloaded = (IZapparLens)Activator.CreateInstance(HeroCore.ZapparLens.GetType()); // as the next launch reads it
		Assert.Equal(0.02f, reloaded.VerticalDistanceToLensCenterAndroid);
		Assert.Equal(0.12f, reloaded.TheiPhoneXVerticalDistanceToLensCenter);
	}

	class ListLogger : UnityEngine.ILogHandler
	{
		public readonly List<string> Lines = new List<string>();
		public void LogFormat(LogType logType, Object context, string format, params object[] args) => Lines.Add(logType + ":" + string.Format(format, args));
		public void LogException(Exception exception, Object context) => Lines.Add("Exception:" + exception.Message);
	}

	[Fact]
	public void F8_DebugFansOutAndAssertLogsThrowsAndKeepsFlags()
	{
		var handler = new ListLogger();
		var logger = new UnityEngine.Logger(handler);
		Torrotor.Framework.Diagnostics.Debug.AddLogger(logger);
		try
		{
			Torrotor.Framework.Diagnostics.Debug.Log("hello");
			Torrotor.Framework.Diagnostics.Debug.LogWarning("careful");
			Torrotor.Framework.Diagnostics.Assert.Minor(false, "minor");
			Torrotor.Framework.Diagnostics.Assert.Minor(true, "quiet");
			Assert.Throws<Exception>(() => Torrotor.Framework.Diagnostics.Assert.Critical(false, "critical"));
		}
		finally { Torrotor.Framework.Diagnostics.Debug.RemoveLogger(logger); }
		Torrotor.Framework.Diagnostics.Debug.Log("after");
		Assert.Contains(handler.Lines, l => l == "Log:hello");
		Assert.Contains(handler.Lines, l => l == "Warning:careful");
		Assert.Contains(handler.Lines, l => l.StartsWith("Error:Assert Warning:") && l.Contains("minor"));
		Assert.DoesNotContain(handler.Lines, l => l.Contains("quiet") || l.Contains("after"));

		Torrotor.Framework.Diagnostics.Assert.SetFlag("tutorial");
		Torrotor.Framework.Diagnostics.Assert.HasFlag("tutorial", "set");
		Assert.Throws<Exception>(() => Torrotor.Framework.Diagnostics.Assert.DoesntHaveFlag("tutorial", "set"));
		Torrotor.Framework.Diagnostics.Assert.UnsetFlag("tutorial");
		Assert.Throws<Exception>(() => Torrotor.Framework.Diagnostics.Assert.HasFlag("tutorial", "unset"));

		var fps = new GameObject("fps").AddComponent<FpsCounter>();
		Host.Run(60);
		Assert.Matches(@"^\d+\.\d ms \(\d+ fps\)$", fps.text);
	}

	[Fact]
	public void G6_EnemyWaveSpawnsChunkEnemiesAndMovesOnWhenKilled()
	{
		var prefab = Host.Prefab("drone", typeof(BaseEnemy));
		var level = Json<EnemyTemplateLevel>("{\"prefab\":{\"assetBundle\":\"props\",\"assetName\":\"drone\"},\"hitPoint\":3}");
		var template = ScriptableObject.CreateInstance<EnemyTemplate>();
		var id = new EnemyId("drone");
		Set(template, "enemyId", id);
		Set(template, "levels", new[] { level });
		Set(template, "positionner", ScriptableObject.CreateInstance<FixedPositionner>());
		EnemyWaveChunk Chunk(int count)
		{
			var chunk = ScriptableObject.CreateInstance<EnemyWaveChunk>();
			var info = new EnemyWaveInfo();
			object boxed = info;
			Set(boxed, "enemyId", id);
			Set(boxed, "spawnCount", count);
			Set(chunk, "enemiesInfo", new[] { (EnemyWaveInfo)boxed });
			Set(chunk, "spawnInterval", 1f);
			Set(chunk, "maxConcurentEnemies", 5);
			return chunk;
		}
		var wave = ScriptableObject.CreateInstance<EnemyWave>();
		Set(wave, "waveId", new EnemyWaveId("level1"));
		Set(wave, "waveChunks", new BaseEnemyWaveChunk[] { Chunk(2), Chunk(1) });
		InitCore(enemyConfig: Enemies(template, wave), props: prefab);

		var spawner = HeroCore.EnemyModule.CreateEnemySpawner(HeroCore.EnemyModule.GetEnemyWaveIdByOrder(0));
		int wavesDone = 0;
		spawner.OnWaveDone += () => wavesDone++;
		var runner = new GameObject("runner").AddComponent<Runner>();
		bool finished = false;
		runner.StartCoroutine(Run());
		System.Collections.IEnumerator Run() { yield return spawner; finished = true; }

		BaseEnemy[] Alive() => Object.FindObjectsOfType<BaseEnemy>();
		Assert.True(Host.RunUntil(() => Alive().Length == 2, 200));
		Assert.All(Alive(), e => Assert.Equal(new Vector3(0, 0, 5), e.transform.position));
		Assert.Equal(3f, Alive()[0].HitPoint);
		Assert.Equal(1, wavesDone);
		foreach (var e in Alive()) { e.DispatchKilled(); Object.Destroy(e.gameObject); }
		Assert.True(Host.RunUntil(() => Alive().Length == 1, 200));
		Assert.Equal(2, wavesDone);
		spawner.RemoveAllSpawned();
		Assert.True(Host.RunUntil(() => finished, 10));
	}

	[Fact]
	public void G12_PowerUpSpawnsActivatesAndEnds()
	{
		var prefab = Host.Prefab("token", typeof(PowerUpRepresentation));
		var template = Json<TestPowerUp>("{\"inGameRepresentation\":{\"assetBundle\":\"props\",\"assetName\":\"token\"},\"effectTime\":2,\"despawnTime\":5,\"isActivatable\":true}");
		InitCore(powerUpConfig: PowerUps(template), props: prefab);

		var spawner = HeroCore.PowerUpModule.CreatePowerUpSpawner(new IPowerUp[] { template }, false);
		var runner = new GameObject("runner").AddComponent<Runner>();
		runner.StartCoroutine(spawner);
		PowerUpRepresentation Token() => Object.FindObjectsOfType<PowerUpRepresentation>().SingleOrDefault();
		Assert.True(Host.RunUntil(() => Token() != null, 100));
		Assert.Equal(new Vector3(1, 2, 3), Token().transform.position);
		Token().DispatchActivated();
		Assert.Equal(1, template.begun);
		Assert.Null(Token());
		Host.RunSeconds(2.1f);
		Assert.Equal(1, template.ended);
	}

	[Fact]
	public void M16_AchievementProgressesBecomesClaimableAndIsClaimed()
	{
		var achievement = JsonUtility.FromJson<AchievementProgression>("{\"totalExpected\":2,\"reward\":50}");
		Assert.False(achievement.AddProgression());
		Assert.False(achievement.Claimable());
		Assert.True(achievement.AddProgression());
		Assert.True(achievement.Claimable());
		Assert.False(achievement.AddProgression());
		Assert.Equal(2, achievement.Progression);
		achievement.Claim();
		Assert.False(achievement.Claimable());
		Assert.True(achievement.Claimed);
	}

	[Fact]
	public void M16_FirstAchievementSaveKeepsTheProgress()
	{
		InitCore();
		var achievements = new GameObject("achievements").AddComponent<AchievementManager>();
		Set(achievements, "achievementsListtemplate", Json<AchievementsListTemplate>("{\"playerAchievements\":[{\"totalExpected\":2,\"reward\":50}]}"));
		var game = new GameObject("game").AddComponent<GameManager>();
		game.LoadGlobalData();
		Set(game, "saveHandle", HeroCore.ProgressionModule.GetProgressionSaveHandle(HeroCore.ProgressionModule.AllProgressionIds[0])); // the slot selected
		achievements.LoadAchievement();
		achievements.AchievementsList.PlayerAchivements[0].AddProgression();
		achievements.SaveAchievement();
		achievements.LoadAchievement();
		Assert.Equal(1, achievements.AchievementsList.PlayerAchivements[0].Progression);
	}

	[Fact]
	public void G8_GazeDwellFiresOnDoneAndDecaysWhenCursorLeaves()
	{
		var button = new GameObject("gaze").AddComponent<GazeButton>();
		Set(button, "timeToAction", 1f);
		int done = 0;
		button.OnDone += () => done++;
		button.OnCursorIn();
		Host.RunSeconds(0.5f);
		button.OnCursorOut();
		Host.RunSeconds(0.15f);
		Assert.True(button.LoadingAmount < 0.5f && button.LoadingAmount > 0f);
		button.OnCursorIn();
		Host.RunSeconds(1f);
		Assert.Equal(1, done);
		button.OnCursorIn();
		Host.RunSeconds(2f);
		Assert.Equal(1, done);
	}

	[Fact]
	public void G8_ScopedManagerKeepsOneInstance()
	{
		var first = new GameObject("a").AddComponent<Scoped>();
		var second = new GameObject("b").AddComponent<Scoped>();
		Host.Step();
		Assert.Same(first, Scoped.Instance);
		Assert.True(second == null);
		Object.Destroy(first.gameObject);
		Host.Step();
		Assert.Null(Scoped.Instance);
	}
}
