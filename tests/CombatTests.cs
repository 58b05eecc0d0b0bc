// Combat jobs G6-G12, G16-G18: waves, enemy AI, gaze, lock-on, gauntlet fire, timed fire, power-ups, player, pickups, progress.
// The level scene is built in code from blank placeholder prefabs; its content (drone, missiles, gauntlet, tokens, pickups) and
// HeroCore's configs are published as bundles and read through AssetBundleManager, as the game reads them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Audio;
using Gameplay;
using Gameplay.Powerup;
using HeroVisionCore.Engine.Achievement;
using HeroVisionCore.Engine.Core;
using HeroVisionCore.Engine.Enemy;
using HeroVisionCore.Engine.PowerUp;
using Managers;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

/// <summary>
/// Each test builds one level: the constructor prepares drone, gauntlet, power-up and pickup
/// prefabs in fields, a test adjusts them, and Level publishes them as bundles, loads them through
/// AssetBundleManager and HeroCore, and builds the scene; Dispose fails the test if any script
/// logged an exception.
/// </summary>
public class CombatTests : EngineTest
{
	/// <summary>
	/// DeclaredOnly lets Part see each class's own fields once as it walks up the hierarchy, and
	/// NonPublic reaches private serialized fields.
	/// </summary>
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// Wires a prefab's field to value in place of its placeholder.
	static void Put(Component c, string name, object value)
	{
		// The old value is destroyed only when it is a GameObject, or a component on one, that is
		// a direct child of c, which is where Part puts its blank parts; anything else is left
		// alive and merely unassigned.
		var old = Field(c, name).GetValue(c) as Object;
		var go = old is Component p ? p.gameObject : old as GameObject;
		if (go != null && go.transform.parent == c.transform) Object.DestroyImmediate(go);
		Set(c, name, value);
	}

	// A prefab of T with blank placeholders, the game's own components among them with theirs (an abstract type gets its
	// first concrete one); no sounds, no effects.
	static T Part<T>(string name = null) where T : Component
	{
		// Walks the component's class and its base classes until it reaches a type from the
		// assembly that defines UnityEngine.Object, so fields declared by Unity's own classes are
		// never touched.
		var c = Host.Prefab<T>(name);
		for (var t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			foreach (var f in t.GetFields(All))
			{
				Type type;
				// Sound and effect definitions are cleared so that no audio or effect plays.
				if (f.FieldType == typeof(AudioItem) || f.FieldType == typeof(FX.FXDefinition)) { f.SetValue(c, null); continue; }
				// An empty abstract component field marked SerializeField is filled with the first
				// non-abstract type in the game's assembly (the one defining VRButton) that can be
				// assigned to it.
				if (f.GetValue(c) == null && f.FieldType.IsAbstract && typeof(Component).IsAssignableFrom(f.FieldType) && f.IsDefined(typeof(SerializeField)))
					type = typeof(VRButton).Assembly.GetTypes().First(x => !x.IsAbstract && f.FieldType.IsAssignableFrom(x));
				else if (f.GetValue(c) is Component p && p.GetType().Assembly != typeof(Object).Assembly && p.transform.parent == c.transform)
				{
					// A field that already holds a game component on a direct child is rebuilt:
					// its type is kept and the old child destroyed, so the new part gets blank
					// parts of its own.
					type = p.GetType();
					Object.DestroyImmediate(p.gameObject);
				}
				else continue;
				// Part is called recursively through reflection because the type is known only at
				// run time; the field name becomes the child's name.
				var part = (Component)typeof(CombatTests).GetMethod(nameof(Part), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(type).Invoke(null, new object[] { f.Name });
				part.transform.SetParent(c.transform, false);
				f.SetValue(c, part);
				// A HealthBar gets a Canvas added to its object.
				if (part is HealthBar) part.gameObject.AddComponent<Canvas>();
			}
		return c;
	}

	// Blank children of a prefab.
	static T[] Many<T>(int n, Transform parent) where T : Component => Enumerable.Range(0, n).Select(i =>
	{
		// Children are named after the type plus an index, so Many<Animator>(8, t) gives Animator0
		// to Animator7; a Transform needs no added component, since every GameObject has one.
		var g = Host.Prefab(typeof(T).Name + i, typeof(T) == typeof(Transform) ? new Type[0] : new[] { typeof(T) });
		g.transform.SetParent(parent, false);
		return g.GetComponent<T>();
	}).ToArray();

	/// <summary>
	/// The position is local, so it moves with the prefab's instance: under a base placed at
	/// (0,0,5) with no rotation, a point at (1,0,-1) ends up at (1,0,4).
	/// </summary>
	static Waypoint Point(Transform parent, Vector3 local)
	{
		var w = Many<Waypoint>(1, parent)[0];
		w.transform.localPosition = local;
		return w;
	}

	static AssetPath Props(string name) => new AssetPath(name, "props");

	/// <summary>
	/// A fresh temp folder for each test instance holds the level's bundles; Dispose deletes it.
	/// </summary>
	readonly string served = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "HeroVisionTests", "combat-" + Guid.NewGuid().ToString("N"))).FullName;

	// Each level ran without an exception in any script.
	public override void Dispose()
	{
		// Logs are copied before base.Dispose runs, and the folder is deleted before the
		// assertion, so a failing check still removes it.
		var logs = Host.Logs.ToList();
		base.Dispose();
		Directory.Delete(served, true);
		Assert.False(logs.Any(l => l.StartsWith("Exception")), string.Join("\n", logs));
	}

	// The level's content, which a test tunes before Level() publishes it (made here: the engine is reset before this runs).
	readonly Enemy drone;
	readonly EnemyTemplateLevel stats;
	/// <summary>
	/// Each entry is one wave chunk spawning that many drones; the default is one chunk of one
	/// drone, and tests add or overwrite entries before calling Level.
	/// </summary>
	readonly List<int> chunks = new List<int> { 1 };
	/// <summary>
	/// Keyed by power-up id so that tests can set isActivatable on chosen power-ups before calling
	/// Level.
	/// </summary>
	readonly Dictionary<string, PowerUpTemplate> powers = new Dictionary<string, PowerUpTemplate>();
	/// <summary>
	/// Everything in this list goes into the "props" bundle when Level publishes.
	/// </summary>
	readonly List<Object> props = new List<Object>();

	public CombatTests()
	{
		// The drone: targetable, lockable, shoots pooled lasers, waits idle unless told otherwise, drops 2 shards and 1 energy.
		drone = Part<Enemy>("drone");
		// hitDamage 10 is why a player or base at 100 drops to 90 after one shot in the G7 tests;
		// tests override speed and hitPoint on this object.
		stats = Json<EnemyTemplateLevel>("{\"prefab\":{\"assetBundle\":\"props\",\"assetName\":\"drone\"},\"hitPoint\":20,\"speed\":25,\"fireRate\":0.5,\"hitDamage\":10}");
		var laser = Part<LaserProjectile>("laser");
		Set(laser, "timeToPlayer", 0.5f);
		// The same box collider serves as the lock collider and as the drone's own collider, which
		// G9 expects to be disabled once the drone is locked.
		var box = drone.gameObject.AddComponent<BoxCollider>();
		drone.gameObject.AddComponent<TargetableEnemy>();
		Many<MeshRenderer>(1, drone.transform);
		var lockInfo = drone.gameObject.AddComponent<LockInfo>();
		Set(lockInfo, "collider", box);
		Set(lockInfo, "targetLocked", new GameObjectRef());
		// The lock marker is a prefab carrying TargetLock; G9 finds it among the locked enemy's
		// children.
		Set(Get<GameObjectRef>(lockInfo, "targetLocked"), "reference", Host.Prefab("lock", typeof(TargetLock)));
		// Put destroys the blank parts that Part made for these fields and wires the drone's own
		// components in their place.
		Put(drone, "lockInfo", lockInfo);
		Put(drone, "collider", box);
		Set(drone, "laserMissile", new GameObjectRef());
		Set(Get<GameObjectRef>(drone, "laserMissile"), "reference", laser.gameObject);
		Set(drone, "healthPointsTotal", 20);
		// With a drop chance of 0 the drone drops nothing by chance; min equals max, so whenever
		// it drops, the counts are exactly 2 shards and 1 energy.
		Set(drone, "chanceForAnItem", 0f);
		Plan(drone, Enemy.ProbabilityType.WAIT_IDLE);
		Set(drone, "curencySpawn", new SpawnItem { min = 2, max = 2, type = ItemsSpawnManager.SpawnItemsType.CURENCY });
		Set(drone, "energySpawn", new SpawnItem { min = 1, max = 1, type = ItemsSpawnManager.SpawnItemsType.ENERGY });

		// The gauntlet and its missiles.
		var missile = Part<MissileProjectile>("missile");
		missile.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		Set(missile, "projectileSpeed", 20f);
		var gun = Part<BumblebeeGun>("gun");
		// The gun's missiles come from the "missile" prefab in the props bundle, and loading them
		// is one of the things Level waits for.
		Set(gun, "projectileRepresentation", Props("missile"));
		Set(gun, "animators", Many<Animator>(8, gun.transform));
		Set(gun, "pathStartPoint", Many<Transform>(2, gun.transform));
		// Each of the six renderers gets its own new material.
		foreach (var r in new[] { gun.gunMaterialGo, gun.allSparkMaterialGo, gun.beamMaterialGo, gun.energonMaterialGo, gun.rolePlaySwordMaterialGo, gun.superMaterialGo })
			r.sharedMaterial = new Material(Shader.Find("gun"));

		// Power-ups, none activatable until a test says so: tokens in group 1, weapon stones in group 2.
		foreach (var (type, id) in new[] { (typeof(DamageMultiplierPowerUp), "doubledamage0"), (typeof(FixArmorPowerUp), "fixarmor0"), (typeof(Auto), "auto0"),
			(typeof(Super), "super0"), (typeof(AllSpark), "allSpark0"), (typeof(Energon), "energon0"), (typeof(Beam), "beam0"), (typeof(Black), "black0") })
		{
			var power = (PowerUpTemplate)ScriptableObject.CreateInstance(type);
			// A type whose name parses as a WeaponType, ignoring case, is a weapon stone, e.g.
			// Auto gives AUTO; for the other types TryParse fails and kind is left at the enum's
			// default value.
			bool weapon = Enum.TryParse(type.Name, true, out WeaponType kind);
			// Weapon stones go to group 2 and show the "stone" prefab, the others go to group 1
			// with "token"; effectTime 2 is why G12 expects effects to end after a little over 2
			// seconds.
			JsonUtility.FromJsonOverwrite("{\"groupId\":{\"hash\":" + (weapon ? 2 : 1) + "},\"inGameRepresentation\":{\"assetBundle\":\"props\",\"assetName\":\"" + (weapon ? "stone" : "token") +
				"\"},\"effectTime\":2,\"despawnTime\":10,\"spawnPercent\":1,\"startingPercent\":1,\"multiplier\":2,\"type\":" + (int)kind + "}", power);
			Set(power, "powerUpId", new PowerUpId(id));
			powers[id] = power;
		}
		// Two pickup prefabs, token and stone, each needing one second of gaze and a box collider
		// for the gaze to hit.
		foreach (var weapon in new[] { false, true })
		{
			var token = Part<InGamePowerUp>(weapon ? "stone" : "token");
			Set(token, "timeToAction", 1f);
			Set(token, "isWeapon", weapon);
			token.gameObject.AddComponent<BoxCollider>();
			props.Add(token.gameObject);
		}

		var voice = ScriptableObject.CreateInstance<AudioItem>();
		voice.name = "voice";
		// One second of silence: 44100 samples, mono, at 44100 Hz.
		voice.subItems = new[] { new AudioSubItem { audioClip = AudioClip.Create("voice", 44100, 1, 44100, false) } };
		// "defense" is the model that the base's defense points load, and "curency" serves both
		// shard pickup sizes.
		props.AddRange(new Object[] { voice, drone.gameObject, missile.gameObject, gun.gameObject, Host.Prefab("defense", typeof(MeshRenderer)), Part<Curency>("curency").gameObject, Part<Energy>("energy").gameObject });
	}

	/// <summary>
	/// A single entry with probability 1, so the drone always picks that action.
	/// </summary>
	static void Plan(Enemy prefab, Enemy.ProbabilityType action) =>
		Set(prefab, "probabilityInfo", new List<ProbabilityInfo> { new ProbabilityInfo { probability = 1, type = action } });

	GameManager game;
	GameplayManager gm;
	Camera cam;
	Player player;
	Base defense;

	// Level 1 of the slot the player chose: HeroCore and the managers of the menus, then the game scene, running.
	void Level()
	{
		// Waves: each wave order (level L plays order L + 2) holds the chunks of the test, the drone spawning at spawn points.
		var waveChunks = chunks.Select(n =>
		{
			// Spawns every 0.5 s with at most five enemies out at once.
			var c = Json<EnemyWaveChunk>("{\"spawnInterval\":0.5,\"maxConcurentEnemies\":5}");
			// The wave info is held as object so that the reflective writes land on one boxed
			// instance, which matters if the type is a struct.
			var info = (object)new EnemyWaveInfo();
			Set(info, "enemyId", new EnemyId("drone"));
			Set(info, "spawnCount", n);
			Set(c, "enemiesInfo", new[] { (EnemyWaveInfo)info });
			return (BaseEnemyWaveChunk)c;
		}).ToArray();
		var template = ScriptableObject.CreateInstance<EnemyTemplate>();
		Set(template, "enemyId", new EnemyId("drone"));
		Set(template, "levels", new[] { stats });
		Set(template, "positionner", ScriptableObject.CreateInstance<EnemyPositionner>());
		var enemies = ScriptableObject.CreateInstance<EnemyModuleConfig>();
		enemies.name = "enemies";
		Set(enemies, "enemies", new[] { template });
		// Thirteen waves, wave0 to wave12, share the same chunks, so whichever wave order the
		// level plays, it gets the test's chunks.
		Set(enemies, "wave", Enumerable.Range(0, 13).Select(i =>
		{
			var w = ScriptableObject.CreateInstance<EnemyWave>();
			Set(w, "waveId", new EnemyWaveId("wave" + i));
			Set(w, "waveChunks", waveChunks);
			return w;
		}).ToArray());
		var powerUps = ScriptableObject.CreateInstance(typeof(PowerUpTemplate).Assembly.GetType("HeroVisionCore.Engine.PowerUp.PowerUpConfig"));
		powerUps.name = "powerups";
		Set(powerUps, "database", powers.Values.ToArray());
		// Group 1 holds tokens; group 2 is a weapon group with at most one stone spawned at a
		// time, which is why Token finds a single stone in G12.
		Set(powerUps, "powerUpGroups", new[] { Json<PowerUpGroup>("{\"groupId\":{\"hash\":1}}"), Json<WeaponPowerUpGroup>("{\"groupId\":{\"hash\":2},\"maxSpawnedPowerUp\":1}") });
		Set(powerUps, "spawnCheckInterval", 0.5f);
		// The asset names "powerups" and "enemies" set above must match the names in the
		// HeroCoreConfig JSON below.
		BundleServer.Publish(served, ("core", new Object[] { powerUps, enemies }), ("props", props.ToArray()));
		var bundles = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
		var config = Json<HeroCoreConfig>("{\"powerUpConfig\":{\"assetBundle\":\"core\",\"assetName\":\"powerups\"},\"enemyConfig\":{\"assetBundle\":\"core\",\"assetName\":\"enemies\"},\"progressionConfig\":{\"maxProgressionCount\":3}}");
		bundles.StartCoroutine(Launch());
		IEnumerator Launch()
		{
			// The manager reads bundles from the served folder through a file URL, with the
			// versioning data for game version "1.0" loaded from the same folder.
			yield return bundles.Init(new ServerUrl("file:///" + served), VersionData.LoadLocal(new DirectoryInfo(served), "1.0"));
			yield return HeroCore.Init(config, bundles);
		}
		// HeroCore counts as ready once its enemy module exists, which must happen within 100
		// frames.
		Assert.True(Host.RunUntil(() => HeroCore.EnemyModule != null, 100), string.Join("\n", Host.Logs));

		Host.RegisterScene("BumblebeeMenuScene", null);
		game = Object.Instantiate(Part<GameManager>());
		// These managers need no setup, so each is a bare GameObject carrying only that component.
		foreach (var t in new[] { typeof(TimeManager), typeof(AudioManager), typeof(HeroAudioManager), typeof(AnalyticManager), typeof(WeaponManager), typeof(BaseManager), typeof(TutorialManager) })
			new GameObject(t.Name, t);
		Object.Instantiate(Part<PlayerManager>());
		var achievements = Part<AchievementManager>();
		// Twenty achievements, each expecting 99, so a single kill or activation in a test shows
		// as progress 1 without completing any achievement.
		JsonUtility.FromJsonOverwrite("{\"playerAchievements\":[" + string.Join(",", Enumerable.Repeat("{\"totalExpected\":99}", 20)) + "]}", Get<AchievementsListTemplate>(achievements, "achievementsListtemplate"));
		Object.Instantiate(achievements);
		// One frame runs before the global data is loaded.
		Host.Step();
		game.LoadGlobalData();
		game.OnProgressionSelected(HeroCore.ProgressionModule.AllProgressionIds[0], 1);

		// The game scene: camera, gaze, HUD, player, reticle, gameplay, gauntlet and palm listeners (with targeting),
		// power-ups, pickups, enemies, one base 5 m ahead, in-game UI.
		cam = new GameObject("MonoCamera").AddComponent<Camera>();
		new GameObject("Zappar").AddComponent<ZapparManager>().monoCamera = cam.gameObject;
		new GameObject("Pooler").AddComponent<ObjectPooler>();
		var vr = Part<VRUIManager>();
		Put(vr, "eventCamera", cam);
		Object.Instantiate(vr);
		var hud = Part<BumblebeeHud>();
		// The dictionary is created from the field's own type, with a non-public constructor
		// allowed, and gets an entry for every WeaponType, so the HUD finds blank images and a
		// line for any weapon.
		var items = (IDictionary)Activator.CreateInstance(Field(hud, "weapomItemsByType").FieldType, true);
		foreach (WeaponType w in Enum.GetValues(typeof(WeaponType)))
			items[w] = new BumblebeeHud.WeaponItems { stonesBackground = Many<Image>(1, hud.transform)[0], stonesFill = Many<Image>(1, hud.transform)[0], line = Many<RectTransform>(1, hud.transform)[0] };
		Set(hud, "weapomItemsByType", items);
		Object.Instantiate(hud);
		var playerPrefab = Part<Player>("Player");
		Set(playerPrefab, "healthPointsTotal", 100);
		player = Object.Instantiate(playerPrefab);
		var reticle = Part<Reticle>();
		// Three missile indicators and three loaders; after one lock, G9 expects the first
		// indicator to be active.
		Set(reticle, "missileActive", Many<Transform>(3, reticle.transform).Select(t => t.gameObject).ToArray());
		Set(reticle, "reticleLoader", Many<Image>(3, reticle.transform));
		var reticleObject = Object.Instantiate(reticle).gameObject;
		var gmPrefab = Part<GameplayManager>();
		Put(gmPrefab, "player", player);
		Put(gmPrefab, "reticle", reticleObject);
		// Every AssetPath[] field of GameplayManager gets twelve default paths in place of the
		// prefab's values.
		foreach (var f in typeof(GameplayManager).GetFields(All).Where(f => f.FieldType == typeof(AssetPath[])))
			f.SetValue(gmPrefab, new AssetPath[12]);
		Set(gmPrefab, "opTokenNearbyPath", Props("voice"));
		gm = Object.Instantiate(gmPrefab);
		var hand = Part<HandMapTargetListener>("Gauntlet");
		// hand and handControl are left null; the gun is built from handRepresentation "gun" once
		// the gauntlet is scanned, which Level waits for.
		Put(hand, "hand", null);
		Put(hand, "handControl", null);
		Put(hand, "GameCamera", cam);
		Put(hand, "cameraHand", cam);
		Set(hand, "handRepresentation", Props("gun"));
		// Targeting sits on the gauntlet's object and uses the scene's reticle; trackingTime 0.5
		// is the gaze time before a lock.
		var targeting = hand.gameObject.AddComponent<Targeting>();
		Set(targeting, "reticle", reticleObject.GetComponent<Reticle>());
		Set(targeting, "trackingTime", 0.5f);
		var palm = Part<PalmMapTargetListener>("Palm");
		// The palm answers marker 1 (see G16), while Gauntlet reports marker 0; the gauntlet
		// itself is instantiated here, as the palm's handMap.
		palm.mapIdentifier = 1;
		Put(palm, "handMap", Object.Instantiate(hand));
		Object.Instantiate(palm);
		var powerUpManager = Part<PowerupManager>();
		// Tokens and stones appear at (0,0,3), which G12 checks.
		Get<SpawnPoint>(powerUpManager, "powerUpSpawnPoint").transform.position = new Vector3(0, 0, 3);
		Object.Instantiate(powerUpManager);
		var pickups = Part<ItemsSpawnManager>();
		Set(pickups, "energyAsset", Props("energy"));
		Set(pickups, "curencyAsset", Props("curency"));
		// Both shard sizes use the same "curency" prefab.
		Set(pickups, "curencyLargeAsset", Props("curency"));
		Object.Instantiate(pickups);
		var enemyManager = Part<EnemyManager>();
		// The manager prefab sits at the origin, so drones spawn at (0,2,10), which G6 checks, and
		// the mid point lies at (0,1,6).
		Set(enemyManager, "spawnpoints", new List<Waypoint> { Point(enemyManager.transform, new Vector3(0, 2, 10)) });
		Get<Waypoint>(enemyManager, "midPoint").transform.position = new Vector3(0, 1, 6);
		Object.Instantiate(enemyManager);
		var basePrefab = Part<Base>("Base");
		Set(basePrefab, "healthPointsTotal", 100);
		// With the base at (0,0,5), its waypoints end up at (1,0,4) and (-1,0,4) and its attack
		// waypoint at (0,1,3).
		Set(basePrefab, "waypoints", new List<Waypoint> { Point(basePrefab.transform, new Vector3(1, 0, -1)), Point(basePrefab.transform, new Vector3(-1, 0, -1)) });
		Set(basePrefab, "attackWaypoints", new List<Waypoint> { Point(basePrefab.transform, new Vector3(0, 1, -2)) });
		// Eleven defense point levels, each with one defense point of 100 HP built from the
		// "defense" prefab.
		Set(Get<DefensePointLevel>(basePrefab, "defensePointLevel"), "levels", Enumerable.Range(0, 11).Select(i =>
		{
			var l = ScriptableObject.CreateInstance<DefensePointTemplateLevel>();
			Set(l, "defensePoints", new[] { Json<DefensePointInfo>("{\"hitPoint\":100,\"prefab\":{\"assetBundle\":\"props\",\"assetName\":\"defense\"}}") });
			return l;
		}).ToArray());
		defense = Object.Instantiate(basePrefab, new Vector3(0, 0, 5), Quaternion.identity);
		Object.Instantiate(Part<InGameUI>());
		Host.Step();
		// A frame runs before the base is activated.
		defense.ActivateBase();

		// The level waits for the gauntlet scan; then it runs (state and flags as GameplayManager's DelayWelcome and RunningGame set them).
		Assert.True(Host.RunUntil(() => gm.GameState == GameplayManager.EGameState.ScanSetupGauntlet, 30), string.Join("\n", Host.Logs));
		// Once the scan state has been reached, within 30 frames, the state and flags are set
		// directly.
		gm.GameState = GameplayManager.EGameState.Running;
		gm.SetReticleActive(true);
		HandMapTargetListener.instance.canUseHand = true;
		HandMapTargetListener.instance.canLockOn = true;
		PalmMapTargetListener.instance.canUseShield = true;
		// The gauntlet was scanned: its hand is made (content loaded), then lowered out of sight.
		Assert.True(Host.RunUntil(() =>
		{
			// The gauntlet is raised every frame, with no extra time, until its gun exists, the
			// gun's projectile asset has loaded and the pickup manager holds three item requests,
			// all within 300 frames.
			Gauntlet(true, 0);
			var gun = HandMapTargetListener.instance.HandControl;
			return gun != null && Get<IAssetRequest<GameObject>>(gun, "projectileAssetRequest")?.Asset != null && Get<IDictionary>(ItemsSpawnManager.Instance, "itemsAssetRequestIndex").Count == 3;
		}, 300), string.Join("\n", Host.Logs));
		// The gauntlet is lowered for 1.2 seconds, so tests start with it out of sight; G10 checks
		// that its weapon object stays hidden until it is raised.
		Gauntlet(false, 1.2f);
	}

	// The gauntlet's marker seen (raised) or lost (lowered) by the camera, then frames.
	void Gauntlet(bool raised, float seconds = 0.2f)
	{
		// Marker 0 is reported at a fixed pose, then the given number of seconds runs.
		ZapparManager.Instance.ReportMarker(0, new Vector3(0.2f, -0.2f, 0.4f), Quaternion.identity, raised);
		Host.RunSeconds(seconds);
	}

	// Frames with the camera kept on the target until the condition holds.
	bool Gaze(Transform target, Func<bool> until, int frames = 100) =>
		Host.RunUntil(() => { if (target != null) cam.transform.LookAt(target); return until(); }, frames);

	/// <summary>
	/// The live list; Spawned returns a copy of it.
	/// </summary>
	List<Enemy> Enemies => EnemyManager.Instance.Enemies;

	// Runs frames until the wave has n enemies out.
	List<Enemy> Spawned(int n)
	{
		// Waits for exactly n enemies, up to 300 frames, then runs one more frame and returns a
		// copy, so later deaths leave the returned list unchanged.
		Assert.True(Host.RunUntil(() => Enemies.Count == n, 300), string.Join("\n", Host.Logs));
		Host.Step();
		return Enemies.ToList();
	}

	[Fact]
	public void G6_LevelWavesSpawnEnemiesThatFlyToTheBases()
	{
		// The chunks become 1 then 2: one drone first, then two more once it is gone.
		chunks.Add(2);
		Level();
		int done = 0;
		EnemyManager.Instance.OnLevelWavesDone += () => done++;
		EnemyManager.Instance.StartLevelSpawn();
		var first = Spawned(1)[0];
		var start = Vector3.Distance(first.transform.position, defense.transform.position);
		Host.RunSeconds(2);
		// Two seconds of flight bring the first drone more than 1 m closer to the base.
		Assert.True(Vector3.Distance(first.transform.position, defense.transform.position) < start - 1);
		// 100 damage against 20 HP kills it.
		first.Hit(100, first.transform.position);
		var second = Spawned(2);
		// By Unity's null check, the killed drone's object has been destroyed by the time the next
		// chunk is out.
		Assert.True(first == null);
		Assert.All(second, e => Assert.True(Vector3.Distance(e.transform.position, new Vector3(0, 2, 10)) < 1));
		// The waves-done event fires only after the last drone is killed, and then only once.
		Assert.Equal(0, done);
		foreach (var e in second) e.Hit(100, e.transform.position);
		Assert.True(Host.RunUntil(() => done == 1, 100));
		Assert.Empty(Enemies);
	}

	[Fact]
	public void G7_EnemyFliesInShootsThePlayerAndDiesCountingTheKill()
	{
		Plan(drone, Enemy.ProbabilityType.ATTACK_PLAYER);
		// At speed 250 the drone reaches its attack position quickly.
		Set(stats, "speed", 250f);
		Level();
		EnemyManager.Instance.StartLevelSpawn();
		var enemy = Spawned(1)[0];
		Host.Step();
		EnemyManager.Instance.PauseTween(true); // the game pauses: the drone holds its place on its path
		var held = enemy.transform.position;
		Host.RunSeconds(0.5f);
		Assert.Equal(held, enemy.transform.position);
		EnemyManager.Instance.PauseTween(false);
		bool destroyed = false;
		enemy.onDestroyed += () => destroyed = true;
		Assert.True(Host.RunUntil(() => player.HealthPoints < 100, 600), string.Join("\n", Host.Logs));
		// One shot of hitDamage 10.
		Assert.Equal(90, player.HealthPoints);
		// With 20 HP, the first 15 leaves the drone alive at 5 and the second kills it; it leaves
		// the live list at once, while its object is destroyed over the next frames.
		enemy.Hit(15, enemy.transform.position);
		Assert.False(enemy.IsDeath);
		enemy.Hit(15, enemy.transform.position);
		Assert.Empty(Enemies);
		Assert.True(Host.RunUntil(() => enemy == null, 60));
		Assert.True(destroyed);
		Assert.Equal(1, EnemyManager.Instance.EnemysKillThisLevel);
		// Achievement 6 is the one that counts the kill.
		Assert.Equal(1, AchievementManager.Instance.AchievementsList.PlayerAchivements[6].Progression);
	}

	[Fact]
	public void G7_EnemyToldToAttackTheBaseShootsIt()
	{
		Plan(drone, Enemy.ProbabilityType.ATTACK_BASE);
		Set(stats, "speed", 250f);
		Level();
		EnemyManager.Instance.StartLevelSpawn();
		Spawned(1);
		Assert.True(Host.RunUntil(() => defense.HealthPoints < 100, 300), string.Join("\n", Host.Logs));
		Assert.Equal(90, defense.HealthPoints);
		// The player is untouched.
		Assert.Equal(100, player.HealthPoints);
	}

	[Fact]
	public void G8_GazeDwellFiresAVRButtonOnce()
	{
		Level();
		var prefab = Part<VRButton>();
		Set(prefab, "timeToAction", 1f);
		prefab.gameObject.AddComponent<BoxCollider>();
		// At (0,0,2) the button is straight ahead of the camera, which starts out looking along
		// +z.
		var button = Object.Instantiate(prefab, new Vector3(0, 0, 2), Quaternion.identity);
		var fill = Get<Image>(button, "fillImage");
		int done = 0;
		button.OnDone += () => done++;
		Host.RunSeconds(0.6f);
		// timeToAction is 1, so 0.6 s of gaze fills about 0.6.
		Assert.InRange(fill.fillAmount, 0.5f, 0.7f);
		cam.transform.rotation = Quaternion.Euler(0, 90, 0);
		Host.RunSeconds(0.2f);
		// Looking away for 0.2 s drains the fill to between 0.1 and 0.3.
		Assert.InRange(fill.fillAmount, 0.1f, 0.3f);
		cam.transform.rotation = Quaternion.identity;
		Host.RunSeconds(1f);
		// One more second of gaze completes the button once, and two further seconds do not fire
		// it again.
		Assert.Equal(1, done);
		Host.RunSeconds(2f);
		Assert.Equal(1, done);
	}

	[Fact]
	public void G8_BeamHitsWhatTheCursorIsOn()
	{
		Set(stats, "speed", 1f);
		Level();
		EnemyManager.Instance.StartLevelSpawn();
		var enemy = Spawned(1)[0];
		// Lock-on is off, so gazing at the drone only aims the beam.
		HandMapTargetListener.instance.canLockOn = false;
		Gaze(enemy.transform, () => false, 5);
		HandMapTargetListener.instance.ChangeWeapon(WeaponType.BEAM);
		// At speed 1 the drone barely moves while the beam, aimed by the gaze, kills it within 40
		// frames.
		Assert.True(Gaze(enemy.transform, () => enemy.IsDeath, 40), string.Join("\n", Host.Logs));
		Assert.True(gm.BeamActivated);
		Assert.True(Get<GameObject>(HudScreen.instance, "beamLeft").activeSelf);
		Assert.Equal(WeaponType.BEAM, HandMapTargetListener.instance.HandControl.Current);
	}

	// The beam switched on while the player looks at one of his own bases leaves it be.
	[Fact]
	public void G8_BeamSparesThePlayersOwnBase()
	{
		Level();
		// The base at (0,0,5) sits straight ahead, and the collider lets the gaze hit it.
		defense.gameObject.AddComponent<BoxCollider>();
		int hits = 0;
		defense.OnHit += () => hits++;
		HandMapTargetListener.instance.ChangeWeapon(WeaponType.BEAM);
		Host.RunSeconds(3);
		Assert.True(gm.BeamActivated);
		// Three seconds of beam land no hit on the base.
		Assert.Equal(0, hits);
	}

	[Fact]
	public void G9_GazeHeldOnAnEnemyLocksIt()
	{
		Set(stats, "speed", 1f);
		Level();
		EnemyManager.Instance.StartLevelSpawn();
		var enemy = Spawned(1)[0];
		var lockInfo = enemy.GetLockInfo();
		// Nine frames of gaze are not enough to lock.
		Gaze(enemy.transform, () => false, 9);
		Assert.False(lockInfo.IsLocked);
		// Gaze moved onto a plain collider leaves the enemy, and its tracking starts again from nothing.
		var wall = new GameObject("wall", typeof(BoxCollider));
		// The wall stands to the left of the enemy and closer; gazing at it for 12 frames moves
		// the cursor off the enemy.
		wall.transform.position = new Vector3(-3, 0, 3);
		Gaze(wall.transform, () => false, 12);
		Assert.False(lockInfo.IsLocked);
		Gaze(enemy.transform, () => false, 9);
		// Nine more frames on the enemy still don't lock it, so the earlier nine frames were not
		// kept.
		Assert.False(lockInfo.IsLocked);
		Assert.True(Gaze(enemy.transform, () => lockInfo.IsLocked, 30));
		// Once locked, the drone is the only locked target, the first missile indicator is on, a
		// lock marker sits among its children and its collider is off.
		Assert.Equal(new[] { lockInfo }, Targeting.Instance.AllLockedEnemy);
		Assert.True(Get<GameObject[]>(Get<Reticle>(Targeting.Instance, "reticle"), "missileActive")[0].activeSelf);
		Assert.NotNull(enemy.GetComponentInChildren<TargetLock>());
		Assert.False(enemy.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void G10_LockedEnemyIsKilledByTheMissilesOfTheRaisedGauntlet()
	{
		Set(stats, "speed", 1f);
		Level();
		EnemyManager.Instance.StartLevelSpawn();
		var enemy = Spawned(1)[0];
		var gun = HandMapTargetListener.instance.HandControl;
		Assert.True(Gaze(enemy.transform, () => enemy.GetLockInfo().IsLocked, 60));
		// The gauntlet has been lowered since Level, so its weapon object is hidden; raising it
		// shows the object, and the volley fires at the locked drone.
		Assert.False(gun.weaponObject.activeSelf);
		Gauntlet(true);
		Assert.True(gun.weaponObject.activeSelf);
		Assert.True(Host.RunUntil(() => enemy == null, 120), string.Join("\n", Host.Logs));
		Assert.Empty(Targeting.Instance.AllLockedEnemy);
		// The gun can target again once the volley is over.
		Assert.True(gun.CanTarget());
	}

	[Fact]
	public void G10_EnemySurvivingAVolleyIsUnlockedAndCanBeLockedAgain()
	{
		// Both prefab and level stats give 40 HP; missiles deal 10 here (see G12), so reaching 10
		// HP means 30 damage, three missiles.
		Set(drone, "healthPointsTotal", 40);
		Set(stats, "hitPoint", 40f);
		Set(stats, "speed", 1f);
		Level();
		EnemyManager.Instance.StartLevelSpawn();
		var enemy = Spawned(1)[0];
		var lockInfo = enemy.GetLockInfo();
		Assert.True(Gaze(enemy.transform, () => lockInfo.IsLocked, 60));
		Gauntlet(true, 0);
		var gun = HandMapTargetListener.instance.HandControl;
		Assert.True(Host.RunUntil(() => enemy.HealthPoints == 10 && gun.CanTarget(), 120), string.Join("\n", Host.Logs));
		// Surviving the volley clears the lock and re-enables the collider, so the drone can be
		// locked again.
		Assert.False(lockInfo.IsLocked);
		Assert.Empty(Targeting.Instance.AllLockedEnemy);
		Assert.True(enemy.GetComponent<BoxCollider>().enabled);
		Assert.True(Gaze(enemy.transform, () => lockInfo.IsLocked, 60));
	}

	// Five missiles on three locked enemies: two targets take two, one takes one.
	[Fact]
	public void G10_AVolleyFiresAllItsMissilesWhenTheyDoNotShareEvenly()
	{
		// One chunk of three drones at 40 HP each, 120 HP in all.
		chunks[0] = 3;
		Set(drone, "healthPointsTotal", 40);
		Set(stats, "hitPoint", 40f);
		Set(stats, "speed", 1f);
		Level();
		// Gives five missiles of 10 damage, reading WeaponUpgrade's arguments as max targets and
		// missile damage, the way G18 does.
		PlayerManager.Instance.PlayerInformation.WeaponUpgrade(5, 10);
		EnemyManager.Instance.StartLevelSpawn();
		var enemies = Spawned(3);
		// Locks each drone in turn: after gazing at drone i, more than i targets must be locked.
		for (int i = 0; i < 3; i++)
			Assert.True(Gaze(enemies[i].transform, () => Targeting.Instance.AllLockedEnemy.Count > i, 60));
		Gauntlet(true, 0);
		var gun = HandMapTargetListener.instance.HandControl;
		// Waits first for the volley to start, while the gun cannot target, and then for it to
		// end.
		Assert.True(Host.RunUntil(() => !gun.CanTarget(), 60));
		Assert.True(Host.RunUntil(() => gun.CanTarget(), 120), string.Join("\n", Host.Logs));
		// All five missiles land: 120 - 50 = 70 HP left across the three drones.
		Assert.Equal(120 - 5 * 10, enemies.Sum(e => e.HealthPoints));
	}

	[Fact]
	public void G11_AutoAndSeekingGunsFireOnTheirOwn()
	{
		// Two chunks of one drone, so a second drone follows the first.
		chunks.Add(1);
		Set(stats, "speed", 1f);
		Level();
		EnemyManager.Instance.StartLevelSpawn();
		var enemy = Spawned(1)[0];
		// Lock-on is off, so only the added guns fire.
		HandMapTargetListener.instance.canLockOn = false;
		cam.transform.LookAt(enemy.transform);
		var auto = Part<AutoShooting>();
		Set(auto, "projectileRepresentation", Props("missile"));
		Set(auto, "shootingTime", 0.5f);
		Set(auto, "pathStartPoint", Many<Transform>(1, auto.transform));
		var gun = Object.Instantiate(auto);
		// With the camera looking at the drone, the auto gun kills it within 100 frames; the gun
		// is then removed before the next drone comes.
		Assert.True(Host.RunUntil(() => enemy == null, 100), string.Join("\n", Host.Logs));
		Object.Destroy(gun.gameObject);
		var next = Spawned(1)[0];
		// The camera now looks 90° away, so the seeking gun must find the drone on its own.
		cam.transform.rotation = Quaternion.Euler(0, 90, 0);
		var seeking = Part<SeekingShooting>();
		Set(seeking, "projectileRepresentation", Props("missile"));
		Set(seeking, "shootingTime", 0.5f);
		Set(seeking, "pathStartPoint", Many<Transform>(1, seeking.transform));
		Object.Instantiate(seeking);
		Assert.True(Host.RunUntil(() => next == null, 100), string.Join("\n", Host.Logs));
	}

	/// <summary>
	/// The first active power-up in the scene; inactive ones are skipped.
	/// </summary>
	InGamePowerUp Token() => Object.FindObjectsOfType<InGamePowerUp>().FirstOrDefault(t => t.gameObject.activeInHierarchy);

	[Fact]
	public void G12_DoubleDamageTokenSpawnsIsGazedAtAndDoublesMissileDamage()
	{
		Set(powers["doubledamage0"], "isActivatable", true);
		Level();
		PowerupManager.Instance.StartPowerUpSpawn();
		Assert.True(Host.RunUntil(() => Token() != null, 100), string.Join("\n", Host.Logs));
		var token = Token();
		Assert.Equal(new Vector3(0, 0, 3), token.transform.position);
		Assert.Equal(10, PlayerManager.Instance.PlayerMissileDamages);
		// One second of gaze (timeToAction) collects the token, which hides it and doubles missile
		// damage from 10 to 20.
		Assert.True(Gaze(token.transform, () => !token.gameObject.activeSelf, 45));
		Assert.Equal(20, PlayerManager.Instance.PlayerMissileDamages);
		Assert.True(Get<GameObject>(HudScreen.instance, "doubleDamageTimer").activeSelf);
		// With effectTime 2, damage is back to 10 and the timer is hidden 2.1 s later.
		Host.RunSeconds(2.1f);
		Assert.Equal(10, PlayerManager.Instance.PlayerMissileDamages);
		Assert.False(Get<GameObject>(HudScreen.instance, "doubleDamageTimer").activeSelf);
	}

	[Fact]
	public void G12_WeaponStoneSwitchesTheGauntletForItsTimeThenBack()
	{
		Set(powers["auto0"], "isActivatable", true);
		Level();
		var gun = HandMapTargetListener.instance.HandControl;
		PowerupManager.Instance.StartPowerUpSpawn();
		Assert.True(Host.RunUntil(() => Token() != null, 100), string.Join("\n", Host.Logs));
		Assert.True(Gaze(Token().transform, () => gm.AutoActivated, 200), string.Join("\n", Host.Logs));
		Assert.Equal(WeaponType.AUTO, gun.Current);
		Assert.True(gun.Auto.activeSelf);
		Assert.Equal(1, WeaponManager.Instance.WeaponActivated[0]);
		Assert.True(Get<GameObject>(HudScreen.instance, "weapon").activeSelf);
		Assert.Equal(1, AchievementManager.Instance.AchievementsList.PlayerAchivements[8].Progression);
		// After effectTime the gun returns to GUN, and the spawner's group at index 1, the second
		// group configured in Level, has no members.
		Assert.True(Host.RunUntil(() => !gm.AutoActivated, 120));
		Assert.Equal(WeaponType.GUN, gun.Current);
		Assert.True(gun.Gun.activeSelf);
		Assert.Empty(((PowerUpSpawner)PowerupManager.Instance.PowerUpSpawner).Groups[1].Members);
	}

	// Three weapon stones, one quick to come back: each comes once before any comes again.
	[Fact]
	public void G12_WeaponStonesComeOnceEachACycle()
	{
		foreach (var id in new[] { "auto0", "super0", "black0" }) Set(powers[id], "isActivatable", true);
		// super0 comes back after only 0.5 s once it has been activated.
		Set(powers["super0"], "afterFirstActivationSpawnTime", 0.5f);
		Level();
		var gun = HandMapTargetListener.instance.HandControl;
		PowerupManager.Instance.StartPowerUpSpawn();
		var order = new List<WeaponType>();
		// Six stones in turn: wait for one, gaze until the gun leaves GUN, record the weapon, then
		// wait for GUN again.
		for (int i = 0; i < 6; i++)
		{
			Assert.True(Host.RunUntil(() => Token() != null, 600), string.Join("\n", Host.Logs));
			Assert.True(Gaze(Token().transform, () => gun.Current != WeaponType.GUN, 300), string.Join("\n", Host.Logs));
			order.Add(gun.Current);
			Assert.True(Host.RunUntil(() => gun.Current == WeaponType.GUN, 300));
		}
		// Each run of three holds three distinct weapons, so no stone came twice in a cycle even
		// though super0 returns sooner.
		Assert.Equal(3, order.Take(3).Distinct().Count());
		Assert.Equal(3, order.Skip(3).Distinct().Count());
	}

	[Fact]
	public void G16_ShieldFromThePalmAbsorbsAHitAndRepairsWithEnergy()
	{
		Level();
		// 30 damage leaves 70.
		player.Hit(30, cam.transform);
		Assert.Equal(70, player.HealthPoints);
		PlayerManager.Instance.AddEnergy(10);
		// Raising marker 1, the palm, turns the shield on while 10 energy is stored.
		ZapparManager.Instance.ReportMarker(1, new Vector3(0, -0.3f, 0.4f), Quaternion.identity);
		Host.Step();
		Assert.True(PalmMapTargetListener.instance.IsShieldActive);
		int before = player.HealthPoints;
		player.Hit(20, cam.transform);
		// The shielded hit costs no health.
		Assert.Equal(before, player.HealthPoints);
		Host.RunSeconds(2.5f);
		Assert.False(PalmMapTargetListener.instance.IsShieldActive);
		// After 2.5 s the shield is off, the 10 energy is gone and health has gone from 70 to 80.
		Assert.Equal(80, player.HealthPoints);
		Assert.Equal(0, PlayerManager.Instance.Energy);
	}

	[Fact]
	public void G17_KilledEnemyDropsPickupsThatFlyToTheHud()
	{
		// With a drop chance of 1 and both items on, the kill drops 2 shards and 1 energy.
		Set(drone, "chanceForAnItem", 1f);
		Set(drone, "spawnBothItems", true);
		Level();
		EnemyManager.Instance.StartLevelSpawn();
		var enemy = Spawned(1)[0];
		enemy.Hit(100, enemy.transform.position);
		// The drops fly to the HUD and are collected without any player action.
		Assert.True(Host.RunUntil(() => PlayerManager.Instance.Energy == 1 && PlayerManager.Instance.Curency == 2, 100), string.Join("\n", Host.Logs));
		Assert.Equal(2, gm.CurencyWon);
		Host.Step();
		// No pickup remains active once it has been collected.
		Assert.DoesNotContain(Object.FindObjectsOfType<AutoCollectItem>(), i => i.gameObject.activeInHierarchy);
	}

	// While the AllSpark or Energon weapon is on, enemies that come out later drop their bonus too (EnemyManager.EnemySpawned).
	[Fact]
	public void G17_EnemiesOutDuringAllSparkAndEnergonDropBonusShardsAndEnergy()
	{
		Level();
		// The drop chance stays 0 here, so the drops come only from these flags.
		EnemyManager.Instance.IsAllSpark = true;
		EnemyManager.Instance.IsEnergon = true;
		EnemyManager.Instance.StartLevelSpawn();
		var enemy = Spawned(1)[0];
		enemy.Hit(100, enemy.transform.position);
		Assert.True(Host.RunUntil(() => PlayerManager.Instance.Curency == 2 && PlayerManager.Instance.Energy == 1, 100), string.Join("\n", Host.Logs));
		Assert.Equal(2, gm.ItemCollected);
	}

	[Fact]
	public void G18_CurrencyEnergyAndUpgradesAreConvertedSavedAndLoaded()
	{
		Level();
		// 5 shards, 40 energy and an upgrade to 4 targets at 15 damage, all set before the result
		// screen.
		PlayerManager.Instance.AddCurency(5);
		PlayerManager.Instance.AddEnergy(40);
		PlayerManager.Instance.PlayerInformation.WeaponUpgrade(4, 15);
		var result = Object.Instantiate(Part<ResultScreen>(), new GameObject("ResultScreen").transform);
		result.Init(true);
		Assert.True(Host.RunUntil(() => result.Finished, 200), string.Join("\n", Host.Logs));
		// Energy 40 / 20 per shard, health of player and base 200 / 100 per shard.
		Assert.Equal(5 + 2 + 2, PlayerManager.Instance.Curency);
		// The energy is used up in the conversion.
		Assert.Equal(0, PlayerManager.Instance.Energy);
		Assert.Equal(9, gm.CurencyWon);
		// Slot 2 starts with no shards, so currency is kept per slot; switching back reloads slot
		// 1's 9 shards and its upgrades.
		game.OnProgressionSelected(HeroCore.ProgressionModule.AllProgressionIds[1], 2);
		Assert.Equal(0, PlayerManager.Instance.Curency);
		game.OnProgressionSelected(HeroCore.ProgressionModule.AllProgressionIds[0], 1);
		Assert.Equal(9, PlayerManager.Instance.Curency);
		Assert.Equal(4, PlayerManager.Instance.MaxTargets);
		Assert.Equal(15, PlayerManager.Instance.PlayerInformation.MissileDamages);
		Assert.Equal(2, PlayerManager.Instance.PlayerInformation.LevelUpgrade(0));
	}
}
