// Stand-in for Unity's UnityEngine.Application: paths and platform facts the host sets (Host.*), OpenURL, Quit, log events.
using System;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
		Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
		ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
	}

	public sealed partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		static string Dir(string path) { Directory.CreateDirectory(path); return path; }

		public static string persistentDataPath => Dir(Host.PersistentDataPath);
		public static string streamingAssetsPath => Host.StreamingAssetsPath;
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string temporaryCachePath => Dir(Path.Combine(Path.GetTempPath(), "HeroVision", "Cache"));
		public static RuntimePlatform platform => Host.Platform;
		public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static NetworkReachability internetReachability => Host.InternetReachability;
		public static SystemLanguage systemLanguage => Host.SystemLanguage;
		/// <summary>
		/// A fixed value, where Unity returns the version set in the player settings.
		/// </summary>
		public static string version => "1.0";
		public static string identifier => "com.torrotor.herovision";
		public static string productName => "HeroVision";
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Fixed at true, unlike Unity, which gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;

		[Obsolete("Use SceneManager.GetActiveScene")]
		public static string loadedLevelName => SceneManager.GetActiveScene().name;

		/// <summary>
		/// Only records the URL in Host.LastOpenedUrl; nothing is opened, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) => Host.LastOpenedUrl = url;

		// Sends OnApplicationQuit and records the request in Host.QuitRequested; the host decides to stop.
		public static void Quit()
		{
			Host.SendToAll("OnApplicationQuit");
			Host.QuitRequested = true;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

		internal static void Reset()
		{
			logMessageReceived = null;
			targetFrameRate = -1;
			runInBackground = false;
		}
	}
}
