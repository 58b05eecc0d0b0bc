/*
 * Base for the shake stage, which CameraContext applies after rotation damping so the shake is not
 * smoothed.
 */
namespace Cameraman
{
	public abstract class CameraShaker : CameraModifier
	{
		public abstract override CameraTransform Process(CameraTransform transform);
	}
}
