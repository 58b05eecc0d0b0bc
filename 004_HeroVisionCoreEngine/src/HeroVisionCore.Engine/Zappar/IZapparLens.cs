/*
 * Settable lens geometry and distortion values, including extra vertical offsets for the Android
 * platform and for one specific device.
 */
namespace HeroVisionCore.Engine.Zappar
{
	public interface IZapparLens
	{
#region DEFAULT_LENS
        float InterLensDistance { get; set; }

        float VerticalDistanceToLensCenter { get; set; }
        float VerticalDistanceToLensCenterAndroid { get; set; }
        float TheiPhoneXVerticalDistanceToLensCenter { get; set; }

        float ScreenToLensDistance { get; set; }
        float DistortionK1 { get; set; }
        float DistortionK2 { get; set; }
        #endregion
	}
}
