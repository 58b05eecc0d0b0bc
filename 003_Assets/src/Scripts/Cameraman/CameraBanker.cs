/*
 * A CameraModifier kind whose subclasses must each supply their own Process.
 */
namespace Cameraman
{
	public abstract class CameraBanker : CameraModifier
	{
		public abstract override CameraTransform Process(CameraTransform transform);
	}
}
