/*
 * Base for the orientation stage; CameraContext holds two of these and can blend their rotations.
 */
namespace Cameraman
{
	public abstract class CameraOrienter : CameraModifier
	{
		public abstract override CameraTransform Process(CameraTransform transform);
	}
}
