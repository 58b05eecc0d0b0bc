// Gameplay flow jobs G1-G5 and G20: the game scene's part built in code on bundles the test writes, markers reported
// through the Zappar stand-in, frames run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Audio;
using Gameplay.Powerup;
using HeroVisionCore.Engine.Achievement;
using HeroVisionCore.Engine.Core;
using HeroVisionCore.Engine.Enemy;
using HeroVisionCore.Engine.PowerUp;
using Managers;
using Torrotor.Framework.AssetBundle;
using UnityEditor;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

public class GameplayTests : EngineTest
{
	class Runner : MonoBehaviour { }

	/// <summary>
	/// Instance members of any visibility, so reflection reaches the private serialized fields that
	/// the inspector would fill. Private fields declared on base classes are not returned by
	/// Type.GetFields with these flags, so only fields declared on or visible through the given
	/// type count.
	/// </summary>
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// What the inspector sets on serialized fields.
	static T Set<T>(T o, string field, object value)
	{
		var f = Field(o, field);
		// When the field holds a GameObject but a component is passed, the component's gameObject
		// is stored instead, so callers can hand over the result of Part<T> or Child either way.
		// Returning o lets a freshly added component be wired and kept in one expression, as
		// LockInfo is in Template.
		f.SetValue(o, f.FieldType == typeof(GameObject) && value is Component c ? c.gameObject : value);
		return o;
	}

	/// <summary>
	/// The new object is parented with worldPositionStays false, so it keeps its own local
	/// position, rotation and scale under the parent.
	/// </summary>
	static GameObject Child(Component parent, string name, params Type[] types)
	{
		var go = Host.Prefab(name, types);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T Scene<T>(T prefab) where T : Component => Object.Instantiate(prefab);
	/// <summary>
	/// Builds a fresh prefab of T and instantiates it. The returned value is the scene copy, not
	/// the prefab.
	/// </summary>
	static T Scene<T>() where T : Component => Object.Instantiate(Host.Prefab<T>());

	static AudioItem Voice(string name, float length = 0.5f)
	{
		// The item's name is what Listen records and what G3 compares, so it must match the name
		// given here.
		var item = ScriptableObject.CreateInstance<AudioItem>();
		item.name = name;
		// The clip has length × 44100 mono samples at 44100 Hz, so the default 0.5 gives 22050
		// samples and a half-second clip. G3 relies on this when it waits 0.6 s for a voice to
		// end.
		item.subItems = new[] { new AudioSubItem { audioClip = AudioClip.Create(name, (int)(length * 44100), 1, 44100, false) } };
		return item;
	}

	/// <summary>
	/// Voices default to the "voices" bundle, which Core fills with one AudioItem per name.
	/// </summary>
	static AssetPath Path(string name, string bundle = "voices") => new AssetPath(name, bundle);

	/// <summary>
	/// Hosts every coroutine that Wait starts. A coroutine needs a live MonoBehaviour to run on.
	/// </summary>
	readonly Runner runner;

	public GameplayTests()
	{
		runner = new GameObject("runner").AddComponent<Runner>();
		// Kept across scene loads, because Level loads the game scene and G4 later leaves it for
		// the menu. Coroutines on a destroyed runner would stop mid-wait.
		Object.DontDestroyOnLoad(runner.gameObject);
	}

	/// <summary>
	/// Assets gathered by Publish as (bundle, asset) pairs. Nothing reaches disk until Load runs,
	/// so everything must be published before Load.
	/// </summary>
	readonly List<(string bundle, Object asset)> content = new List<(string, Object)>();

	void Publish(string bundle, Object asset) => content.Add((bundle, asset));

	bool Wait(object routine)
	{
		var done = false;
		// Then yields the given object once and then flips done. Unity waits on a yielded
		// enumerator as a nested coroutine, so done turns true only when the routine has finished.
		runner.StartCoroutine(Then(routine, () => done = true));
		// Returns the host's answer on whether done turned true within its run. Callers assert it
		// with Logs as the message.
		return Host.RunUntil(() => done);
	}

	static IEnumerator Then(object wait, Action end) { yield return wait; end(); }

	// The content the server holds, written as bundles of one version into a folder that AssetBundleManager reads.
	void Load()
	{
		var dir = Directory.CreateDirectory(System.IO.Path.Combine(Application.persistentDataPath, "served")).FullName;
		// One bundle file per distinct bundle name, holding every asset published under that name.
		var bundles = content.GroupBy(c => c.bundle).ToArray();
		// Each file is named after its bundle followed by an underscore, for example "voices_" for
		// the voices bundle.
		foreach (var b in bundles) AssetBundleWriter.Write(System.IO.Path.Combine(dir, b.Key + "_"), b.Select(c => c.asset).ToArray());
		// The manifest is written under the name "v1". This must equal the assetbundleVersion
		// passed to Init below, or the manager looks for a different manifest.
		AssetBundleWriter.WriteManifest(System.IO.Path.Combine(dir, "v1"), bundles.Select(b => b.Key).ToArray());
		var manager = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
		// Persists across scene loads like the runner, since HeroCore and the game scene keep
		// loading from it.
		Object.DontDestroyOnLoad(manager.gameObject);
		Assert.True(Wait(manager.Init(new ServerUrl("file://" + dir), JsonUtility.FromJson<VersionData>("{\"assetbundleVersion\":\"v1\"}"))), Logs);
	}

	// Enemies: drone "drone" (FTUE drone "ftue"), waves by order 0..12 (level L plays order L+2, endless 12).
	static readonly EnemyId Drone = new EnemyId("drone"), Ftue = new EnemyId("ftue");

	EnemyTemplate Template(EnemyId id, Type extra = null)
	{
		var prefab = Host.Prefab<Enemy>(id.ToString());
		prefab.gameObject.AddComponent<BaseEnemy>();
		// Clears fields the prefab came with, before they are wired to the objects built here.
		Blank(prefab, "lockInfo", "collider", "deathFX", "hitFX", "healFX");
		var collider = prefab.gameObject.AddComponent<SphereCollider>();
		Set(prefab, "collider", collider);
		// One SphereCollider is shared by the Enemy and its LockInfo, so locking on and hitting
		// use the same collider.
		var lockInfo = Set(prefab.gameObject.AddComponent<LockInfo>(), "collider", collider);
		Set(lockInfo, "useGameRefTargetObject", false);
		Set(lockInfo, "targetLock", Child(prefab, "lock", typeof(TargetLock)));
		Set(prefab, "lockInfo", lockInfo);
		Part<HealthBar>(prefab, "healthBar", typeof(Canvas));
		// For example FTUEEnemy for the tutorial drone, which G2 finds through
		// FindObjectOfType<FTUEEnemy>.
		if (extra != null) prefab.gameObject.AddComponent(extra);
		Set(prefab, "chanceForAnItem", 0f);
		// EnemyType is a non-public nested enum, so its value is built by reflection from the
		// number 1 instead of being named.
		Set(prefab, "enemyType", Enum.ToObject(typeof(Enemy).GetNestedType("EnemyType", BindingFlags.NonPublic), 1));
		Set(prefab, "healthPointsTotal", 10);
		Child(prefab, "model", typeof(MeshRenderer));
		prefab.name = id.ToString();
		Publish("enemies", prefab.gameObject);
		var level = ScriptableObject.CreateInstance<EnemyTemplateLevel>();
		// Points the level at the prefab just published, as "enemies" plus the prefab name, with
		// 10 hit points and speed 1.
		JsonUtility.FromJsonOverwrite("{\"prefab\":{\"assetBundle\":\"enemies\",\"assetName\":\"" + prefab.name + "\"},\"hitPoint\":10,\"speed\":1}", level);
		var template = ScriptableObject.CreateInstance<EnemyTemplate>();
		Set(template, "enemyId", id);
		Set(template, "levels", new[] { level });
		Set(template, "positionner", ScriptableObject.CreateInstance<Gameplay.EnemyPositionner>());
		return template;
	}

	// A wave of one chunk: kinds entries (endless picks its easy/medium/hard drone among three) of count drones.
	static EnemyWave Wave(string id, EnemyId enemy, int count, int kinds = 1)
	{
		var chunk = ScriptableObject.CreateInstance<EnemyWaveChunk>();
		EnemyWaveInfo Info()
		{
			// Kept as object so that reflection writes land on this one instance, including when
			// EnemyWaveInfo is a struct, before the cast unboxes it.
			object info = new EnemyWaveInfo();
			Set(info, "enemyId", enemy);
			Set(info, "spawnCount", count);
			return (EnemyWaveInfo)info;
		}
		// Every entry is identical. For example, kinds 3 gives three entries of count drones of
		// the same enemy.
		Set(chunk, "enemiesInfo", Enumerable.Range(0, kinds).Select(i => Info()).ToArray());
		Set(chunk, "spawnInterval", 0.5f);
		// G5 asserts this starting value of 3 on the live chunk, and then that it rises to 4 and
		// 5.
		Set(chunk, "maxConcurentEnemies", 3);
		var wave = ScriptableObject.CreateInstance<EnemyWave>();
		Set(wave, "waveId", new EnemyWaveId(id));
		Set(wave, "waveChunks", new BaseEnemyWaveChunk[] { chunk });
		return wave;
	}

	// Weapon tokens and the level's power-ups, none of which spawns here.
	static ScriptableObject PowerUps()
	{
		PowerUpTemplate Token(Type type, string id)
		{
			var t = (PowerUpTemplate)ScriptableObject.CreateInstance(type);
			Set(t, "powerUpId", new PowerUpId(id));
			t.name = id;
			return t;
		}
		// The config type is looked up by its full name in the assembly that holds
		// PowerUpTemplate, not referenced directly.
		var config = ScriptableObject.CreateInstance(typeof(PowerUpTemplate).Assembly.GetType("HeroVisionCore.Engine.PowerUp.PowerUpConfig"));
		// Eight tokens, each named after its id.
		Set(config, "database", new[] { Token(typeof(Auto), "auto0"), Token(typeof(Super), "super0"), Token(typeof(AllSpark), "allSpark0"),
			Token(typeof(Energon), "energon0"), Token(typeof(Beam), "beam0"), Token(typeof(Black), "black0"),
			Token(typeof(DamageMultiplierPowerUp), "doubledamage0"), Token(typeof(FixArmorPowerUp), "fixarmor0") });
		Set(config, "powerUpGroups", new PowerUpGroup[0]);
		Set(config, "spawnCheckInterval", 1f);
		// This name must match the assetName "PowerUpConfig" in the HeroCoreConfig JSON in Global.
		config.name = "PowerUpConfig";
		return config;
	}

	// A level of a fresh slot, from the game scene's start; settings set the menus' choices.
	GameplayManager Level(int level, Action<GameManager> settings = null)
	{
		// The order matters. Core publishes, Load writes the bundles and starts
		// AssetBundleManager, and Global initialises HeroCore from that manager.
		Core();
		Load();
		var game = Global(level);
		// Runs after Global has set the slot and level cheats but before the scene loads, so menu
		// flags such as IsVoiceOverEnabled or IsEndlessMode are in place when gameplay starts.
		settings?.Invoke(game);
		// The game scene's content comes from GameScene. The menu scene is registered with no
		// builder.
		Host.RegisterScene("BumblebeeGameScene", GameScene);
		Host.RegisterScene("BumblebeeMenuScene", null);
		game.LoadGameScene();
		// Allows 100 frames for the GameplayManager built by GameScene to register itself.
		Assert.True(Host.RunUntil(() => GameplayManager.Instance != null, 100), Logs);
		return GameplayManager.Instance;
	}

	// The voice lines of the scene's voiced components: one half-second voice a field, named Type.field.
	static readonly Type[] Voiced = { typeof(GameplayManager), typeof(HudSetup), typeof(InGameScanMarker), typeof(InGameScanGauntlet),
		typeof(Player), typeof(BaseManager), typeof(ResultScreen) };

	/// <summary>
	/// Yields "Type.field" for each serialized AssetPath field, and twelve names for each
	/// AssetPath[] field. For example, an array field optimusStoryMomentPaths on GameplayManager
	/// gives "GameplayManager.optimusStoryMomentPaths0" to "...11".
	/// </summary>
	static IEnumerable<string> VoiceNames(Type t) => t.GetFields(All).Where(f => f.IsDefined(typeof(SerializeField)))
		.SelectMany(f => f.FieldType == typeof(AssetPath) ? new[] { t.Name + "." + f.Name }
			: f.FieldType == typeof(AssetPath[]) ? Enumerable.Range(0, 12).Select(i => t.Name + "." + f.Name + i) : new string[0]);

	/// <summary>
	/// Fills the same fields that VoiceNames lists, with paths into the "voices" bundle. It names
	/// them after the runtime type, so they match the published voices only when that type is the
	/// one listed in Voiced.
	/// </summary>
	static void Voice(Component c)
	{
		foreach (var f in c.GetType().GetFields(All).Where(f => f.IsDefined(typeof(SerializeField))))
			if (f.FieldType == typeof(AssetPath)) f.SetValue(c, Path(c.GetType().Name + "." + f.Name));
			else if (f.FieldType == typeof(AssetPath[])) f.SetValue(c, Enumerable.Range(0, 12).Select(i => Path(c.GetType().Name + "." + f.Name + i)).ToArray());
	}

	void Core()
	{
		foreach (var t in Voiced)
			foreach (var name in VoiceNames(t)) Publish("voices", Voice(name));
		var enemies = ScriptableObject.CreateInstance<EnemyModuleConfig>();
		// This name must match the "EnemyModuleConfig" asset name that HeroCoreConfig loads.
		enemies.name = "EnemyModuleConfig";
		Set(enemies, "enemies", new[] { Template(Drone), Template(Ftue, typeof(FTUEEnemy)) });
		// Builds waves w0 to w12 with one drone each. w12 gets three entries, where the wave
		// comment above says endless picks among three. The ftue, tutorial1 and tutorial2 waves
		// carry the ids that GameScene gives the EnemyManager.
		Set(enemies, "wave", Enumerable.Range(0, 13).Select(i => Wave("w" + i, Drone, 1, i == 12 ? 3 : 1))
			.Concat(new[] { Wave("ftue", Ftue, 1), Wave("tutorial1", Drone, 1), Wave("tutorial2", Drone, 1) }).ToArray());
		Publish("core", enemies);
		Publish("core", PowerUps());
		var hand = Host.Prefab<BumblebeeGun>("hand");
		// Eight arm children, each with an Animator, fill the gun's animators array.
		Set(hand, "animators", Enumerable.Range(0, 8).Select(i => Child(hand, "arm" + i, typeof(Animator)).GetComponent<Animator>()).ToArray());
		Set(hand, "projectileRepresentation", Path("missile", "hand"));
		foreach (var f in new[] { "gun", "allSpark", "beam", "black", "energon", "rolePlaySword", "super" })
			Part<MeshRenderer>(hand, f + "MaterialGo").sharedMaterial = new Material((Shader)null);
		// Published as "hand" in the "hand" bundle, matching the handRepresentation path set on
		// the hand listener.
		Publish("hand", hand.gameObject);
		Publish("hand", Host.Prefab("missile"));
		var tower = Host.Prefab<DefensePointDamageState>("tower");
		Child(tower, "mesh", typeof(MeshRenderer), typeof(Animator));
		// This asset is the "tower" that BaseMarker's defence points load from the "bases" bundle.
		Publish("bases", tower.gameObject);
		Publish("items", Host.Prefab<Energy>("energy").gameObject);
		Publish("items", Host.Prefab<Curency>("curency").gameObject);
		// These names match the energy and currency paths set on ItemsSpawnManager in GameScene.
		Publish("items", Host.Prefab<Curency>("curencyLarge").gameObject);
	}

	// The app's global managers as the menus leave them once slot 1 is chosen.
	GameManager Global(int level)
	{
		var game = Scene<GameManager>();
		Scene<PlayerManager>();
		var achievements = Host.Prefab<AchievementManager>();
		var list = ScriptableObject.CreateInstance<AchievementsListTemplate>();
		// Twenty achievement entries are built from JSON, each expecting a total of 1000.
		Set(list, "playerAchievements", Enumerable.Range(0, 20).Select(i => JsonUtility.FromJson<AchievementProgression>("{\"totalExpected\":1000}")).ToArray());
		Set(achievements, "achievementsListtemplate", list);
		Scene(achievements);
		var tutorials = Host.Prefab<TutorialManager>();
		// The single tutorial entry is the one G2 checks as incomplete during level 1 and complete
		// after it.
		var tutorial = new TutorialConfig { m_TutorialID = "level1", m_TutorialType = ETutorial.BUMBLEBEE_LEVEL1 };
		var tutorialConfig = ScriptableObject.CreateInstance<TutorialManagerConfig>();
		tutorialConfig.m_TutorialConfigList.Add(tutorial);
		Set(tutorials, "mTutorialModuleConfig", tutorialConfig);
		Scene(tutorials);
		Scene<AnalyticManager>();
		Scene<AudioManager>();
		Scene<WeaponManager>();
		Scene<TimeManager>();
		var radio = Host.Prefab<RadioMusicManager>();
		// The radio gets two stations, ids 1 and 2. Their AudioItems are built directly and are
		// not loaded from a bundle.
		radio.RadioMusicInfos.AddRange(Enumerable.Range(1, 2).Select(i => new RadioMusicManager.RadioMusicInfo { id = i, audioItem = Voice("station" + i) }));
		Scene(radio);
		Scene<HeroAudioManager>();
		var bases = Host.Prefab<BaseManager>();
		// BaseManager is one of the Voiced types, so its paths resolve to voices published in
		// Core.
		Voice(bases);
		Scene(bases);
		var config = ScriptableObject.CreateInstance<HeroCoreConfig>();
		// Both asset references point into the "core" bundle under the names given in Core and
		// PowerUps.
		JsonUtility.FromJsonOverwrite("{\"powerUpConfig\":{\"assetBundle\":\"core\",\"assetName\":\"PowerUpConfig\"},\"enemyConfig\":{\"assetBundle\":\"core\",\"assetName\":\"EnemyModuleConfig\"},\"progressionConfig\":{\"maxProgressionCount\":3}}", config);
		// AssetBundleManager.Instance exists only after Load, so Global must follow Load.
		Assert.True(Wait(HeroCore.Init(config, AssetBundleManager.Instance)), Logs);
		game.LoadGlobalData();
		// Selects the first progression id with the value 1.
		game.OnProgressionSelected(HeroCore.ProgressionModule.AllProgressionIds[0], 1);
		// The level number given to Level takes effect here, before the game scene loads.
		game.SetLevelCheats(level);
		return game;
	}

	// A part wired into its owner's field in place of the blank placeholder: a prefab child with its own placeholders.
	static T Part<T>(Component owner, string field, params Type[] extra) where T : Component
	{
		// Blank first removes the placeholder child that the field held, so only one object ends
		// up under the owner for that field.
		Blank(owner, field);
		// The new part is named after the field. For example, Part<HealthBar>(player, "healthBar",
		// typeof(Canvas)) adds a "healthBar" child with a Canvas.
		var part = Host.Prefab<T>(field);
		foreach (var t in extra) part.gameObject.AddComponent(t);
		part.transform.SetParent(owner.transform, false);
		Set(owner, field, part);
		return part;
	}

	// Fields the scene leaves empty (set at run time).
	static void Blank(Component owner, params string[] fields)
	{
		foreach (var field in fields)
		{
			var old = Get<object>(owner, field);
			// The field may hold a GameObject or a component. Either way its GameObject is the one
			// considered.
			var go = old as GameObject ?? (old as Component)?.gameObject;
			// Only a direct child of the owner is destroyed, so objects referenced from elsewhere
			// in the hierarchy survive. DestroyImmediate removes it at once rather than at the end
			// of the frame.
			if (go != null && go.transform.parent == owner.transform) Object.DestroyImmediate(go);
			Set(owner, field, null);
		}
	}

	/// <summary>
	/// Replaces a placeholder with an object built elsewhere. For example, setup.scanMarker ends up
	/// pointing at the marker placed under ScanPanel, which is not a direct child of setup and so
	/// survives the Blank.
	/// </summary>
	static void Rewire(Component owner, string field, Object value)
	{
		Blank(owner, field);
		Set(owner, field, value);
	}

	// Gaze buttons (VRButton) in the component's empty TargetableButton fields.
	static T Buttons<T>(T c) where T : Component
	{
		// Only TargetableButton fields that are still null get a button, so buttons already
		// present on the prefab are kept.
		foreach (var f in c.GetType().GetFields(All).Where(f => f.FieldType == typeof(HeroVisionCore.Engine.Targetable.TargetableButton) && f.GetValue(c) == null))
			Set(Part<VRButton>(c, f.Name), "timeToAction", 1f);
		return c;
	}

	static T[] Many<T>(Component owner, string name, int count) where T : Component
		=> Enumerable.Range(0, count).Select(i => Child(owner, name + i, typeof(T)).GetComponent<T>()).ToArray();

	/// <summary>
	/// Marker ids reported through See. 5 is the gauntlet and 6 is the palm, while BaseMarker(0)
	/// puts the base on map 0.
	/// </summary>
	const int HandMap = 5, PalmMap = 6;

	// A defence base on marker map: every level holds one defence point of 100 hit points, modelled by "tower".
	static BaseMapTargetListener BaseMarker(int map)
	{
		var info = ScriptableObject.CreateInstance<DefensePointInfo>();
		Set(info, "prefab", Path("tower", "bases"));
		Set(info, "hitPoint", 100);
		var level = ScriptableObject.CreateInstance<DefensePointTemplateLevel>();
		Set(level, "defensePoints", new[] { info });
		var levels = ScriptableObject.CreateInstance<DefensePointLevel>();
		// Eleven level entries all share the one template, so every level gets the same single
		// 100-point defence point.
		Set(levels, "levels", Enumerable.Repeat(level, 11).ToArray());
		var listener = Host.Prefab<BaseMapTargetListener>("Base" + map);
		listener.mapIdentifier = map;
		Set(listener, "showBase", true);
		var b = Part<Base>(listener, "gameBase");
		Blank(b, "deathFX", "hitFX", "healFX");
		Set(b, "defensePointLevel", levels);
		Part<HealthBar>(b, "healthBar", typeof(Canvas));
		Set(b, "waypoints", Many<Waypoint>(b, "waypoint", 2).ToList());
		Set(b, "attackWaypoints", Many<Waypoint>(b, "attack", 2).ToList());
		// The base starts inactive. G1 waits for its DefensePointDamageState to become active
		// after the base marker is reported.
		b.gameObject.SetActive(false);
		return Scene(listener);
	}

	// The game scene's part: the managers, the in-game UI with its setup HUD and screens, the HUD, the player,
	// the gauntlet and palm listeners, on a Zappar camera rig.
	void GameScene()
	{
		var zappar = Host.Prefab("Zappar", typeof(ZapparManager), typeof(Utils.Control.CameraControl));
		// The camera is a child of the rig. Set is not used here, so the GameObject is assigned
		// directly to monoCamera.
		zappar.GetComponent<ZapparManager>().monoCamera = Child(zappar.transform, "MonoCamera", typeof(Camera));
		Scene(zappar.transform);
		Scene<ObjectPooler>();
		var items = Host.Prefab<ItemsSpawnManager>();
		Set(items, "energyAsset", Path("energy", "items"));
		Set(items, "curencyAsset", Path("curency", "items"));
		Set(items, "curencyLargeAsset", Path("curencyLarge", "items"));
		Scene(items);
		Scene<VRUIManager>();
		var targeting = Host.Prefab<Targeting>();
		var reticle = Part<Reticle>(targeting, "reticle");
		// Three loader images and three missile indicator objects are built for the reticle.
		Set(reticle, "reticleLoader", Many<UnityEngine.UI.Image>(reticle, "loader", 3));
		Set(reticle, "missileActive", Many<Transform>(reticle, "missile", 3).Select(t => t.gameObject).ToArray());
		Scene(targeting);
		Scene<PowerupManager>();

		var gameplay = Host.Prefab<GameplayManager>();
		Voice(gameplay);
		var player = Part<Player>(gameplay, "player");
		Blank(player, "deathFX", "hitFX", "healFX");
		// 100 hit points, so G20's hit of 10 reads "90%".
		Set(player, "healthPointsTotal", 100);
		Voice(player);
		Part<HealthBar>(player, "healthBar", typeof(Canvas));
		// Voice and the player part are set up on the prefab before it is instantiated, so the
		// scene copy is built from the wired prefab.
		Scene(gameplay);

		var enemies = Host.Prefab<EnemyManager>();
		// A single spawn point is given, so every drone enters from the same waypoint.
		Set(enemies, "spawnpoints", new List<Waypoint> { Child(enemies, "spawn", typeof(Waypoint)).GetComponent<Waypoint>() });
		Set(enemies, "ftueWaveId", new EnemyWaveId("ftue"));
		Set(enemies, "tutorial1WaveId", new EnemyWaveId("tutorial1"));
		Set(enemies, "tutorial2WaveId", new EnemyWaveId("tutorial2"));
		Scene(enemies);

		var hud = Host.Prefab<BumblebeeHud>();
		Part<HealthBar>(hud, "healthBar", typeof(Canvas));
		foreach (var f in new[] { "generalScreen", "optimusPrimeScreen" })
		{
			var general = Part<GeneralScreen>(hud, f);
			// Seven portraits are built. Listen turns the index of the active portrait into an
			// EGenerals value, so the order of portraits must follow that enum.
			Set(general, "portraits", Many<Transform>(general, "portrait", 7).Select(t => t.gameObject).ToArray());
			general.gameObject.SetActive(false);
		}
		Host.Prefab<EnemyIndicator>().transform.SetParent(hud.transform, false);
		// weaponScreen is read from the prefab as it comes, not built here, and is hidden before
		// instantiation.
		Get<GameObject>(hud, "weaponScreen").SetActive(false);
		Scene(hud);

		var ui = Host.Prefab<InGameUI>();
		var setup = Part<HudSetup>(ui, "hudSetup");
		Voice(setup);
		var scanGauntlet = Part<InGameScanGauntlet>(setup, "scanGauntlet");
		Voice(scanGauntlet);
		// The DotsAnimation sits under the gauntlet scan, where G20 finds it with inactive objects
		// included.
		Host.Prefab<DotsAnimation>().transform.SetParent(scanGauntlet.transform, false);
		var panel = Child(setup, "ScanPanel", typeof(RectTransform));
		// The marker is built apart and put under ScanPanel. Rewire then points setup's field at
		// it and removes the placeholder.
		var scanMarker = Host.Prefab<InGameScanMarker>("scanMarker");
		scanMarker.transform.SetParent(panel.transform, false);
		Voice(scanMarker);
		Rewire(setup, "scanMarker", scanMarker.gameObject);
		Buttons(scanMarker);
		var timeUp = Buttons(Part<TimeUpPopUp>(scanMarker, "tryAgain"));
		// The time-up popup's back reference is pointed at this marker, not a placeholder.
		Rewire(timeUp, "inGameScanMarker", scanMarker.gameObject);
		var option = Buttons(Part<OptionSelectionPopUp>(scanMarker, "optionSelection"));
		// The option popup's tryAgain field leads to the time-up popup, which G1 expects to see
		// once the option popup closes.
		Rewire(option, "tryAgain", timeUp.gameObject);
		foreach (var popup in new Component[] { timeUp, option })
		{
			// Once under the panel, the popups are no longer children of the marker, so hiding the
			// marker does not hide them in the hierarchy.
			popup.transform.SetParent(panel.transform, false);
			popup.gameObject.SetActive(false);
		}
		Blank(ui, "gameIntroductionPrefab", "resultScreenPrefab", "removeGogglePrefab");
		var intro = Host.Prefab<GameIntroductionScreen>();
		// Three Animator children are built, all hidden. G5 expects only "endless" to become
		// active in endless mode.
		foreach (var f in new[] { "endless", "simulation", "stereo" }) Part<Animator>(intro, f).gameObject.SetActive(false);
		Set(ui, "gameIntroductionPrefab", intro);
		// The result prefab is a bare "Result" object. The ResultScreen built next is parented
		// under it.
		Set(ui, "resultScreenPrefab", Host.Prefab("Result"));
		var result = Buttons(Host.Prefab<ResultScreen>());
		Voice(result);
		result.transform.SetParent(Get<GameObject>(ui, "resultScreenPrefab").transform, false);
		Set(ui, "removeGogglePrefab", Host.Prefab("RemoveGoggle"));
		Host.Prefab<RemoveGogglePopup>().transform.SetParent(Get<GameObject>(ui, "removeGogglePrefab").transform, false);
		Scene(ui);

		var handListener = Host.Prefab<HandMapTargetListener>();
		handListener.mapIdentifier = HandMap;
		Set(handListener, "handRepresentation", Path("hand", "hand"));
		// The hand and handControl fields are cleared, leaving only handRepresentation for the
		// hand listener.
		Blank(handListener, "hand", "handControl");
		var palm = Host.Prefab<PalmMapTargetListener>();
		palm.mapIdentifier = PalmMap;
		BaseMarker(0);
		Scene(Buttons(Host.Prefab<RestartScreen>()));
		// The palm is wired to the instantiated hand listener returned by Scene, so it refers to
		// the scene copy and not the prefab.
		Rewire(palm, "handMap", Scene(handListener));
		Scene(palm);
	}

	/// <summary>
	/// Reports the marker one unit along z with no rotation, the same pose for every map.
	/// </summary>
	static void See(int map) => ZapparManager.Instance.ReportMarker(map, new Vector3(0, 0, 1), Quaternion.identity);

	/// <summary>
	/// Joined host logs, passed as the message of each assertion.
	/// </summary>
	static string Logs => string.Join("\n", Host.Logs);

	/// <summary>
	/// Runs until the manager reaches the state, allowing 1000 frames by default.
	/// </summary>
	bool RunTo(GameplayManager.EGameState state, int frames = 1000) => Host.RunUntil(() => GameplayManager.Instance.GameState == state, frames);

	// The markers of a level's start: the gauntlet, then the base.
	GameplayManager Started(int level, Action<GameManager> settings = null)
	{
		var gameplay = Level(level, settings);
		Assert.True(RunTo(GameplayManager.EGameState.ScanSetupGauntlet), Logs);
		See(HandMap);
		Assert.True(RunTo(GameplayManager.EGameState.ScanSetupMarker), Logs);
		See(0);
		return gameplay;
	}

	// What the player's missiles do to every drone in flight.
	static void KillDrones()
	{
		// Iterates over a copy, since killed drones may leave Enemies during the loop. Each hit
		// equals the drone's remaining health.
		foreach (var e in EnemyManager.Instance.Enemies.ToArray()) e.Hit(e.HealthPoints, e.transform.position);
	}

	/// <summary>
	/// Kills everything in flight on each frame, up to 3000 frames, until the condition holds.
	/// </summary>
	bool KillUntil(Func<bool> done) => Host.RunUntil(() => { KillDrones(); return done(); }, 3000);

	[Fact]
	public void G1_LevelStartsFromGauntletAndBaseMarkersToRunning()
	{
		var gameplay = Level(2, g => g.IsVoiceOverEnabled = false);
		var setup = Get<HudSetup>(InGameUI.instance, "hudSetup");
		Assert.True(RunTo(GameplayManager.EGameState.ScanSetupGauntlet), Logs);
		Assert.True(Get<GameObject>(setup, "scanGauntlet").activeSelf);
		See(HandMap);
		// Waits only for the state to change, then asserts that the next state is GauntletFound
		// and not a later one.
		Assert.True(Host.RunUntil(() => gameplay.GameState != GameplayManager.EGameState.ScanSetupGauntlet, 1000), Logs);
		Assert.Equal(GameplayManager.EGameState.GauntletFound, gameplay.GameState);
		Assert.True(HandMapTargetListener.instance.IsHandActive);
		Assert.True(Get<GameObject>(Get<GameObject>(setup, "scanGauntlet").GetComponent<InGameScanGauntlet>(), "gauntletFound").activeSelf);
		Assert.True(RunTo(GameplayManager.EGameState.ScanSetupMarker), Logs);
		Assert.True(Get<GameObject>(setup, "scanMarker").activeSelf);
		See(0);
		Assert.True(RunTo(GameplayManager.EGameState.Running), Logs);
		Assert.Equal(1, gameplay.NbMarkerFound);
		Assert.False(Manager<GameManager>.Instance.IsSimulationMode);
		// The inactive base built by BaseMarker should become active within 300 frames.
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<DefensePointDamageState>()?.gameObject.activeInHierarchy == true, 300), Logs);
	}

	// From the gauntlet scan to the base-marker scan, with the marker scan's two popups.
	(InGameScanMarker, OptionSelectionPopUp, TimeUpPopUp) ScanMarkerPopups()
	{
		Assert.True(RunTo(GameplayManager.EGameState.ScanSetupGauntlet), Logs);
		See(HandMap);
		Assert.True(RunTo(GameplayManager.EGameState.ScanSetupMarker), Logs);
		var marker = Object.FindObjectOfType<InGameScanMarker>();
		var option = Get<GameObject>(marker, "optionSelection").GetComponent<OptionSelectionPopUp>();
		var timeUp = Get<GameObject>(marker, "tryAgain").GetComponent<TimeUpPopUp>();
		return (marker, option, timeUp);
	}

	[Fact]
	public void G1_NoBaseMarkerTimesOutToPopupsThenTryAgainFallsBackToSimulation()
	{
		var gameplay = Level(3, g => g.IsVoiceOverEnabled = false);
		var (marker, option, timeUp) = ScanMarkerPopups();
		// The option popup must still be hidden after 19 s and appear within the next 60 frames,
		// which bounds the scan timeout.
		Host.RunSeconds(19f);
		Assert.False(option.gameObject.activeSelf);
		Assert.True(Host.RunUntil(() => option.gameObject.activeSelf, 60), Logs);
		Assert.False(marker.gameObject.activeSelf);
		Assert.False(gameplay.canDetectBase);

		Host.RunSeconds(2f);
		// Gazing at Got it closes the option popup, records HasSeenArOption and leaves the time-up
		// popup showing.
		Gaze(Get<HeroVisionCore.Engine.Targetable.TargetableButton>(option, "buttonGotIt"), () => !option.gameObject.activeSelf);
		Assert.True(Manager<PlayerManager>.Instance.PlayerInformation.HasSeenArOption);
		Assert.True(timeUp.gameObject.activeSelf);
		Gaze(Get<HeroVisionCore.Engine.Targetable.TargetableButton>(timeUp, "buttonRestart"), () => marker.gameObject.activeSelf);
		Assert.False(timeUp.gameObject.activeSelf);
		Assert.True(gameplay.canDetectBase);

		// The second scan fails in the same way. This time the level starts in simulation mode
		// with no marker counted.
		Host.RunSeconds(19f);
		Assert.False(Manager<GameManager>.Instance.IsSimulationMode);
		Assert.True(RunTo(GameplayManager.EGameState.Running, 600), Logs);
		Assert.True(Manager<GameManager>.Instance.IsSimulationMode);
		Assert.Equal(0, gameplay.NbMarkerFound);
	}

	[Fact]
	public void G1_Level10TimesOutAgainAfterTryAgainAndOneGazeOnHelpQuitsOnce()
	{
		Level(10, g => g.IsVoiceOverEnabled = false);
		var (marker, option, timeUp) = ScanMarkerPopups();
		Assert.True(Host.RunUntil(() => option.gameObject.activeSelf, 900), Logs);
		Host.RunSeconds(2f);
		Gaze(Get<HeroVisionCore.Engine.Targetable.TargetableButton>(option, "buttonGotIt"), () => !option.gameObject.activeSelf);
		Gaze(Get<HeroVisionCore.Engine.Targetable.TargetableButton>(timeUp, "buttonRestart"), () => marker.gameObject.activeSelf);
		// After Try Again the second timeout is awaited on the time-up popup itself, not the
		// option popup.
		Assert.True(Host.RunUntil(() => timeUp.gameObject.activeSelf, 900), Logs);
		Host.RunSeconds(1f);
		Gaze(Get<HeroVisionCore.Engine.Targetable.TargetableButton>(timeUp, "buttonHelp"), () => timeUp == null);
		Assert.Single(Object.FindObjectsOfType<RemoveGogglePopup>());
	}

	[Fact]
	public void G2_Level1TutorialGuidesLockFireShieldAndTwoWavesToTheResult()
	{
		var gameplay = Started(1);
		Assert.True(RunTo(GameplayManager.EGameState.Tutorial), Logs);
		Assert.False(Manager<TutorialManager>.Instance.IsTutorialCompleted(ETutorial.BUMBLEBEE_LEVEL1));
		Assert.True(Host.RunUntil(() => gameplay.CurrentTutorialStep == 4 && Object.FindObjectOfType<FTUEEnemy>() != null, 1000), Logs);
		var drone = Object.FindObjectOfType<FTUEEnemy>();
		Assert.False(drone.GetComponent<Enemy>().canAttack);
		Assert.True(Host.RunUntil(() => HandMapTargetListener.instance.canLockOn, 300));
		// Locks on as the player's gaze would, which moves the tutorial to step 5.
		drone.GetComponent<LockInfo>().SetLocked();
		Assert.True(Host.RunUntil(() => gameplay.CurrentTutorialStep == 5, 300), Logs);
		// The shield voice asset is changed in place. Its subitems play in sequence, with a
		// second, 1 s clip added, so this voice runs longer than the half-second default.
		var shield = gameplay.PlayedVoices[Path("GameplayManager.opTutorialActivateShielPath")].Asset;
		shield.pickMode = AudioPickSubItemMode.Sequence;
		shield.subItems = new[] { shield.subItems[0], Voice("shield", 1f).subItems[0] };
		KillDrones();
		Assert.True(Host.RunUntil(() => gameplay.CurrentTutorialStep == 7 && PalmMapTargetListener.instance.canUseShield, 1000), Logs);
		// Runs 1.5 s on a worker task with a 60 s cap. A hang then fails the test with this
		// message instead of blocking it.
		Assert.True(System.Threading.Tasks.Task.Run(() => Host.RunSeconds(1.5f)).Wait(60000), "the shield step froze");
		See(PalmMap);
		Assert.True(Host.RunUntil(() => PalmMapTargetListener.instance.IsShieldActive, 100), Logs);
		Assert.True(KillUntil(() => gameplay.CurrentTutorialStep == 8), Logs);
		Assert.True(KillUntil(() => InGameUI.instance.IsResultScreenLoaded), Logs);
		Assert.True(Manager<TutorialManager>.Instance.IsTutorialCompleted(ETutorial.BUMBLEBEE_LEVEL1));
		Assert.Equal(2, Manager<GameManager>.Instance.CurrentLevel);
		// Waits up to 300 frames for the currency to reach exactly 100.
		Assert.True(Host.RunUntil(() => Manager<PlayerManager>.Instance.Curency == 100, 300), Logs);
	}

	// The voices heard (by name, in order) and the generals shown on the HUD while frames run until done.
	static (List<string> voices, List<GameplayManager.EGenerals> generals) Listen(Func<bool> done, int frames = 3000)
	{
		var voices = new List<string>();
		var generals = new List<GameplayManager.EGenerals>();
		Assert.True(Host.RunUntil(() =>
		{
			var playing = GameplayManager.Instance.CurrentAudioItem;
			// A name is added only when it differs from the last one recorded, so a voice playing
			// across many frames is recorded once.
			if (playing != null && playing.IsPlaying && voices.LastOrDefault() != playing.AudioItem.name) voices.Add(playing.AudioItem.name);
			var screen = Get<GeneralScreen>(HudScreen.instance, "currentShownGeneral");
			// The result is -1 when no general screen is current or no portrait is active.
			// Otherwise it is the index of the first active portrait.
			var portrait = screen == null ? -1 : Array.FindIndex(Get<GameObject[]>(screen, "portraits"), p => p.activeSelf);
			// Records the general only when the shown portrait changes and its screen is active.
			if (portrait >= 0 && screen.gameObject.activeSelf && (generals.Count == 0 || (int)generals.Last() != portrait)) generals.Add((GameplayManager.EGenerals)portrait);
			return done();
		}, frames), Logs);
		return (voices, generals);
	}

	[Fact]
	public void G3_StoryVoicesOfAnOptimusLevelPlayInTurnBeforeTheWaves()
	{
		var gameplay = Started(4);
		var (voices, generals) = Listen(() => gameplay.IsGameRunning);
		Assert.Equal(new[] { "opAllSystemsOnlinePath", "opStoryMomentPaths1", "decepticonStoryMomentPaths1", "optimusStoryMomentPaths2" },
			voices.SkipWhile(v => v.StartsWith("HudSetup")).Select(v => v.Substring("GameplayManager.".Length)));
		Assert.Equal(new[] { GameplayManager.EGenerals.OPTIMUS_PRIME, GameplayManager.EGenerals.LOCKDOWN }, generals);
		Assert.True(Object.FindObjectOfType<DefensePointDamageState>().gameObject.activeInHierarchy);
	}

	[Fact]
	public void G3_LevelVoicesPreloadAndPriorityRefusesLowerVoicesAndVoiceOverOffShowsOnlyQuotes()
	{
		var gameplay = Level(3);
		// A voice counts as loaded once its path is a key of PlayedVoices.
		bool Loaded(string field) => gameplay.PlayedVoices.ContainsKey(Path("GameplayManager." + field));
		Assert.True(Host.RunUntil(() => Loaded("opAutobotTransform"), 300), Logs);
		Assert.True(Loaded("optimusStoryMomentPaths1") && Loaded("beforeWave2VO3") && Loaded("opLevelProgressionFinishingPaths1"));
		Assert.False(Loaded("opTutorialOptimusPrimeMonologue") || Loaded("optimusStoryMomentPaths0") || Loaded("opStoryMomentPaths0"));
		AudioItem Load(string field)
		{
			var path = Path("GameplayManager." + field);
			Assert.True(Wait(gameplay.LoadVoice(path)), Logs);
			return gameplay.PlayedVoices[path].Asset;
		}
		AudioItem first = Load("opTokenNearbyPath"), second = Load("opStoneNearbyPath"), third = Load("opAutobotTransform");
		// Trace of the refusals: first at 1 plays; second at 4 is refused; replaying first is
		// refused; third at 1 stops first and plays. After 0.6 s the half-second third has ended,
		// so second at 4 is accepted.
		Assert.True(gameplay.PlayNewVoice(first, 1));
		Assert.False(gameplay.PlayNewVoice(second, 4));
		Assert.False(gameplay.PlayNewVoice(first, 1));
		Assert.Same(first, gameplay.CurrentAudioItem.AudioItem);
		Assert.True(gameplay.PlayNewVoice(third, 1));
		Assert.True(AudioManager.IsPlaying(third) && !AudioManager.IsPlaying(first));
		Host.RunSeconds(0.6f);
		Assert.True(gameplay.PlayNewVoice(second, 4));

		Manager<GameManager>.Instance.IsVoiceOverEnabled = false;
		// With voice-over off, a new voice is refused and nothing plays.
		Assert.False(gameplay.PlayNewVoice(first, 1));
		Assert.False(AudioManager.IsPlaying(first) || AudioManager.IsPlaying(second));
		var optimus = Get<GeneralScreen>(HudScreen.instance, "optimusPrimeScreen");
		gameplay.StartCoroutine(gameplay.PlayQuote(first, "Look at the token", 1));
		Assert.True(optimus.gameObject.activeSelf);
		Assert.Equal("Look at the token", Get<TMPro.TextMeshProUGUI>(optimus, "quoteText").text);
		// The quote hides after the half-second voice, so it is gone by 0.6 s.
		Host.RunSeconds(0.6f);
		Assert.False(optimus.gameObject.activeSelf);
	}

	static void Gaze(HeroVisionCore.Engine.Targetable.TargetableButton button, Func<bool> done)
	{
		// The cursor stays on the button until done holds, up to 300 frames, and then leaves.
		button.OnCursorIn();
		Assert.True(Host.RunUntil(done, 300), Logs);
		button.OnCursorOut();
	}

	[Fact]
	public void G4_WavesDoneWinTheLevelThenTheResultLeadsBackToTheLab()
	{
		var gameplay = Started(3, g => g.IsVoiceOverEnabled = false);
		Assert.True(RunTo(GameplayManager.EGameState.Running), Logs);
		var player = Manager<PlayerManager>.Instance;
		player.AddEnergy(20);
		Assert.True(KillUntil(() => InGameUI.instance.IsResultScreenLoaded), Logs);
		var result = Object.FindObjectOfType<ResultScreen>();
		Assert.True(Get<GameObject>(result, "missionComplete").activeSelf);
		Assert.Equal(4, Manager<GameManager>.Instance.CurrentLevel);
		Assert.True(Host.RunUntil(() => Get<bool>(result, "finished"), 600), Logs);
		Assert.Equal(0, player.Energy);
		// Checks both the currency total of 3 and the matching text on the result screen.
		Assert.Equal(1 + 2, player.Curency);
		Assert.Equal("3", Get<TMPro.TextMeshProUGUI>(result, "completeCurency").text);

		Gaze(Get<HeroVisionCore.Engine.Targetable.TargetableButton>(result, "buttonLab"), () => Object.FindObjectOfType<RemoveGogglePopup>() != null);
		Assert.False(InGameUI.instance.IsResultScreenLoaded);
		// A UIManager with no camera prefab, the transition screen resource and the "Empty" scene
		// are made available before the menu is loaded.
		Scene(Set(Host.Prefab<UI.UIManager>(), "cameraPrefab", null));
		Host.RegisterResource("UI/TransitionScreen/TransitionScreen", Host.Prefab("TransitionScreen", typeof(Canvas), typeof(CanvasGroup), typeof(TransitionScreen)));
		Host.RegisterScene("Empty", null);
		Input.SetMouseButton(0, true);
		Assert.True(Host.RunUntil(() => GameplayManager.Instance == null, 600), Logs);
		Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("BumblebeeMenuScene").isLoaded);
	}

	[Fact]
	public void G4_BasesLostFailTheLevelAndRestartsPlayItAgain()
	{
		var gameplay = Started(2, g => g.IsVoiceOverEnabled = false);
		Assert.True(RunTo(GameplayManager.EGameState.Running), Logs);
		var defence = Object.FindObjectOfType<Base>();
		// Removes all of the base's health in one hit, which should end the level as GameOver with
		// BasesDestroy set.
		defence.Hit(defence.HealthPoints, defence.transform.position);
		Assert.True(RunTo(GameplayManager.EGameState.GameOver, 300), Logs);
		Assert.True(gameplay.BasesDestroy);
		var result = Object.FindObjectOfType<ResultScreen>();
		Assert.True(Get<GameObject>(result, "missionFailed").activeSelf);
		Assert.Equal(2, Manager<GameManager>.Instance.CurrentLevel);
		Assert.Empty(EnemyManager.Instance.Enemies);

		Gaze(Get<HeroVisionCore.Engine.Targetable.TargetableButton>(result, "buttonRestart"), () => !InGameUI.instance.IsResultScreenLoaded);
		Assert.True(gameplay.HasRestart());
		Assert.True(RunTo(GameplayManager.EGameState.Running), Logs);
		// After the restart, the base is back at full health.
		Assert.Equal(defence.TotalHealhPoints, defence.HealthPoints);
		Assert.True(Host.RunUntil(() => EnemyManager.Instance.Enemies.Count > 0, 300), Logs);

		gameplay.Player.Hit(gameplay.Player.HealthPoints, gameplay.Player.transform);
		// A player death ends the game within 10 frames, and BasesDestroy stays false for this
		// cause.
		Assert.True(RunTo(GameplayManager.EGameState.GameOver, 10), Logs);
		Assert.False(gameplay.BasesDestroy);
		Gaze(Get<HeroVisionCore.Engine.Targetable.TargetableButton>(Object.FindObjectOfType<RestartScreen>(), "btnYes"), () => gameplay.GameState != GameplayManager.EGameState.GameOver);
		// After a restart the player's health equals the stored armor value.
		Assert.Equal(Manager<PlayerManager>.Instance.PlayerInformation.Armor, gameplay.Player.HealthPoints);
		Assert.True(RunTo(GameplayManager.EGameState.Running), Logs);
	}

	[Fact]
	public void G5_EndlessCountsDownScoresKillsByVolleyAndRampsUpEvery10s()
	{
		var gameplay = Started(3, g => { g.IsVoiceOverEnabled = false; g.IsEndlessMode = true; });
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<GameIntroductionScreen>() != null, 300), Logs);
		var intro = Object.FindObjectOfType<GameIntroductionScreen>();
		Assert.True(Get<GameObject>(intro, "endless").activeSelf);
		Assert.True(HudScreen.instance.levelContainer.activeSelf);
		// The countdown runs for 3 s, and the game must not be running during it.
		Host.RunSeconds(3f);
		Assert.False(gameplay.IsGameRunning);
		Assert.True(RunTo(GameplayManager.EGameState.Running, 100), Logs);
		Assert.False(HudScreen.instance.levelContainer.activeSelf);
		var start = Time.time;

		void Kill(int points)
		{
			Assert.True(Host.RunUntil(() => EnemyManager.Instance.Enemies.Count > 0, 300), Logs);
			var drone = EnemyManager.Instance.Enemies[0];
			drone.Hit(drone.HealthPoints, drone.transform.position);
			Assert.True(Host.RunUntil(() => gameplay.Points >= points, 60), Logs);
			Assert.Equal(points, gameplay.Points);
		}
		// Totals are cumulative: 20 after the first kill, then 50 (30 more), then 70 after
		// ResetVolley (20 more). A second kill within one volley earns more than the first, and
		// the reset brings the amount back down.
		Kill(10 + 10);
		Kill(20 + 20 + 10);
		gameplay.ResetVolley();
		Kill(50 + 10 + 10);

		// The live chunk is read from the spawner, so the values checked are the ones it changes
		// at run time.
		var chunk = Get<IEnemyWaveSpawner>(EnemyManager.Instance, "enemySpawner").CurrentChunk;
		Assert.Equal(3, chunk.MaxConcurentEnemies);
		// Runs until 10.2 s after Running began, just past the first ramp, which takes the limit
		// from 3 to 4. Another 10 s takes it to 5, with maxlevel at 2.
		Host.RunSeconds(start + 10.2f - Time.time);
		Assert.Equal(4, chunk.MaxConcurentEnemies);
		Host.RunSeconds(10f);
		Assert.Equal(5, chunk.MaxConcurentEnemies);
		Assert.Equal(2, Get<int>(chunk, "maxlevel"));

		gameplay.Player.Hit(gameplay.Player.HealthPoints, gameplay.Player.transform);
		// The result screen is checked right after the player's death, without running a frame.
		var result = Object.FindObjectOfType<ResultScreen>();
		Assert.True(Get<GameObject>(result, "missionOver").activeSelf);
		Assert.Equal("70", Get<TMPro.TextMeshProUGUI>(result, "score").text);
		Assert.Equal(70, Manager<GameManager>.Instance.HighScore);
		Gaze(Get<HeroVisionCore.Engine.Targetable.TargetableButton>(result, "buttonRestartEndless"), () => !InGameUI.instance.IsResultScreenLoaded);
		Assert.True(RunTo(GameplayManager.EGameState.Running, 600), Logs);
		Assert.Equal(0, gameplay.Points);
		Assert.True(Host.RunUntil(() => EnemyManager.Instance.Enemies.Count > 0, 300), Logs);
		// The restart sets the chunk's limit back to 3.
		Assert.Equal(3, chunk.MaxConcurentEnemies);
	}

	[Fact]
	public void G20_HudShowsHealthCurrencyEnergyTimersDotsAndPointsToOffscreenDrones()
	{
		var gameplay = Level(2, g => g.IsVoiceOverEnabled = false);
		// FindObjectOfType with true also finds inactive objects, because the dots are hidden
		// until the gauntlet scan shows them.
		var dots = Object.FindObjectOfType<DotsAnimation>(true);
		Assert.True(Host.RunUntil(() => dots.isActiveAndEnabled, 300), Logs);
		var dotsText = Get<TMPro.TextMeshProUGUI>(dots, "dotsText");
		var seen = new List<string>();
		// Records each change of the text until five are seen or 100 frames pass. The outcome is
		// not asserted here.
		Host.RunUntil(() => { if (seen.LastOrDefault() != dotsText.text) seen.Add(dotsText.text); return seen.Count == 5; }, 100);
		// Starts from the first empty text and expects one full cycle: empty, one, two and three
		// dots, then empty again.
		Assert.Equal(new[] { "", ".", "..", "...", "" }, seen.Skip(seen.IndexOf("")).Take(5));

		See(HandMap);
		Assert.True(RunTo(GameplayManager.EGameState.ScanSetupMarker), Logs);
		See(0);
		Assert.True(RunTo(GameplayManager.EGameState.Running), Logs);
		var hud = (BumblebeeHud)HudScreen.instance;
		Assert.True(Get<GameObject>(hud, "uiWrapperHud").activeSelf);
		Assert.True(hud.levelContainer.activeSelf);

		gameplay.Player.Hit(10, gameplay.Player.transform);
		Assert.Equal("90%", Get<TMPro.TextMeshProUGUI>(hud, "percentText").text);
		Manager<PlayerManager>.Instance.AddCurency(7);
		Assert.Equal("7", Get<TMPro.TextMeshProUGUI>(hud, "curencyText").text);
		Manager<PlayerManager>.Instance.AddEnergy(10);
		Assert.Equal(0.5f, Get<UnityEngine.UI.Image>(hud, "energyFill").fillAmount);
		hud.ShowDamageTimer(2f);
		Host.RunSeconds(1f);
		// One second of a 2 s timer leaves the fill near half, checked within 0.45 to 0.55.
		Assert.InRange(Get<UnityEngine.UI.Image>(hud, "fillDoubleDamageTimer").fillAmount, 0.45f, 0.55f);

		var indicator = Object.FindObjectOfType<EnemyIndicator>(true);
		var arrow = Get<RectTransform>(indicator, "arrowTransform").gameObject;
		Assert.True(Host.RunUntil(() => EnemyManager.Instance.Enemies.Count > 0, 300), Logs);
		var drone = EnemyManager.Instance.Enemies[0];
		// The drone's tween is paused so that the positions set below hold for the next frame.
		drone.PauseTween(true);
		drone.transform.position = gameplay.Player.transform.position + new Vector3(0, 0, 5);
		Host.Step();
		// A drone 5 units ahead along z hides the arrow.
		Assert.False(arrow.activeSelf);
		drone.transform.position = gameplay.Player.transform.position + new Vector3(5, 0, 0);
		Host.Step();
		Assert.True(arrow.activeSelf);
		// A drone 5 units along x shows the arrow, and the indicator turns to 270° about z,
		// compared to one decimal place.
		Assert.Equal(270f, indicator.transform.localEulerAngles.z, 1);
	}
}
