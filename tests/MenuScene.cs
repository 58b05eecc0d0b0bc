// Base of the menu tests: HeroCore on blank configs, the managers of the menu scene, views and a slot's save files.
using System;
using System.Reflection;
using Audio;
using HeroVisionCore.Engine.Achievement;
using HeroVisionCore.Engine.Core;
using HeroVisionCore.Engine.Progression;
using Torrotor.Framework.AssetBundle;
using TMPro;
using UI;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class MenuTest : EngineTest
{
	// HeroCore's configs as blank assets with empty lists.
	class Loader : IAssetLoader
	{
		public IAssetRequest<T> GetAsset<T>(AssetPath path) where T : Object
		{
			// JsonUtility skips keys a type lacks, so this one string serves every config type.
			// Each of these list fields that a type has starts as an empty list.
			var asset = ScriptableObject.CreateInstance(typeof(T));
			JsonUtility.FromJsonOverwrite("{\"database\":[],\"powerUpGroups\":[],\"enemies\":[],\"wave\":[]}", asset);
			// The cast goes through Object because C# won't convert a ScriptableObject straight to
			// a T that is only constrained to Object.
			return new Request<T>((T)(Object)asset);
		}
		class Request<T> : IAssetRequest<T>
		{
			public Request(T asset) { Asset = asset; }
			public T Asset { get; }
			public object Current => null;
			/// <summary>
			/// The asset is ready from construction, so iterating the request ends at once.
			/// </summary>
			public bool MoveNext() => false;
			public void Reset() { }
			public void Unload() { }
		}
	}

	protected static string Text(object o, string field) => Get<TextMeshProUGUI>(o, field).text;

	protected static void Views(params Type[] types)
	{
		// View<T> is a static non-public generic on EngineTest, so it is bound per runtime type
		// here. Its one argument is null, meaning no setup of the view.
		foreach (var t in types) typeof(EngineTest).GetMethod(nameof(View), BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(t).Invoke(null, new object[] { null });
	}

	protected GameManager game;
	protected ProgressionId[] slots;

	// HeroCore with config, the managers of the menu scene (more adds its own after the audio), the tutorials and
	// achievements listed (wire edits the achievements' and the game's prefabs), the podium in the menu scene; then a
	// frame, profile "0000" and the global data.
	protected void Managers(string config, string tutorials, string achievements, Action more = null, Action<AchievementManager, GameManager> wire = null)
	{
		HeroCore.Init(Json<HeroCoreConfig>(config), new Loader());
		// Read after Init, since the id list comes from the config just loaded.
		slots = HeroCore.ProgressionModule.AllProgressionIds;
		var ui = Host.Prefab<UIManager>();
		// Cleared on the prefab before instantiating, so the instance starts without a camera
		// prefab.
		Set(ui, "cameraPrefab", null);
		Object.Instantiate(ui);
		new GameObject("Audio").AddComponent<AudioManager>();
		more?.Invoke();
		new GameObject("Analytics").AddComponent<AnalyticManager>();
		new GameObject("Weapons").AddComponent<WeaponManager>();
		new GameObject("Bases").AddComponent<BaseManager>();
		Object.Instantiate(Host.Prefab<PlayerManager>());
		var tutorialManager = Host.Prefab<TutorialManager>();
		// The config is edited on the prefab before Instantiate so the copy carries it. tutorials
		// is a comma-joined list of JSON objects.
		JsonUtility.FromJsonOverwrite("{\"m_TutorialConfigList\":[" + tutorials + "]}", Get<TutorialManagerConfig>(tutorialManager, "mTutorialModuleConfig"));
		Object.Instantiate(tutorialManager);
		var achievementManager = Host.Prefab<AchievementManager>();
		JsonUtility.FromJsonOverwrite("{\"playerAchievements\":[" + achievements + "]}", Get<AchievementsListTemplate>(achievementManager, "achievementsListtemplate"));
		var gameManager = Host.Prefab<GameManager>();
		// This runs before either prefab is instantiated, so its edits reach the instances.
		wire?.Invoke(achievementManager, gameManager);
		Object.Instantiate(achievementManager);
		game = Object.Instantiate(gameManager);
		var podium = Host.Prefab<ChangeFigures>();
		// The podium is created only when the menu scene is loaded, not here.
		Host.RegisterScene("BumblebeeMenuScene", () => Object.Instantiate(podium));
		Host.Step();
		Preference.Load("0000");
		game.LoadGlobalData();
	}

	// A slot's save files as the game writes them.
	protected void Save(int slot, object data, string file)
	{
		// The slot's "progression" entry is created on the first save only, before its save handle
		// is used. slot indexes slots, so it must be below slots.Length.
		if (!HeroCore.ProgressionModule.ProgressionDataExists(slots[slot], "progression"))
			HeroCore.ProgressionModule.SetProgressionData(slots[slot], "progression", new ProgressionInstance());
		HeroCore.ProgressionModule.GetProgressionSaveHandle(slots[slot]).SaveTextFile(file, data);
	}
}
