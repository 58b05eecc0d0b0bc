/*
 * Fixed camera target: value is the position and, read as Euler degrees, also the orientation,
 * e.g. (0,90,0) gives that point and a 90-degree yaw.
 */
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Inspector.Descriptor(Name = "Value Target")]
	public class CameraValueTarget : CameraTarget
	{
		[Inspector.Inspect]
		public Vector3 value;

		#region CameraTarget Methods

		public override Vector3 GetPosition()
		{
			return value;
		}

		public override Quaternion GetOrientation()
		{
			return Quaternion.Euler(value);
		}

        #endregion
	}
}
