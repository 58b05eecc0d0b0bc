// Jobs G13-G15, G19, G21-G27 and F10: bases, Megatron, portals, radio, AR markers, headset, focus, quality, scatter,
// cheats and the small behaviours, in scenes built in code the way the game scene joins them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Audio;
using HeroVisionCore.Engine.Achievement;
using HeroVisionCore.Engine.Core;
using HeroVisionCore.Engine.Enemy;
using HeroVisionCore.Engine.PowerUp;
using Managers;
using TMPro;
using Torrotor.Framework.AssetBundle;
using UnityEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZapparNative;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

/// <summary>
/// Builds game scenes in code, drives them frame by frame through Host, and asserts on the state
/// that results. Most game cases follow one path. Game adds the managers and serves a bundle
/// through AssetBundleManager, and InitCore hands HeroCore its configs through the in-memory
/// Loader. Base then builds defence points with their marker listeners, ScanMarkers moves the
/// gameplay state through the gauntlet scan, and See reports a marker pose through ZapparManager
/// until a model appears. The fields game, gameplay, zappar and loader are shared by these helpers
/// within one case, so Game must run before Base (which parents markers under zappar) and before
/// ScanMarkers (which waits on gameplay). The remaining cases build only the few components they
/// check.
/// </summary>
public class WorldTests : EngineTest
{
	/// <summary>
	/// Also hosts coroutines for Wait. In F10 MiscWrapper reaches ReceivedCamAccess only by the
	/// object name and method name passed as strings, so renaming the method or changing its string
	/// parameter breaks that case.
	/// </summary>
	public class Receiver : MonoBehaviour
	{
		public string answer;
		void ReceivedCamAccess(string granted) => answer = granted;
	}

	/// <summary>
	/// Its activation calls the callback at once, begin and end do nothing, and TrySpawn always
	/// answers false, so this power-up is never spawned through its own TrySpawn.
	/// </summary>
	public class Weapon : PowerUpTemplate
	{
		public override void EffectActivated(Action callback) => callback();
		public override void EffectBegin(PowerUpRepresentation representation) { }
		public override void EffectEnd() { }
		public override bool TrySpawn(float deltaTime, bool isEndless) => false;
		public override Vector3 SpawnPosition => Vector3.one;
	}

	// Hands out the objects the test made, a frame after they are asked for.
	class Loader : IAssetLoader
	{
		/// <summary>
		/// GetAsset indexes this dictionary directly: a path that was never stored throws
		/// KeyNotFoundException, and an object of the wrong type fails the cast to T.
		/// </summary>
		public readonly Dictionary<AssetPath, Object> Assets = new Dictionary<AssetPath, Object>();
		public IAssetRequest<T> GetAsset<T>(AssetPath path) where T : Object => new Request<T> { Asset = (T)Assets[path] };
		class Request<T> : IAssetRequest<T>
		{
			bool waited;
			public T Asset { get; set; }
			public object Current => null;
			/// <summary>
			/// The first call sets waited and returns true, and every later call returns false, so
			/// a coroutine yielding on the request resumes one frame later with Asset already set.
			/// </summary>
			public bool MoveNext() => !waited && (waited = true);
			public void Reset() { }
			public void Unload() { }
		}
	}

	/// <summary>
	/// Each call makes a new GameObject named after the component type unless a name is given;
	/// nothing is reused.
	/// </summary>
	static T Add<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();

	// A scene object made from a prefab with blank placeholders, after the inspector's edits.
	static T Make<T>(Action<T> edit = null) where T : Component
	{
		// The edit is applied to the prefab before Instantiate, so the scene copy is created
		// already carrying the edited values.
		var prefab = Host.Prefab<T>();
		edit?.Invoke(prefab);
		return Object.Instantiate(prefab);
	}

	/// <summary>
	/// Unlike Make, nothing is instantiated here; the child belongs to the parent's hierarchy, so
	/// instantiating the parent later copies the child with it.
	/// </summary>
	static T Child<T>(Component parent, string name = null) where T : Component
	{
		var c = Host.Prefab<T>(name);
		c.transform.SetParent(parent.transform);
		return c;
	}

	/// <summary>
	/// Fields are written through Set in the order given, so a later pair naming the same field
	/// overwrites an earlier one.
	/// </summary>
	static T So<T>(params (string field, object value)[] fields) where T : ScriptableObject
	{
		var o = ScriptableObject.CreateInstance<T>();
		foreach (var (field, value) in fields) Set(o, field, value);
		return o;
	}

	static AudioItem Sound(string name, int seconds = 10)
	{
		var item = ScriptableObject.CreateInstance<AudioItem>();
		item.name = name;
		// 44100 * seconds samples at 44100 Hz in one channel make a clip that lasts `seconds`
		// seconds; Sound(v, 1) in the voice case gives one-second clips.
		item.subItems = new[] { new AudioSubItem { audioClip = AudioClip.Create(name, 44100 * seconds, 1, 44100, false) } };
		return item;
	}

	/// <summary>
	/// Every asset here sits in bundle "world", the bundle that Serve writes and registers.
	/// </summary>
	static AssetPath Path(string asset) => new AssetPath(asset, "world");

	public override void Dispose()
	{
		HudScreen.instance = null; // the level-10 test's HUD was never awake to clear it
		base.Dispose();
	}

	/// <summary>
	/// A new instance is made for each case, so entries never carry over; G15 adds its Drone prefab
	/// before Game calls InitCore.
	/// </summary>
	readonly Loader loader = new Loader();
	GameManager game;
	GameplayManager gameplay;
	ZapparManager zappar;

	// HeroCore on enemy waves w0..w17 (EnemyManager picks the level's by order), configs handed out by a test loader.
	void InitCore(EnemyWave[] waves = null, params EnemyTemplate[] enemies)
	{
		var config = ScriptableObject.CreateInstance<HeroCoreConfig>();
		// Both config paths name bundle "core"; in this code they serve only as keys into
		// loader.Assets, which answers them without any bundle.
		JsonUtility.FromJsonOverwrite("{\"powerUpConfig\":{\"assetBundle\":\"core\",\"assetName\":\"powerups\"},\"enemyConfig\":{\"assetBundle\":\"core\",\"assetName\":\"enemies\"},\"progressionConfig\":{\"maxProgressionCount\":1}}", config);
		// PowerUpConfig is reached by its full type name through reflection, so renaming or moving
		// that type makes GetType return null and CreateInstance fail.
		var powerUps = ScriptableObject.CreateInstance(typeof(PowerUpTemplate).Assembly.GetType("HeroVisionCore.Engine.PowerUp.PowerUpConfig"));
		// A single activatable power-up, auto0, whose in-game representation is the Token prefab
		// stored just below.
		Set(powerUps, "database", new PowerUpTemplate[] { So<Weapon>(("powerUpId", new PowerUpId("auto0")), ("inGameRepresentation", Path("Token")), ("isActivatable", true)) });
		loader.Assets[config.PowerUpConfig] = powerUps;
		loader.Assets[Path("Token")] = Host.Prefab("Token", typeof(PowerUpRepresentation));
		// This applies only when the caller passed null; each default wave has an id and no
		// chunks, while G15 supplies its own set.
		waves ??= Enumerable.Range(0, 18).Select(i => So<EnemyWave>(("waveId", new EnemyWaveId("w" + i)))).ToArray();
		loader.Assets[config.EnemyConfig] = So<EnemyModuleConfig>(("enemies", enemies), ("wave", waves));
		HeroCore.Init(config, loader);
		// HeroCore loads through the loader, whose requests finish a frame late, so the case steps
		// until EnemyModule exists and fails if it is still missing at the limit of 10.
		Assert.True(Host.RunUntil(() => HeroCore.EnemyModule != null, 10));
	}

	// The downloaded version: a bundle "world" of the assets, read by AssetBundleManager from a folder.
	void Serve(params Object[] assets)
	{
		// The bundle file world_0 and the manifest v1 are written under
		// persistentDataPath/bundles; the version data names v1 and bundle world, so
		// AssetBundleManager can find both through the file URL.
		var dir = System.IO.Path.Combine(Application.persistentDataPath, "bundles");
		AssetBundleWriter.Write(System.IO.Path.Combine(dir, "world_0"), assets);
		AssetBundleWriter.WriteManifest(System.IO.Path.Combine(dir, "v1"), "world");
		var version = JsonUtility.FromJson<VersionData>("{\"assetbundleVersion\":\"v1\",\"checksums\":[{\"assetBundleName\":\"world\",\"checksum\":\"0\"}]}");
		// Wait blocks until the yieldable that Init returns has finished, so the assets can be
		// read before Game goes on.
		Wait(Add<AssetBundleManager>().Init(new ServerUrl("file:///" + dir), version));
	}

	/// <summary>
	/// Each call adds a new Runner object, runs the yieldable in a coroutine there, and steps until
	/// the local flag flips, failing after 100.
	/// </summary>
	static void Wait(object yieldable)
	{
		var done = false;
		Add<Receiver>("Runner").StartCoroutine(Then());
		IEnumerator Then() { yield return yieldable; done = true; }
		Assert.True(Host.RunUntil(() => done, 100));
	}

	// The game scene at a level (voice-over off): app managers, the AR camera, hand and palm listeners, the gameplay managers.
	void Game(int level, EnemyWave[] waves = null, EnemyTemplate[] enemies = null, params Object[] bundle)
	{
		game = Add<GameManager>();
		// This picks the level the scene is built for; G13 passes 2, G14 10 and G15 8.
		game.SetLevelCheats(level);
		game.IsVoiceOverEnabled = false;
		Add<AnalyticManager>();
		Add<AudioManager>();
		Add<HeroAudioManager>();
		Add<TimeManager>();
		Add<RadioMusicManager>();
		// The achievements list gets seventeen blank progressions.
		Add<AchievementManager>().AchievementsList = So<AchievementsListTemplate>(("playerAchievements", Enumerable.Range(0, 17).Select(i => new AchievementProgression()).ToArray()));
		zappar = Add<ZapparManager>("AR");
		// The mono camera is made a child of the AR object; later assertions read it back through
		// zappar.GetMonoCamera.
		zappar.gameObject.AddComponent<Utils.Control.CameraControl>();
		zappar.monoCamera = new GameObject("Camera", typeof(Camera));
		zappar.monoCamera.transform.SetParent(zappar.transform);
		// Serving comes before InitCore and the gameplay managers, so the bundle is registered
		// before anything is created that loads from it.
		Serve(bundle);
		InitCore(waves, enemies ?? new EnemyTemplate[0]);
		gameplay = Make<GameplayManager>(g => // its voice lists, one entry a level, all empty
		{
			// Every AssetPath[] field, public or private and whatever its name, gets twelve
			// default entries.
			foreach (var f in typeof(GameplayManager).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(AssetPath[])))
				f.SetValue(g, new AssetPath[12]);
		});
		Make<BaseManager>();
		Make<EnemyManager>();
		Add<ObjectPooler>();
		Add<PowerupManager>();
		Make<VRUIManager>();
		var hand = Add<HandMapTargetListener>();
		// The hand and palm use identifiers 6 and 7, while base markers take their base ids (0 to
		// 2 in these cases), so the two never collide.
		hand.mapIdentifier = 6;
		hand.gameObject.AddComponent<Targeting>();
		Add<PalmMapTargetListener>("Palm").mapIdentifier = 7;
	}

	// The in-game UI through the gauntlet scan (the hand listener reports the gauntlet) to the marker scan.
	void ScanMarkers()
	{
		var hud = Host.Prefab<HudSetup>();
		// Both scan screens are children of the HUD, and the HUD is a child of InGameUI, so the
		// single Instantiate below copies all of them together.
		Set(hud, "scanGauntlet", Child<InGameScanGauntlet>(hud).gameObject);
		Set(hud, "scanMarker", Child<InGameScanMarker>(hud).gameObject);
		var ui = Host.Prefab("InGameUI", typeof(InGameUI));
		hud.transform.SetParent(ui.transform);
		Set(ui.GetComponent<InGameUI>(), "hudSetup", hud);
		Object.Instantiate(ui);
		// Gameplay reaches ScanSetupGauntlet on its own once the UI exists; the wait fails the
		// case after 10 if it does not.
		Assert.True(Host.RunUntil(() => gameplay.GameState == GameplayManager.EGameState.ScanSetupGauntlet, 10));
		// The gauntlet is reported directly, and 2.1 s of running lets the state move on to
		// ScanSetupMarker, which is asserted next.
		gameplay.GauntletFound();
		Host.RunSeconds(2.1f);
		Assert.Equal(GameplayManager.EGameState.ScanSetupMarker, gameplay.GameState);
	}

	/// <summary>
	/// The parameter named enemy sets isPlayerTargatable, which G15 sets for the portal; with a
	/// null voice, opProtectXpath is left as a default AssetPath.
	/// </summary>
	static DefensePointInfo Point(string prefab, int hitPoint, bool enemy = false, string voice = null)
		=> So<DefensePointInfo>(("prefab", Path(prefab)), ("hitPoint", hitPoint), ("isPlayerTargatable", enemy), ("opProtectXpath", voice == null ? new AssetPath() : Path(voice)));

	// The level table: every level has these points.
	static DefensePointLevel Levels(params DefensePointInfo[] points)
		=> So<DefensePointLevel>(("levels", Enumerable.Range(0, 11).Select(i => So<DefensePointTemplateLevel>(("defensePoints", points))).ToArray()));

	// A defence point as the scene holds it, hidden until its marker is seen, and the marker listener carrying it.
	Base Base(DefensePointLevel levels, int id)
	{
		// The prefab is deactivated before Instantiate, so the copy starts inactive and Unity
		// delays its Awake until the marker activates it.
		var prefab = Host.Prefab("Base" + id, typeof(Base));
		var b = prefab.GetComponent<Base>();
		var bar = Host.Prefab<HealthBar>("HealthBar");
		// The Animator lets assertions read the bar's CurrentState, as in G13 and in the repair
		// case.
		bar.gameObject.AddComponent<Canvas>();
		bar.gameObject.AddComponent<Animator>();
		Set(bar, "keepAtPosition", true);
		bar.transform.SetParent(prefab.transform);
		Set(b, "healthBar", bar);
		Set(b, "defensePointLevel", levels);
		Set(b, "pointID", id);
		Set(b, "waypointsParent", Child<Transform>(b, "Waypoints"));
		Set(b, "repairShield", Child<RepairShieldUI>(b));
		prefab.SetActive(false);
		// From here on, b refers to the scene copy; the Base on the prefab is left behind.
		b = Object.Instantiate(prefab).GetComponent<Base>();
		var marker = Add<BaseMapTargetListener>("Marker" + id);
		// The marker is parented under zappar so that ReportMarker reaches it; G13 then finds the
		// base under an object whose local position equals the reported pose.
		marker.transform.SetParent(zappar.transform);
		marker.mapIdentifier = id;
		Set(marker, "gameBase", b);
		Set(marker, "showBase", true);
		return b;
	}

	/// <summary>
	/// Returns the first descendant, inactive ones included, whose name ends in "(Clone)", the
	/// suffix Instantiate gives copies; the base itself is skipped, and null is returned until a
	/// model is spawned.
	/// </summary>
	GameObject Model(Base b) => b.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).FirstOrDefault(g => g != b.gameObject && g.name.EndsWith("(Clone)"));

	// Sees the marker of a base and waits for its model.
	void See(int marker, Base b, Vector3 position)
	{
		zappar.ReportMarker(marker, position, Quaternion.identity);
		// The scene's logs are joined into the failure message, so a model that never appears
		// shows what the scene reported.
		Assert.True(Host.RunUntil(() => Model(b) != null, 30), string.Join("\n", Host.Logs));
		Host.Step();
	}

	static GameObject Tower()
	{
		// The tower has three damage-state children, Damage0 to Damage2; in G13 a 60-point hit on
		// 100 HP leaves only Damage1 active.
		var tower = Host.Prefab("Tower", typeof(Animator), typeof(DefensePointDamageState), typeof(MeshRenderer));
		Set(tower.GetComponent<DefensePointDamageState>(), "damageState", Enumerable.Range(0, 3).Select(i => Child<Transform>(tower.transform, "Damage" + i).gameObject).ToArray());
		return tower;
	}

	[Fact]
	public void G13_BasesAppearOnTheirMarkersTakeDamageAndLosingTheLastEndsTheGame()
	{
		// Two towers of 100 HP each, on every level.
		var levels = Levels(Point("Tower", 100), Point("Tower", 100));
		Game(2, bundle: Tower());
		var bases = new[] { Base(levels, 0), Base(levels, 1) };
		ScanMarkers();
		See(0, bases[0], new Vector3(0.5f, 0, 2));
		var marker = bases[0].transform.parent;
		Assert.Equal(new Vector3(0.5f, 0, 2), marker.localPosition);
		// Only bases whose marker has been seen join DefensePoints; base 1 stays inactive until
		// its own marker is reported.
		Assert.Equal(new[] { bases[0] }, BaseManager.Instance.DefensePoints);
		Assert.False(bases[1].gameObject.activeSelf);
		Assert.Equal(1, gameplay.NbMarkerFound);
		See(1, bases[1], new Vector3(-0.5f, 0, 2));
		// Finding the second marker of two ends the scan.
		Assert.Equal(GameplayManager.EGameState.ScanDone, gameplay.GameState);

		// A hit of 60 on 100 HP leaves 40: the bar shows "40%", its fill is 0.4, and its animator
		// is in the 25pct idle state.
		bases[0].Hit(60, Vector3.zero);
		var states = Model(bases[0]).GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("Damage")).ToArray();
		Assert.Equal(new[] { false, true, false }, states.Select(s => s.gameObject.activeSelf));
		var bar = Get<HealthBar>(bases[0], "healthBar");
		Assert.Equal("40%", bar.GetComponentInChildren<TextMeshProUGUI>().text);
		Assert.Equal(0.4f, bar.GetComponentInChildren<Image>().fillAmount);
		Assert.Equal("ANIM_HealtBar_Idle25pct", bar.GetComponent<Animator>().CurrentState);
		// The remaining 40 points bring the tower to zero: the model plays Being Destroyed and is
		// hidden within 1.1 s.
		bases[0].Hit(40, Vector3.zero);
		Assert.Equal("Being Destroyed", Model(bases[0]).GetComponent<Animator>().CurrentState);
		Host.RunSeconds(1.1f);
		Assert.False(Model(bases[0]).activeSelf);
		// Losing one base of two does not end the game even after 6 s; once the last base falls,
		// BasesDestroy is still false at 4.9 s and true by 5.1 s.
		Host.RunSeconds(6);
		Assert.False(gameplay.BasesDestroy);
		bases[1].Hit(100, Vector3.zero);
		Host.RunSeconds(4.9f);
		Assert.False(gameplay.BasesDestroy);
		Host.RunSeconds(0.2f);
		Assert.True(gameplay.BasesDestroy);
	}

	[Fact]
	public void Bases_KeepTenPercentOnLevelOneTakeTheBeamOncePerSecondAndShowTheirRepair()
	{
		Game(1, bundle: Tower());
		var tower = Base(Levels(Point("Tower", 1000)), 0);
		ScanMarkers();
		See(0, tower, new Vector3(0, 0, 2));
		// On level 1, a 950 hit on 1000 HP would leave 50, under ten percent, and the hit is not
		// taken; a 900 hit leaves exactly 100 and is applied.
		tower.Hit(950, Vector3.zero);
		Assert.Equal(1000, tower.HealthPoints);
		tower.Hit(900, Vector3.zero);
		Assert.Equal(100, tower.HealthPoints);

		// Healing 400 from 100 gives 500, which the beam hits below confirm by landing at 400.
		tower.Heal(400);
		var repair = tower.GetComponentInChildren<RepairShieldUI>(true).gameObject;
		Assert.True(repair.activeSelf);
		Assert.Equal("ANIM_HealtBar_FillingOver25pct", Get<HealthBar>(tower, "healthBar").GetComponent<Animator>().CurrentState);
		Host.RunSeconds(1.1f);
		Assert.False(repair.activeSelf);

		// Two beam hits within one second take 100 only once, so 500 becomes 400; after 1.1 s
		// another hit takes 100 more, leaving 300.
		tower.Hit(Vector3.zero);
		tower.Hit(Vector3.zero);
		Assert.Equal(400, tower.HealthPoints);
		Host.RunSeconds(1.1f);
		tower.Hit(Vector3.zero);
		Assert.Equal(300, tower.HealthPoints);

		BaseManager.Instance.StartHealing(200, 1); // the healing power spreads its points over a second a base
		Host.RunSeconds(0.5f);
		// Half a second of 200 points spread over one second is about 100, so 300 rises to roughly
		// 400.
		Assert.InRange(tower.HealthPoints, 390, 410);
	}

	[Fact]
	public void BaseMarkers_IgnoreJitterLeaveTheirBaseWhenLostAndHideItOnARescan()
	{
		Game(2, bundle: Tower());
		var tower = Base(Levels(Point("Tower", 100)), 0);
		var bar = Get<HealthBar>(tower, "healthBar");
		Set(bar, "lookAtTarget", null); // its target comes later
		ScanMarkers();
		See(0, tower, new Vector3(0, 0, 2));
		var marker = tower.transform.parent;
		// A move of 0.001 is dropped as jitter while 0.01 is applied, so the threshold lies
		// between the two.
		zappar.ReportMarker(0, new Vector3(0.001f, 0, 2), Quaternion.identity);
		Host.Step();
		Assert.Equal(new Vector3(0, 0, 2), marker.localPosition);
		zappar.ReportMarker(0, new Vector3(0.01f, 0, 2), Quaternion.identity);
		Host.Step();
		Assert.Equal(new Vector3(0.01f, 0, 2), marker.localPosition);
		// The marker is reported tilted 20 degrees about x and turned 30 about y; after a second
		// the local rotation is within 0.5 degrees of the 30-degree turn alone, so the tilt is
		// dropped.
		zappar.ReportMarker(0, new Vector3(0.01f, 0, 2), Quaternion.Euler(20, 30, 0));
		Host.RunSeconds(1);
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, 30, 0), marker.localRotation) < 0.5f, marker.localEulerAngles.ToString());
		// Once the bar has the camera as its target, it sits on the tower and its forward points
		// back toward the world origin.
		bar.SetLookAtTarget(zappar.GetMonoCamera.transform);
		zappar.ReportMarker(0, new Vector3(0.5f, 0, 2), Quaternion.Euler(0, 30, 0));
		Host.Step();
		Assert.True(Vector3.Distance(tower.transform.position, bar.transform.position) < 1e-4f, bar.transform.position.ToString());
		Assert.True(Vector3.Angle(-bar.transform.position, bar.transform.forward) < 1, bar.transform.forward.ToString());

		// Reporting the marker as lost unparents the tower and leaves it at its last world
		// position.
		zappar.ReportMarker(0, Vector3.zero, Quaternion.identity, false);
		Host.Step();
		Assert.Null(tower.transform.parent);
		Assert.Equal(new Vector3(0.5f, 0, 2), tower.transform.position);
		// RestartScan hides the base and returns to the gauntlet scan with no markers counted.
		gameplay.RestartScan();
		Assert.False(tower.gameObject.activeSelf);
		Assert.Equal((0, GameplayManager.EGameState.ScanSetupGauntlet), (gameplay.NbMarkerFound, gameplay.GameState));
	}

	[Fact]
	public void BaseManager_VoicesTellHowManyDefencesRemain()
	{
		var voices = new[] { "Destroyed", "TwoRemain", "OneRemains", "DefencesLost" };
		Game(2, bundle: voices.Select(v => (Object)Sound(v, 1)).Append(Tower()).ToArray());
		// Game turned voice-over off; it is turned back on only after set-up is done.
		game.IsVoiceOverEnabled = true;
		// Zip pairs each BaseManager path field with its clip name, in order.
		foreach (var (field, voice) in new[] { "opBaseDestroyedPath", "op2BasesRemainPath", "op1BaseRemainsPath", "opDefensesLostPath" }.Zip(voices))
			Set(BaseManager.Instance, field, Path(voice));
		var levels = Levels(Point("Tower", 100), Point("Tower", 100), Point("Tower", 100));
		var bases = Enumerable.Range(0, 3).Select(i => Base(levels, i)).ToArray();
		ScanMarkers();
		for (int i = 0; i < 3; i++)
			See(i, bases[i], new Vector3(i, 0, 2));
		// Name of the item gameplay is currently playing, or null when nothing is playing.
		string Said() => gameplay.CurrentAudioItem?.AudioItem.name;
		// The first loss gives Destroyed and then TwoRemain, the second gives OneRemains, and the
		// third gives DefencesLost; the longer limits leave time for queued voices to play one
		// after another.
		bases[0].Hit(100, Vector3.zero);
		Assert.True(Host.RunUntil(() => Said() == "Destroyed", 10));
		Assert.True(Host.RunUntil(() => Said() == "TwoRemain", 60));
		bases[1].Hit(100, Vector3.zero);
		Assert.True(Host.RunUntil(() => Said() == "OneRemains", 90));
		bases[2].Hit(100, Vector3.zero);
		Assert.True(Host.RunUntil(() => Said() == "DefencesLost", 10));
	}

	[Fact]
	public void Headset_WithoutSeparationUsesOneStereoCameraOnACappedTexture()
	{
		InitCore();
		Add<GameManager>();
		Add<ZapparManager>();
		Screen.width = 1920;
		Screen.height = 1080;
		var headset = Add<HeadsetManager>();
		headset.monoCamera = new GameObject("Mono", typeof(Camera), typeof(AudioListener));
		headset.useStereo = true;
		// Stereo with zero separation uses one SingleStereoCamera and creates no LeftCamera.
		headset.stereoSeparation = 0;
		// The height is capped at 540 of the 1080 screen rows, and the width scales with it: 1920
		// * 540 / 1080 = 960.
		headset.maxRenderTextureHeight = 540;
		Host.Run(2);
		var eye = headset.transform.Find("SingleStereoCamera").GetComponent<Camera>();
		Assert.Null(headset.transform.Find("LeftCamera"));
		Assert.True(ZS.HeadsetSingleViewport);
		Assert.Equal((960, 540), (eye.targetTexture.width, eye.targetTexture.height));
		Assert.Equal(new Rect(0, 0, 1, 1), eye.rect);
	}

	static GameObject Megatron()
	{
		var prefab = Host.Prefab("Megatron", typeof(Animator), typeof(SphereCollider), typeof(Megatron));
		var megatron = prefab.GetComponent<Megatron>();
		Set(megatron, "megatronAnimator", prefab.GetComponent<Animator>());
		Set(megatron, "collider", prefab.GetComponent<SphereCollider>());
		// With the minimum and maximum fire rate both set to 1, the gap between shots has a single
		// value.
		Set(megatron, "fireRateMin", 1f);
		Set(megatron, "fireRateMax", 1f);
		Set(megatron, "hitDamage", 5f);
		Set(megatron, "missilePosition", Child<Transform>(prefab.transform, "Muzzle"));
		// The laser prefab is handed to Megatron wrapped in a GameObjectRef.
		var laser = new GameObjectRef();
		Set(laser, "reference", Host.Prefab("Laser", typeof(LaserProjectile)));
		Set(megatron, "laserMissile", laser);
		return prefab;
	}

	[Fact]
	public void G14_MegatronFiresAtThePlayerReactsToHitsAndItsFallWinsLevel10()
	{
		Game(10, bundle: Megatron());
		gameplay.Player.isInvincible = true; // keeps the lasers that reach the player out of this test
		var boss = Base(Levels(Point("Megatron", 100)), 0);
		ScanMarkers();
		See(0, boss, new Vector3(0, 0, 3));
		var model = Model(boss);
		Assert.Equal(new[] { boss }, BaseManager.Instance.EnemyPoints);
		// There is still no laser at 20.5 s and exactly one by 21.5 s; a second later it is closer
		// to the camera than before.
		Host.RunSeconds(20.5f);
		Assert.Empty(Object.FindObjectsOfType<LaserProjectile>());
		Host.RunSeconds(1);
		var laser = Object.FindObjectsOfType<LaserProjectile>().Single();
		float Distance() => Vector3.Distance(laser.transform.position, zappar.GetMonoCamera.transform.position);
		var far = Distance();
		Host.RunSeconds(1);
		Assert.True(Distance() < far);

		// A 10-point hit of 100 plays Megatron_Hit.
		boss.Hit(10, Vector3.zero);
		Assert.Equal("Megatron_Hit", model.GetComponent<Animator>().CurrentState);
		// An inactive BumblebeeHud is set as HudScreen.instance here, and Dispose clears it
		// afterwards.
		var hud = new GameObject("HUD");
		hud.SetActive(false);
		HudScreen.instance = hud.AddComponent<BumblebeeHud>();
		Set(gameplay, "canLevelDone", true); // what the welcome sets once the HUD is up (this scene has no HUD up)
		// The fall disables the collider at once and sets level 1 on MEDIUM with endless mode
		// unlocked; the model stays visible at 3.5 s and is hidden by 3.7 s.
		boss.Hit(90, Vector3.zero);
		Assert.False(model.GetComponent<Collider>().enabled);
		Assert.Equal((1, GameManager.Difficulty.MEDIUM, true), (game.CurrentLevel, game.GetDifficulty, game.EndlessModeUnlocked));
		Host.RunSeconds(3.5f);
		Assert.True(model.activeSelf);
		Host.RunSeconds(0.2f);
		Assert.False(model.activeSelf);
	}

	[Fact]
	public void G15_PortalSpawnsItsWaveOutOfItselfUntilItFalls()
	{
		// One positioner instance is shared by all three enemy templates.
		var at = ScriptableObject.CreateInstance<EnemyPortalPositionner>();
		loader.Assets[Path("Drone")] = Host.Prefab("Drone", typeof(BaseEnemy));
		var ids = new[] { new EnemyId("easy"), new EnemyId("medium"), new EnemyId("hard") };
		// The three templates use the same Drone prefab at 3 hit points and differ only in their
		// id.
		var templates = ids.Select(id => So<EnemyTemplate>(("enemyId", id), ("positionner", at),
			("levels", new[] { JsonUtility.FromJson<EnemyTemplateLevel>("{\"prefab\":{\"assetBundle\":\"world\",\"assetName\":\"Drone\"},\"hitPoint\":3}") }))).ToArray();
		// A single chunk that spawns one enemy of each id at a spawn interval of 1, with at most 5
		// present at once.
		var chunk = So<EnemyWaveChunk>(("spawnInterval", 1f), ("maxConcurentEnemies", 5), ("enemiesInfo", ids.Select(id =>
		{
			// Held as object while Set writes both fields and then cast back, so the value
			// returned carries the two writes.
			object info = new EnemyWaveInfo();
			Set(info, "enemyId", id);
			Set(info, "spawnCount", 1);
			return (EnemyWaveInfo)info;
		}).ToArray()));
		// Only wave 13 holds the chunk, so the drones that appear on level 8 come from that wave.
		var waves = Enumerable.Range(0, 18).Select(i => So<EnemyWave>(("waveId", new EnemyWaveId("w" + i)), ("waveChunks", i == 13 ? new BaseEnemyWaveChunk[] { chunk } : new BaseEnemyWaveChunk[0]))).ToArray();
		var portal = Host.Prefab("Portal", typeof(SphereCollider), typeof(PortalPoint));
		Set(portal.GetComponent<PortalPoint>(), "collider", portal.GetComponent<SphereCollider>());
		foreach (var (field, id) in new[] { "portalEasy", "portalMedium", "portalHard" }.Zip(ids))
			Set(portal.GetComponent<PortalPoint>(), field, id);
		// The bundle holds the portal prefab and the Protect voice that the point names.
		Game(8, waves, templates, portal, Sound("Protect"));
		var portalBase = Base(Levels(Point("Portal", 100, true, "Protect")), 0);
		ScanMarkers();
		See(0, portalBase, new Vector3(1, 0, 3));

		BaseEnemy[] Drones() => Object.FindObjectsOfType<BaseEnemy>();
		// All three drones appear at the portal's own position, (1, 0, 3).
		Assert.True(Host.RunUntil(() => Drones().Length == 3, 300), string.Join("\n", Host.Logs));
		Assert.All(Drones(), d => Assert.Equal(new Vector3(1, 0, 3), d.transform.position));
		// After the portal falls and 1.1 s passes, the drone count stays the same for another 5 s.
		portalBase.Hit(100, Vector3.zero);
		Host.RunSeconds(1.1f);
		var count = Drones().Length;
		Host.RunSeconds(5);
		Assert.Equal(count, Drones().Length);
	}

	[Fact]
	public void G19_HitGlitchSwapsTheRadioStationForAWhileAndBack()
	{
		Add<AudioManager>();
		Add<HeroAudioManager>();
		var stations = new[] { Sound("Rock"), Sound("Pop") };
		var hiss = Sound("Static");
		var radio = Make<RadioMusicManager>(r =>
		{
			// Station ids start at 1, so SetSelectedRadioMusic(1) chooses Rock.
			Set(r, "ListMusicItem", stations.Select((s, i) => new RadioMusicManager.RadioMusicInfo { id = i + 1, audioItem = s }).ToList());
			Set(r, "playerHitSfx", hiss);
			Set(r, "playerHitMusicChangeDuration", 3f);
		});
		Host.Step();
		radio.SetSelectedRadioMusic(1);
		AudioObject Playing(AudioItem item) => AudioManager.GetPlayingAudioObjects().FirstOrDefault(o => o.AudioItem == item && o.IsPlaying);
		var selected = Playing(stations[0]);
		Assert.False(selected.audio.mute);

		// The glitch comes on the third hit, not before.
		radio.PlayerHit();
		radio.PlayerHit();
		Host.Step();
		Assert.Null(Playing(hiss));
		radio.PlayerHit();
		Host.Step();
		// The third hit plays one Static item, starts Pop and mutes Rock.
		Assert.Single(AudioManager.GetPlayingAudioObjects(), o => o.AudioItem == hiss);
		Assert.NotNull(Playing(stations[1]));
		Assert.True(selected.audio.mute);
		// Static stops by 1.1 s and plays again at 3.1 s; by 4.1 s Static and Pop have both
		// stopped, and the same Rock object plays unmuted.
		Host.RunSeconds(1.1f);
		Assert.Null(Playing(hiss));
		Assert.NotNull(Playing(stations[1]));
		Host.RunSeconds(2);
		Assert.NotNull(Playing(hiss));
		Host.RunSeconds(1);
		Assert.Null(Playing(hiss));
		Assert.Null(Playing(stations[1]));
		Assert.Same(selected, Playing(stations[0]));
		Assert.False(selected.audio.mute);
	}

	[Fact]
	public void G21_MarkerPoseReportedThroughZapparMovesTheListener()
	{
		zappar = Add<ZapparManager>();
		var listener = Add<MapTargetListener>("Marker");
		listener.mapIdentifier = 3;
		listener.transform.SetParent(zappar.transform);
		ZS.FrameTransformation = new float[] { 0, 1, -1, 0 };
		var rotation = Quaternion.Euler(20, 40, 10);
		zappar.ReportMarker(3, new Vector3(0.2f, -0.1f, 1.5f), rotation);
		Host.Run(2);
		Assert.True(Vector3.Distance(new Vector3(0.2f, -0.1f, 1.5f), listener.transform.localPosition) < 1e-4f);
		Assert.True(Quaternion.Angle(rotation, listener.transform.localRotation) < 0.1f);
		// A lost report leaves the listener at its last pose and ignores the Vector3.one that
		// comes with it.
		zappar.ReportMarker(3, Vector3.one, rotation, false);
		Host.Step();
		Assert.True(Vector3.Distance(new Vector3(0.2f, -0.1f, 1.5f), listener.transform.localPosition) < 1e-4f);
	}

	[Fact]
	public void G22_StereoHeadsetRendersBothEyesIntoATextureWithTheLensConfig()
	{
		InitCore();
		HeroCore.ZapparLens.InterLensDistance = 0.07f;
		Add<GameManager>();
		Add<ZapparManager>();
		Screen.width = 1920;
		Screen.height = 1080;
		var mono = new GameObject("Mono", typeof(Camera), typeof(MonoCameraFOV), typeof(AudioListener));
		var headset = Add<HeadsetManager>();
		headset.monoCamera = mono;
		headset.useStereo = true;
		headset.maxEyeFOVInner = 40;
		headset.maxEyeFOVOuter = 50;
		headset.maxEyeFOVTop = headset.maxEyeFOVBottom = 45;
		Host.Run(2);
		Camera Eye(string name) => headset.transform.Find(name).GetComponent<Camera>();
		Camera left = Eye("LeftCamera"), right = Eye("RightCamera");
		Assert.False(mono.GetComponent<Camera>().enabled);
		Assert.Equal(0.07f, ZS.HeadsetParameters[0]);
		// The two eyes split the screen into left and right halves of one shared texture.
		Assert.Equal(new Rect(0, 0, 0.5f, 1), left.rect);
		Assert.Equal(new Rect(0.5f, 0, 0.5f, 1), right.rect);
		Assert.Same(left.targetTexture, right.targetTexture);
		// The shared texture is full screen, 1920 by 1080, in RGB565.
		Assert.Equal((1920, 1080, RenderTextureFormat.RGB565), (left.targetTexture.width, left.targetTexture.height, left.targetTexture.format));
		Assert.Equal(-0.03f, left.transform.position.x, 4);
		// The two off-centre projections mirror each other: m02 has equal size and opposite sign
		// in the two eyes and is not zero.
		Assert.Equal(-left.projectionMatrix.m02, right.projectionMatrix.m02, 4);
		Assert.NotEqual(0, left.projectionMatrix.m02);
		// The eye cameras carry no copy of the mono camera's MonoCameraFOV or AudioListener.
		Assert.Null(left.GetComponent<MonoCameraFOV>());
		Assert.Null(left.GetComponent<AudioListener>());
		Assert.Null(right.GetComponent<MonoCameraFOV>());
		Assert.Null(right.GetComponent<AudioListener>());
		// An orthographic DistortionCamera draws the eye texture on a mesh.
		var distortion = GameObject.Find("DistortionCamera");
		Assert.True(distortion.GetComponent<Camera>().orthographic);
		Assert.Same(left.targetTexture, distortion.GetComponentInChildren<MeshRenderer>().material.mainTexture);
	}

	[Fact]
	public void G22_MonoCameraFieldOfViewFollowsTheCameraFrame()
	{
		Add<ZapparManager>();
		Screen.width = 480;
		Screen.height = 640;
		var camera = new GameObject("Mono", typeof(Camera), typeof(MonoCameraFOV)).GetComponent<Camera>();
		ZS.FrameTransformation = new float[] { 0, 1, -1, 0 };
		Host.Run(2);
		// At 480x640 the expected field of view is 2 * atan(0.64), about 65.2 degrees; widening
		// the screen to 960 scales the tangent by 640/960 to 0.4096, giving about 44.6 degrees.
		Assert.Equal(2 * Mathf.Atan(0.5f * 640 / 500f) * Mathf.Rad2Deg, camera.fieldOfView, 3);
		Screen.width = 960;
		Host.Step();
		Assert.Equal(2 * Mathf.Atan(0.5f * 480 / 500f * 640 / 960) * Mathf.Rad2Deg, camera.fieldOfView, 3);
	}

	[Fact]
	public void G23_TapAtTheTopFocusesAndAtTheBottomTogglesShortExposure()
	{
		Add<TriggerAutoFocus>();
		Screen.height = 1000;
		void Tap(float y)
		{
			Input.mousePosition = new Vector3(10, y);
			Input.SetMouseButton(0, true);
			Host.Step();
			Input.SetMouseButton(0, false);
			Host.Step();
		}
		// Mouse y grows upward, so a tap at 800 of 1000 is near the top and focuses once, while a
		// tap at 100 turns short exposure on and leaves the focus count at 1.
		Tap(800);
		Assert.Equal((1, false), (ZS.AutoFocusCount, ZS.ShortExposure));
		Tap(100);
		Assert.Equal((1, true), (ZS.AutoFocusCount, ZS.ShortExposure));
	}

	[Fact]
	public void G24_DeviceSelectsTheQualityCategoryAndReferencesFollowIt()
	{
		// Four cores at 1850 MHz with 1500 MB of memory, a profile that ends up with Good, quality
		// level 3.
		SystemInfo.processorCount = 4;
		SystemInfo.processorFrequency = 1850;
		SystemInfo.systemMemorySize = 1500;
		var manager = Make<QualityManager>(q =>
		{
			q.defaultCategory = QualityManager.Category.Fastest;
			var selector = q.qualitySelector = q.gameObject.AddComponent<DeviceQualitySelector>();
			// The dictionary is created from the field's declared type, read by reflection, so it
			// matches what the selector expects.
			var table = (IDictionary)Activator.CreateInstance(typeof(DeviceQualitySelector).GetField("categoryForDevice", BindingFlags.Instance | BindingFlags.NonPublic).FieldType);
			table[QualityManager.Device.AndroidS3] = QualityManager.Category.Fast;
			table[QualityManager.Device.AndroidS5] = QualityManager.Category.Good;
			table[QualityManager.Device.AndroidUnknown] = QualityManager.Category.Fantastic;
			Set(selector, "categoryForDevice", table);
		});
		// Quality stays at level 0 until the first step, which sets Good and level 3 and raises
		// one change event.
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		var changed = 0;
		manager.OnQualityChanged += () => changed++;
		Host.Step();
		Assert.Equal((QualityManager.Category.Good, 3, 1), (manager.CurrentCategory, QualitySettings.GetQualityLevel(), changed));

		var reference = new GameObjectQualityReference();
		GameObjectRef Ref(string name) { var r = new GameObjectRef(); Set(r, "reference", new GameObject(name)); return r; }
		// Good has its own reference, "rich"; under Fast, Value falls back to defaultReference,
		// "plain".
		Set(reference, "defaultReference", Ref("plain"));
		var refs = (IDictionary)Get<object>(reference, "serializedReferences");
		refs[QualityManager.Category.Good] = Ref("rich");
		Assert.Equal("rich", reference.Value.name);
		manager.SetQualityLevel(QualityManager.Category.Fast);
		Assert.Equal("plain", reference.Value.name);
		// An undefined category 9 is ignored: the category stays Fast and no change is counted,
		// leaving 2 in all.
		manager.SetQualityLevel((QualityManager.Category)9);
		Assert.Equal((QualityManager.Category.Fast, 2), (manager.CurrentCategory, changed));
	}

	[Fact]
	public void G25_ScatterPlacesCopiesOnTheMeshAndCombinesThem()
	{
		var ground = new GameObject("Ground", typeof(MeshFilter));
		ground.GetComponent<MeshFilter>().sharedMesh = new Mesh
		{
			vertices = new[] { new Vector3(-1, 0, -1), new Vector3(-1, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 0, -1) },
			normals = Enumerable.Repeat(Vector3.up, 4).ToArray(),
			tangents = Enumerable.Repeat(new Vector4(1, 0, 0, 1), 4).ToArray(),
			triangles = new[] { 0, 1, 2, 0, 2, 3 },
		};
		var rock = Host.Prefab("Rock", typeof(MeshFilter), typeof(MeshRenderer));
		// Each rock has 3 vertices and 1 triangle.
		rock.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up * 0.1f, Vector3.right * 0.1f }, triangles = new[] { 0, 1, 2 } };
		var scatter = ground.AddComponent<procedural.Scatter>();
		scatter.objects.Add(rock);
		// With the count between 5 and 6, 15 vertices and 15 indices mean five rocks of 3 each.
		scatter.CountMin = 5;
		scatter.CountMax = 6;
		scatter.UseNormals = 1;
		Host.Step();
		var combined = ground.transform.Find("CombinedScatter_Ground").GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(15, combined.vertices.Length);
		Assert.Equal(15, combined.triangles.Length);
		// Every combined vertex stays within 1.2 of the 2x2 ground quad in x and z and within 0.2
		// in y.
		Assert.All(combined.vertices, v => Assert.True(Mathf.Abs(v.x) <= 1.2f && Mathf.Abs(v.z) <= 1.2f && v.y >= -0.2f && v.y <= 0.2f, v.ToString()));
		Host.Step();
		// After the next step no Scatter_Ground object remains, only the combined mesh.
		Assert.Null(ground.transform.Find("Scatter_Ground"));

		var boulder = Host.Prefab("Boulder", typeof(MeshFilter));
		// Each boulder has 22000 vertices, so the 66000 asserted below is three copies, above the
		// 65535 that 16-bit indices can address.
		boulder.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[22000], triangles = Enumerable.Range(0, 21999).ToArray() };
		var field = new GameObject("Field", typeof(MeshFilter));
		field.GetComponent<MeshFilter>().sharedMesh = ground.GetComponent<MeshFilter>().sharedMesh;
		var boulders = field.AddComponent<procedural.Scatter>();
		boulders.objects.Add(boulder);
		boulders.CountMin = 3;
		boulders.CountMax = 4;
		Host.Step();
		Assert.Equal(66000, field.transform.Find("CombinedScatter_Field").GetComponent<MeshFilter>().sharedMesh.vertexCount);
	}

	[Fact]
	public void G26_CheatPopupOpensOnQuickTapsAndItsButtonsChangeLevelCurrencyAndInvincibility()
	{
		Game(3);
		Add<CheatManager>();
		Add<EventSystem>();
		Set(game, "saveHandle", HeroCore.SaveModule.GetGlobalSaveHandle()); // the selected save slot
		var info = ScriptableObject.CreateInstance<PlayerInfo>();
		Set(Add<PlayerManager>(), "heroPlayerInfo", info);
		info.Load();
		var panel = Host.Prefab<CheatPopup>("CheatPanel");
		panel.gameObject.AddComponent<Canvas>();
		var mode = Add<CheatMode>();
		mode.cheatPanelPrefab = panel.gameObject;
		// Three Space presses with gap seconds after each; 0.6 s gaps do not open the panel, while
		// 0.1 s gaps do.
		void Taps(float gap)
		{
			for (int i = 0; i < 3; i++)
			{
				Input.SetKey(KeyCode.Space, true);
				Host.Step();
				Input.SetKey(KeyCode.Space, false);
				Host.RunSeconds(gap);
			}
		}
		Taps(0.6f);
		Assert.Null(mode.GetComponentInChildren<CheatPopup>());
		Taps(0.1f);
		var popup = mode.GetComponentInChildren<CheatPopup>();
		// The open popup shows its ui object and turns off CheatMode's listening for taps.
		Assert.True(popup.IsEnabled && Get<GameObject>(popup, "ui").activeSelf && !mode.listenTouch);

		Get<InputField>(popup, "levelSelector").text = "7";
		popup.OnLevelClicked();
		Assert.Equal(7, game.CurrentLevel);
		// The currency cheat gives 50 and writes that amount to the single PlayerData file under
		// persistentDataPath.
		popup.OnVibraniumClicked();
		Assert.Equal(50, PlayerManager.Instance.Curency);
		Assert.Contains("\"numberCurency\": 50", File.ReadAllText(Directory.GetFiles(Application.persistentDataPath, "PlayerData*", SearchOption.AllDirectories).Single()));
		// The handler relabels the currently selected button, so a button with a TMP label is
		// selected before it is clicked.
		var button = new GameObject("Invincible", typeof(Button));
		new GameObject("Label", typeof(TextMeshProUGUI)).transform.SetParent(button.transform);
		EventSystem.current.SetSelectedGameObject(button);
		button.GetComponent<Button>().onClick.AddListener(popup.OnPlayerInvincibleClicked);
		button.GetComponent<Button>().onClick.Invoke();
		Assert.True(gameplay.Player.isInvincible);
		Assert.Equal(CheatPopup.TXT_DISABLE, button.GetComponentInChildren<TextMeshProUGUI>().text);
		// Weapon 1 puts a power-up token into the scene within 10.
		Add<CheatWeapons>().UseWeapon(1);
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType<PowerUpRepresentation>() != null, 10));

		// Back destroys the popup, which Unity's == null shows, and CheatMode listens for taps
		// again.
		popup.Back();
		Host.Step();
		Assert.True(popup == null && mode.listenTouch);
	}

	/// <summary>
	/// A static property driven through the cheat system under the name Speed.
	/// </summary>
	[Cheat("Speed")] static int CheatSpeed { get; set; }

	[Fact]
	public void G26_CheatManagerListsTheGamesCheatsAndTheirContentRunsThem()
	{
		Add<CheatManager>();
		Host.Step();
		var content = Add<CheatContent>();
		content.text = Add<TextMeshProUGUI>("Label");
		content.inputField = new GameObject("Field", typeof(TMP_InputField), typeof(UI.UInputField)).GetComponent<UI.UInputField>();
		// The listed label adds the cheat's key binding in parentheses after its name.
		content.Init(Manager<CheatManager>.Instance.GetCheats().Single(c => c.name == "Toggle Cheat Panel"));
		Assert.Equal("Toggle Cheat Panel(LeftAlt+C)", content.text.text);

		var speed = typeof(WorldTests).GetProperty(nameof(CheatSpeed), BindingFlags.Static | BindingFlags.NonPublic);
		// The property cheat is built by hand from the property's attribute rather than picked
		// from the manager's list.
		content.Init(new CheatManager.PropertyCheatInfo(speed.GetCustomAttribute<CheatAttribute>(), typeof(WorldTests), speed));
		content.inputField.Input.text = "7";
		content.ActivateCheat();
		Assert.Equal(7, CheatSpeed);
	}

	[Fact]
	public void F10_CameraAccessAnswersThroughTheCallbackObject()
	{
		var receiver = Add<Receiver>("Setup");
		// The callback object is named Setup and the method ReceivedCamAccess, and the answer
		// arrives as the string "True" or "False".
		MiscWrapper.HasCameraAccess("Setup", "ReceivedCamAccess");
		Assert.Equal("True", receiver.answer);
		AndroidJavaObject.PermissionsGranted = false;
		MiscWrapper.HasCameraAccess("Setup", "ReceivedCamAccess");
		Assert.Equal("False", receiver.answer);
	}

	[Fact]
	public void G27_RotatorsSpinnerAndHoverMoveTheirObjects()
	{
		var plain = Add<SelfRotate>();
		plain.rotationsSpeed = 90;
		var wave = Add<IXSARIA.SelfRotate>();
		wave.Speed = 90;
		wave.VectorRot = Vector3.up;
		wave.UseWave = true;
		wave.SinFreq = 1;
		wave.SinAmp = 0.5f;
		var core = Add<HeroVisionCore.Engine.Utils.SelfRotate>();
		core.Speed = 90;
		var hover = Add<HoveringBehavior>();
		hover.transform.position = Vector3.up;
		var spin = Add<SpinFigure>();
		// After one second at 90 degrees per second, each of the three rotators reaches a yaw of
		// 90, checked to whole degrees.
		Host.RunSeconds(1);
		foreach (var t in new Component[] { plain, wave, core })
			Assert.Equal(90, t.transform.eulerAngles.y, 0);
		// The wave rotator also bobs its local y by 0.5 * sin(time).
		Assert.Equal(0.5f * Mathf.Sin(Time.time), wave.transform.localPosition.y, 2);
		var offset = hover.transform.position - Vector3.up;
		// The hover object ends between 0.1 and 2.1 away from where it started.
		Assert.True(offset.magnitude > 0.1f && offset.magnitude < 2.1f);
		var idle = spin.transform.eulerAngles.x;
		// The idle figure is tilted more than 10 degrees about x, and a drag with Mouse X lowers
		// that tilt.
		Assert.True(idle > 10, idle.ToString());
		Input.SetMouseButton(0, true);
		Host.Step();
		Input.SetAxis("Mouse X", 2);
		Host.Step();
		Assert.True(spin.transform.eulerAngles.x < idle, spin.transform.eulerAngles.x.ToString());
	}

	[Fact]
	public void G27_SelfDestructionAndEffectHelpers()
	{
		var timed = Make<SelfDestruct>(d => d.delay = 1);
		var fx = Add<SelfDestructFX>();
		var burst = new GameObject("Burst", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		burst.transform.SetParent(fx.transform);
		var main = burst.main;
		main.duration = 2;
		main.loop = false;
		var sparks = Add<ParticleSystem>("Sparks");
		sparks.gameObject.AddComponent<ParticleSystemRenderer>();
		var near = Add<SelfActivateFX>();
		near.systems = new[] { sparks };
		// Sparks emit only with the main camera within 2 of the object at z 5: from z 0 the camera
		// is 5 away and they stay off, and from z 4 it is 1 away and they turn on.
		near.distance = 2;
		near.transform.position = new Vector3(0, 0, 5);
		// The MainCamera tag is what makes this camera Camera.main.
		var eye = new GameObject("Eye", typeof(Camera)) { tag = "MainCamera" };
		var sorted = Add<HeroVisionCore.Engine.Utils.ParticleSortingLayer>();
		sparks.transform.SetParent(sorted.transform);
		var order = Add<MaterialOrder>();
		order.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		order.Z = 3100;
		Host.Run(3);
		Assert.False(sparks.enableEmission);
		// ParticleSortingLayer puts the child's renderer on the ParticleUI layer, and
		// MaterialOrder turns Z 3100 into the material's render queue.
		Assert.Equal("ParticleUI", sparks.GetComponent<Renderer>().sortingLayerName);
		Assert.Equal(3100, order.GetComponent<MeshRenderer>().material.renderQueue);
		eye.transform.position = new Vector3(0, 0, 4);
		Host.Step();
		Assert.True(sparks.enableEmission);
		// The timed object still exists 0.8 s later and is gone 0.2 s after that, while fx
		// outlives it and is gone once its 2-second burst has ended.
		Host.RunSeconds(0.8f);
		Assert.True(timed != null && fx != null);
		Host.RunSeconds(0.2f);
		Assert.True(timed == null && fx != null);
		Host.RunSeconds(1.1f);
		Assert.True(fx == null);
	}

	[Fact]
	public void G27_SceneSettingsPointsPodiumScreensAndAnimationEvents()
	{
		Add<AudioManager>();
		var listener = Add<AudioListener>();
		var settings = Make<SetTargetFPS>(f => f.targetFrameRate = 45);
		Set(settings.gameObject.AddComponent<SetAudioListener>(), "sceneAudioListener", listener);
		var point = Add<Waypoint>();
		Set(point, "radius", 0.5f);
		var spawn = Add<Gameplay.SpawnPoint>();
		Set(spawn, "randomization", new Vector3(1, 0, 2));
		spawn.transform.position = Vector3.one;
		var podium = Make<ChangeFigures>();
		var head = Make<VRUIManager>();
		Get<Camera>(head, "eventCamera").transform.rotation = Quaternion.Euler(0, 30, 0);
		var over = Add<GameOverScreen>();
		over.gameObject.SetActive(false);
		var animation = Add<UIWrapperAnimationEvent>();
		var events = 0;
		animation.OnHideHelmetEvent += () => events++;
		animation.OnAnimationDone += () => events += 10;
		Host.Step();

		Assert.Equal(45, Application.targetFrameRate);
		Assert.Same(listener, AudioManager.GetCurrentAudioListener());
		// Across twenty draws, the waypoint stays within its 0.5 radius on each axis, and the
		// spawn point stays within ±1 in x, 0 in y and ±2 in z of its position.
		for (int i = 0; i < 20; i++)
		{
			var p = point.RandomizedPosition;
			Assert.True(Mathf.Abs(p.x) <= 0.5f && Mathf.Abs(p.y) <= 0.5f && Mathf.Abs(p.z) <= 0.5f);
			var s = spawn.Get - Vector3.one;
			Assert.True(Mathf.Abs(s.x) <= 1 && s.y == 0 && Mathf.Abs(s.z) <= 2);
		}
		GameObject Figure(string name) => Get<GameObject>(podium, name);
		// ChangeToHand followed by ChangeToDamageToken leaves only damageToken shown;
		// ChangeToIronMan then shows bumblebee and hides the token.
		podium.ChangeToHand();
		podium.ChangeToDamageToken();
		Assert.Equal(new[] { false, false, true }, new[] { "bumblebee", "hand", "damageToken" }.Select(n => Figure(n).activeSelf));
		podium.ChangeToIronMan();
		Assert.Equal(new[] { true, false }, new[] { "bumblebee", "damageToken" }.Select(n => Figure(n).activeSelf));
		// Show turns the screen to the event camera's 30-degree yaw.
		over.Show();
		Assert.True(over.gameObject.activeSelf);
		Assert.Equal(30, over.transform.eulerAngles.y, 2);
		over.Hide();
		Assert.False(over.gameObject.activeSelf);
		animation.HideHelmet();
		animation.AnimationDone();
		// HideHelmet adds 1 and AnimationDone adds 10, so a total of 11 means each event fired
		// exactly once.
		Assert.Equal(11, events);
	}
}
