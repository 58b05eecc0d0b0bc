// Stand-in for Unity's QualitySettings: the level list (Unity's classic six by default, host-settable) and the chosen level.
namespace UnityEngine
{
	public static class QualitySettings
	{
		static int level;
		static QualitySettings() { Defaults(); Host.OnReset += Defaults; }
		static void Defaults()
		{
			names = new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
			level = 3; antiAliasing = 0; vSyncCount = 1; shadowDistance = 40;
		}
		public static string[] names { get; set; }
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; }
		public static float shadowDistance { get; set; }
		public static int GetQualityLevel() => level;
		/// <summary>
		/// Unlike Unity, the other settings keep their values here.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { if (index >= 0 && index < names.Length) level = index; }
	}
}
