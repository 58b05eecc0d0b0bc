/*
 * Base for the position stage; CameraContext holds two of these and can blend their results.
 */
namespace Cameraman
{
	public abstract class CameraPositioner : CameraModifier
	{
		public abstract override CameraTransform Process(CameraTransform transform);
	}
}
