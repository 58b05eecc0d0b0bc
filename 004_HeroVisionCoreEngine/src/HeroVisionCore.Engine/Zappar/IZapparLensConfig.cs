/*
 * Read-only lens geometry and distortion values; unlike the settable lens interface, it has no
 * Android-specific vertical offset.
 */
namespace HeroVisionCore.Engine.Zappar
{
	public interface IZapparLensConfig
	{
#region DEFAULT_LENS
        float InterLensDistance { get; }

        float VerticalDistanceToLensCenter { get; }

        float TheiPhoneXVerticalDistanceToLensCenter { get; }

        float ScreenToLensDistance { get; }
        float DistortionK1 { get; }
        float DistortionK2 { get; }
        #endregion
	}
}
