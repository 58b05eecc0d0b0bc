// Stand-in for Unity's Screen: a host-settable device screen (default 1920x1080 landscape); portrait/landscape orientation
// swaps width and height as a device does.
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		static ScreenOrientation o;
		static Screen() { Defaults(); Host.OnReset += Defaults; }
		static void Defaults()
		{
			width = 1920; height = 1080; dpi = 96; o = ScreenOrientation.LandscapeLeft; sleepTimeout = SleepTimeout.SystemSetting; fullScreen = true;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}

		public static int width { get; set; }
		public static int height { get; set; }
		public static float dpi { get; set; }
		public static int sleepTimeout { get; set; }
		public static bool fullScreen { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		/// <summary>
		/// The safe area here is always the whole screen, whereas Unity can report a smaller rect
		/// on devices with cutouts.
		/// </summary>
		public static Rect safeArea => new Rect(0, 0, width, height);
		/// <summary>
		/// The refresh rate here is fixed at 60, whereas Unity reports the display's actual rate.
		/// </summary>
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }

		public static ScreenOrientation orientation
		{
			get => o;
			set
			{
				o = value;
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
				if (portrait && width > height || landscape && height > width) (width, height) = (height, width);
			}
		}
	}
}
