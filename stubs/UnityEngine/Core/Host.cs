// Stand-in for the Unity player itself (not a Unity API): the host runs frames, resets the engine and makes content in code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Host
	{
		public static float DeltaTime = 1f / 30f;
		public static bool LogToConsole;
		public static int MaxLogs = 1000;
		public static readonly List<string> Logs = new List<string>();
		public static string LastOpenedUrl;
		public static bool QuitRequested;
		public static NetworkReachability InternetReachability;
		public static RuntimePlatform Platform;
		public static SystemLanguage SystemLanguage;
		public static string PersistentDataPath { get; set; }
		public static string StreamingAssetsPath { get; set; }
		public static List<string> ResourceFolders;
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();

		public static event Action FixedStep;
		public static event Action Updated;
		public static event Action EndOfFrame;
		public static event Action OnReset;

		static Host() { Defaults(); }

		static void Defaults()
		{
			DeltaTime = 1f / 30f;
			LastOpenedUrl = null;
			QuitRequested = false;
			InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Platform = RuntimePlatform.WindowsEditor;
			SystemLanguage = SystemLanguage.English;
			PersistentDataPath = Path.Combine(Path.GetTempPath(), "HeroVision", "Persistent");
			StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			ResourceFolders = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };
		}

		// One frame: Time, due async work, Start, FixedUpdate, FixedStep, Update, Updated, Invoke, coroutines,
		// LateUpdate, WaitForEndOfFrame coroutines, EndOfFrame, deferred Destroy.
		public static void Step()
		{
			Time.Advance();
			EngineLoop.RunLater();
			EngineLoop.StartPending();
			// FixedUpdate is broadcast once per Step here, and WaitForFixedUpdate coroutines
			// resume once with it, whatever the frame time. Unity instead runs FixedUpdate zero or
			// more times per frame to keep to its fixed timestep.
			EngineLoop.Broadcast("FixedUpdate", Running);
			FixedStep?.Invoke();
			EngineCoroutines.Resume(0);
			EngineLoop.Broadcast("Update", Running);
			Updated?.Invoke();
			EngineLoop.RunInvokes();
			EngineCoroutines.Resume(1);
			EngineLoop.Broadcast("LateUpdate", Running);
			EngineCoroutines.Resume(2);
			EndOfFrame?.Invoke();
			EngineLoop.RunDestroys();
		}

		static bool Running(Component c) => c.enabledSent && c.started;

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		public static void RunSeconds(float seconds)
		{
			double end = Time.t + seconds - 1e-6;
			for (int i = 0; i < 10000000 && Time.t < end; i++) Step();
		}

		// Sends a message (OnApplicationPause(true), OnApplicationFocus, ...) to every running component.
		public static void SendToAll(string message, object arg = null)
		{
			foreach (var c in EngineLoop.comps.ToArray()) if (!c.destroyed && c.enabledSent) EngineLoop.Send(c, message, arg);
		}

		public static void Reset()
		{
			for (int i = 0; i < 3; i++)
			{
				foreach (var o in Object.all.ToArray()) if (o is GameObject g && g.transform.parent is null) EngineLoop.Kill(o);
				foreach (var o in Object.all.ToArray()) if (!(o is Transform)) EngineLoop.Kill(o);
			}
			foreach (var o in Object.all) o.destroyed = true;
			Object.all.Clear();
			Object.nextId = 0;
			EngineLoop.Clear();
			EngineCoroutines.running.Clear();
			scenes.Clear();
			SceneManager.Reset();
			Resources.Reset();
			PlayerPrefs.DeleteAll();
			Time.Reset();
			Application.Reset();
			Debug.Reset();
			Defaults();
			Logs.Clear();
			OnReset?.Invoke();
		}

		public static void RegisterScene(string name, Action build)
		{
			int i = scenes.FindIndex(s => s.name == name);
			if (i < 0) scenes.Add((name, build)); else scenes[i] = (name, build);
		}
		public static void RegisterResource(string path, Object asset) => Resources.Add(Resources.registered, path, asset);

		public static GameObject Prefab(string name, params Type[] components)
		{
			EngineLoop.prefabDepth++;
			try { return new GameObject(name, components); }
			finally { EngineLoop.prefabDepth--; }
		}

		// A prefab with T whose null serialized reference fields (of the game's own classes) get blank placeholders
		// (an abstract type gets its first concrete subclass by name).
		public static T Prefab<T>(string name = null) where T : Component
		{
			EngineLoop.prefabDepth++;
			try
			{
				var c = new GameObject(name ?? typeof(T).Name).AddComponent<T>();
				foreach (var f in EngineSerial.Fields(c.GetType()))
					if (!EngineSerial.Stub(f.DeclaringType) && typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is null)
					{
						var p = Placeholder(f.FieldType, f.Name, c.transform);
						if (!(p is null)) f.SetValue(c, p);
					}
				return c;
			}
			finally { EngineLoop.prefabDepth--; }
		}

		static Object Placeholder(Type t, string name, Transform parent)
		{
			if (t.IsAbstract) t = t.Assembly.GetTypes().Concat(typeof(Object).Assembly.GetTypes())
				.Where(x => !x.IsAbstract && !x.ContainsGenericParameters && t.IsAssignableFrom(x)).OrderBy(x => x.FullName, StringComparer.Ordinal).FirstOrDefault();
			if (t == null) return null;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var g = new GameObject(name);
				g.transform.SetParent(parent, false);
				return t == typeof(GameObject) ? g : (Object)g.AddComponent(t);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.CreateInstance(t);
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			var o = (Object)EngineSerial.New(t);
			o.name = name;
			return o;
		}

		internal static void AddLog(LogType type, string message, string stackTrace)
		{
			var line = type + ": " + message;
			Logs.Add(line);
			if (Logs.Count > MaxLogs) Logs.RemoveRange(0, Logs.Count - MaxLogs);
			if (LogToConsole) Console.Error.WriteLine(string.IsNullOrEmpty(stackTrace) ? line : line + "\n" + stackTrace);
		}
	}
}
