// Stand-in for Unity's UnityEngine.SceneManagement: a scene is loaded by running the builder the host registered (Host.RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		internal int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }

		SceneManager.Data D => SceneManager.scenes.TryGetValue(m_Handle, out var d) ? d : null;
		public int handle => m_Handle;
		public string name => D?.name;
		/// <summary>
		/// The path is built from a fixed folder and the scene name; Unity gives the scene's real
		/// asset path.
		/// </summary>
		public string path => D == null ? null : "Assets/Scenes/" + D.name + ".unity";
		public int buildIndex => D?.buildIndex ?? -1;
		public bool isLoaded => D != null;
		public int rootCount => GetRootGameObjects().Length;
		public bool IsValid() => D != null;

		public GameObject[] GetRootGameObjects()
		{
			int h = m_Handle;
			return Object.all.OfType<GameObject>().Where(g => !g.destroyed && g.transform.parent is null && g.sceneHandle == h).ToArray();
		}

		public bool Equals(Scene other) => m_Handle == other.m_Handle;
		public override bool Equals(object other) => other is Scene s && Equals(s);
		public override int GetHashCode() => m_Handle;
		public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;
		public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;
	}

	public class SceneManager
	{
		internal sealed class Data { public string name; public int buildIndex; }

		internal const int DontDestroyHandle = 1;
		internal static readonly Dictionary<int, Data> scenes = new Dictionary<int, Data>();
		static readonly List<int> loaded = new List<int>();
		static int active, building, nextHandle;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		static SceneManager() { Reset(); }

		// The scene that new objects go to: the one being built, else the active one; none while a prefab is built.
		internal static int CreationHandle => EngineLoop.prefabDepth > 0 ? 0 : building != 0 ? building : active;

		internal static void Reset()
		{
			scenes.Clear();
			loaded.Clear();
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
			scenes[DontDestroyHandle] = new Data { name = "DontDestroyOnLoad", buildIndex = -1 };
			nextHandle = 2;
			building = 0;
			active = Add("Untitled", -1);
		}

		static int Add(string name, int buildIndex)
		{
			scenes[nextHandle] = new Data { name = name, buildIndex = buildIndex };
			loaded.Add(nextHandle);
			return nextHandle++;
		}

		public static int sceneCount => loaded.Count;
		public static int sceneCountInBuildSettings => Host.scenes.Count;
		public static Scene GetActiveScene() => new Scene(active);
		public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
		/// <summary>
		/// Only the name is matched, and an unmatched name yields handle 0, an invalid scene; Unity
		/// also accepts a scene path here.
		/// </summary>
		public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(h => scenes[h].name == name));
		public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(loaded.FirstOrDefault(h => scenes[h].buildIndex == buildIndex));

		public static bool SetActiveScene(Scene scene)
		{
			if (!loaded.Contains(scene.m_Handle)) return false;
			var old = new Scene(active);
			active = scene.m_Handle;
			if (old != scene) activeSceneChanged?.Invoke(old, scene);
			return true;
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Request(() => Load(Index(sceneName), sceneName, mode));
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Request(() => Load(sceneBuildIndex, null, mode));

		static int Index(string sceneName) => Host.scenes.FindIndex(s => s.name == sceneName);

		// Unity loads it in the next frame; asked for while a scene is built (from an Awake), after that scene's objects started.
		static void Request(Action load)
		{
			if (building == 0) EngineLoop.Later(load); else EngineLoop.Later(() => EngineLoop.Later(load));
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Async(() => Load(Index(sceneName), sceneName, mode), true);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Async(() => Load(sceneBuildIndex, null, mode), true);
		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!loaded.Contains(scene.m_Handle) || loaded.Count < 2) return null;
			return Async(() => Unload(scene.m_Handle), false);
		}

		// Done on a later frame; a load waits while allowSceneActivation is false.
		static AsyncOperation Async(Action work, bool activation)
		{
			var op = new AsyncOperation();
			void Run()
			{
				if (activation && !op.allowSceneActivation) { op.m_Progress = 0.9f; EngineLoop.Later(Run); return; }
				work();
				op.Complete();
			}
			EngineLoop.Later(Run);
			return op;
		}

		static void Load(int index, string name, LoadSceneMode mode)
		{
			// A scene that is not in the build (not registered by the host) loads nothing.
			if (index < 0 || index >= Host.scenes.Count)
			{
				Debug.LogError(name == null ? "Scene with build index " + index + " couldn't be loaded." : "Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			name = Host.scenes[index].name;
			if (mode == LoadSceneMode.Single)
				foreach (var h in loaded.ToArray()) Unload(h);
			int handle = Add(name, index);
			var scene = new Scene(handle);
			if (mode == LoadSceneMode.Single || active == 0)
			{
				Time.levelLoad = Time.t;
				SetActiveScene(scene);
			}
			int was = building;
			building = handle;
			try { Host.scenes[index].build?.Invoke(); }
			finally { building = was; }
			sceneLoaded?.Invoke(scene, mode);
		}

		static void Unload(int handle)
		{
			if (!loaded.Contains(handle)) return;
			foreach (var g in new Scene(handle).GetRootGameObjects()) EngineLoop.Kill(g);
			loaded.Remove(handle);
			if (active == handle) active = loaded.Count > 0 ? loaded[0] : 0;
			sceneUnloaded?.Invoke(new Scene(handle));
			scenes.Remove(handle);
		}
	}
}
