/*
 * Another CameraModifier kind that leaves Process for each subclass to write.
 */
namespace Cameraman
{
	public abstract class CameraCollider : CameraModifier
	{
		public abstract override CameraTransform Process(CameraTransform transform);
	}
}
