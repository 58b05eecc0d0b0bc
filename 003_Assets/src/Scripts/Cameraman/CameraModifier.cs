/*
 * Base for pipeline stages that take a CameraTransform and return a changed one; Init is an
 * optional setup hook that does nothing unless overridden.
 */
namespace Cameraman
{
	public abstract class CameraModifier : ComponentMonoBehaviour
	{
		public abstract CameraTransform Process(CameraTransform transform);

		public virtual void Init()
		{
		}
	}
}
