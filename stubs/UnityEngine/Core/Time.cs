// Stand-in for Unity's UnityEngine.Time: advanced one fixed step a frame by Host.Step, never by the wall clock.
namespace UnityEngine
{
	public partial class Time
	{
		internal static double t, ut, rt, levelLoad;
		static float dt, udt;

		public static float time => (float)t;
		public static double timeAsDouble => t;
		public static float deltaTime => dt;
		public static float unscaledTime => (float)ut;
		public static float unscaledDeltaTime => udt;
		/// <summary>
		/// Returns deltaTime unsmoothed, unlike Unity, which averages it over recent frames.
		/// </summary>
		public static float smoothDeltaTime => dt;
		public static float fixedTime => (float)t;
		public static float fixedDeltaTime { get; set; }
		/// <summary>
		/// Only stored here: Advance never caps deltaTime with it, as Unity does.
		/// </summary>
		public static float maximumDeltaTime { get; set; }
		public static float timeScale { get; set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => (float)rt;
		public static double realtimeSinceStartupAsDouble => rt;
		public static float timeSinceLevelLoad => (float)(t - levelLoad);

		static Time() { Reset(); }

		internal static void Advance()
		{
			udt = Host.DeltaTime;
			dt = udt * timeScale;
			t += dt;
			ut += udt;
			rt += udt;
			frameCount++;
		}

		internal static void Reset()
		{
			t = ut = rt = levelLoad = 0;
			udt = dt = Host.DeltaTime;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
