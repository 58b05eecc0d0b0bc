/*
 * Exposes the lens settings kept in a JSON file on the global save handle. The constructor loads
 * that file, which the handle first creates from a default ZapparLensConfig when it is missing.
 * Each property setter changes the loaded object and at once rewrites the whole file, so values
 * persist without a separate save call. It reads HeroCore.SaveModule, so HeroCore creates it only
 * after the save module.
 */
using HeroVisionCore.Engine.Save;
using Object = UnityEngine.Object;

namespace HeroVisionCore.Engine.Zappar
{
	internal class ZapparLens : IZapparLens
	{
		#region private static

		/// <summary>
		/// Relative to the global save directory; the slash places the file, which has no
		/// extension, in a ZapparLens subfolder.
		/// </summary>
		private const string ZapparLensConfigName = "ZapparLens/ZapparLensConfig";

		#endregion

		#region private

		private ZapparLensConfig config;
		private ISaveHandle globalSaveHandle;

		#endregion

		#region constructor / Init
		public ZapparLens()
		{
			globalSaveHandle = HeroCore.SaveModule.GetGlobalSaveHandle();
			config = globalSaveHandle.LoadTextFile<ZapparLensConfig>(ZapparLensConfigName);
		}
		#endregion

		#region private

		private void SaveChange()
		{
			// Rewrites every field, so setting several properties in a row writes the file once
			// per setter.
			globalSaveHandle.SaveTextFile(ZapparLensConfigName, config);
		}

		#endregion

		#region IZapparLens implementation
		public float InterLensDistance
		{
		    get { return config.InterLensDistance; }
		    set
		    {
		        config.InterLensDistance = value;
		        SaveChange();
		    }
		}

		public float VerticalDistanceToLensCenter
		{
		    get { return config.VerticalDistanceToLensCenter; }
		    set
		    {
		        config.VerticalDistanceToLensCenter = value;
		        SaveChange();
		    }
		}

		public float VerticalDistanceToLensCenterAndroid
		{
		    get { return config.VerticalDistanceToLensCenterAndroid; }
		    set
		    {
		        config.VerticalDistanceToLensCenterAndroid = value;
		        SaveChange();
		    }
		}

		public float TheiPhoneXVerticalDistanceToLensCenter
		{
		    get { return config.TheiPhoneXVerticalDistanceToLensCenter; }
		    set
		    {
		        config.TheiPhoneXVerticalDistanceToLensCenter = value;
		        SaveChange();
		    }
		}

		public float ScreenToLensDistance
		{
		    get { return config.ScreenToLensDistance; }
		    set
		    {
		        config.ScreenToLensDistance = value;
		        SaveChange();
		    }
		}

		public float DistortionK1
		{
		    get { return config.DistortionK1; }
		    set
		    {
		        config.DistortionK1 = value;
		        SaveChange();
		    }
		}

		public float DistortionK2
		{
		    get { return config.DistortionK2; }
		    set
		    {
		        config.DistortionK2 = value;
		        SaveChange();
		    }
		}

		#endregion
	}
}
