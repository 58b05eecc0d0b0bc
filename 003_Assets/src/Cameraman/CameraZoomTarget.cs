/*
 * Camera target that slides along a direction with the mouse wheel. Each GetPosition call adds the
 * wheel input times speed to a stored offset clamped to [min, max]. It then places the point that
 * far forward from linearPosition along linearDirection's orientation. GetOrientation passes
 * linearDirection's orientation through unchanged.
 */
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "Zoom Target")]	
	public class CameraZoomTarget : CameraTarget
	{
		[Inspector.Inspect, Inspector.CreateDerived]
		public CameraTarget linearPosition;

		[Inspector.Inspect, Inspector.CreateDerived]
		public CameraTarget linearDirection;

		[Inspector.Inspect]
		public float speed;

		[Inspector.Inspect]
		public float min;

		[Inspector.Inspect]
		public float max;
		
		private float offset;

		#region CameraTarget Methods

		public override Vector3 GetPosition()
		{
			if(linearPosition == null || linearDirection == null) {
				return Vector3.zero;
			}

			// Each call adds the current wheel input again; e.g. scroll 0.1 with speed 10, min 0
			// and max 5 moves an offset of 4.5 to 5.5, clamped to 5.
			offset = Mathf.Clamp(offset + Input.GetAxis("Mouse ScrollWheel") * speed, min, max);
			return linearPosition.GetPosition() + (linearDirection.GetOrientation() * Vector3.forward * offset);
		}
		
		public override Quaternion GetOrientation()
		{
            if(linearDirection == null) {
                return Quaternion.identity;
            }

			return linearDirection.GetOrientation();
		}

        #endregion
	}
}
