namespace HeroVisionCore.Engine.Utils
{
	// The hash of an id's string, the same in every process and on every machine (FNV-1a): ids keep it in save folders and configs.
	internal static class StableHash
	{
		public static int Of(string text)
		{
			var hash = 2166136261u;
			foreach (var c in text)
				hash = unchecked((hash ^ c) * 16777619u);
			return unchecked((int) hash);
		}
	}
}
