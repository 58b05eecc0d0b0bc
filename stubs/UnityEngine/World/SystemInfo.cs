// Stand-in for Unity's SystemInfo: plain values of a device that the host may set (reset by Host.Reset).
namespace UnityEngine
{
	public static class SystemInfo
	{
		static SystemInfo() { Defaults(); Host.OnReset += Defaults; }
		static void Defaults()
		{
			deviceModel = "Stand-in Device"; deviceName = "stand-in"; deviceUniqueIdentifier = "0123456789abcdef0123456789abcdef";
			operatingSystem = "Stand-in OS"; processorType = "Stand-in CPU"; graphicsDeviceName = "Stand-in GPU";
			systemMemorySize = 4096; graphicsMemorySize = 1024; processorCount = 8; processorFrequency = 2400;
			supportsGyroscope = supportsAccelerometer = true; batteryLevel = -1;
		}
		public static string deviceModel { get; set; }
		public static string deviceName { get; set; }
		public static string deviceUniqueIdentifier { get; set; }
		public static string operatingSystem { get; set; }
		public static string processorType { get; set; }
		public static string graphicsDeviceName { get; set; }
		public static int systemMemorySize { get; set; }
		public static int graphicsMemorySize { get; set; }
		public static int processorCount { get; set; }
		public static int processorFrequency { get; set; }
		public static bool supportsGyroscope { get; set; }
		public static bool supportsAccelerometer { get; set; }
		public static float batteryLevel { get; set; }
	}
}
