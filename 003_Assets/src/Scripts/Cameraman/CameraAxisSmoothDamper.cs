/*
 * Moves a position or rotation toward a target with Unity's SmoothDamp, giving each axis its own
 * reach time. The velocity field carries each axis's speed from one call to the next, and both
 * overloads read and write it.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "Axis Smooth Damper")]
	public class CameraAxisSmoothDamper : CameraDamper
	{
		[Inspect, Descriptor(Name = "X Axis Reach Time")]
		public float xReachTime = 0.25f;
		[Inspect, Descriptor(Name = "Y Axis Reach Time")]
		public float yReachTime = 0.25f;
		[Inspect, Descriptor(Name = "Z Axis Reach Time")]
		public float zReachTime = 0.25f;
		/// <summary>
		/// Per-axis speed kept between calls: x, y and z hold the speeds for the matching axis or
		/// Euler angle.
		/// </summary>
		private Vector3 velocity;

		public override Vector3 Process(Vector3 from, Vector3 to, float delta)
		{
			float x = Mathf.SmoothDamp(from.x, to.x, ref velocity.x, xReachTime, float.MaxValue, delta);
			float y = Mathf.SmoothDamp(from.y, to.y, ref velocity.y, yReachTime, float.MaxValue, delta);
			float z = Mathf.SmoothDamp(from.z, to.z, ref velocity.z, zReachTime, float.MaxValue, delta);

			return new Vector3(x, y, z);
		}

		public override Quaternion Process(Quaternion from, Quaternion to, float delta)
		{
			// SmoothDampAngle works on Euler angles and takes the shorter way round, so 350 eased
			// toward 10 passes through 0.
			float x = Mathf.SmoothDampAngle(from.eulerAngles.x, to.eulerAngles.x, ref velocity.x, xReachTime, float.MaxValue, delta);
			float y = Mathf.SmoothDampAngle(from.eulerAngles.y, to.eulerAngles.y, ref velocity.y, yReachTime, float.MaxValue, delta);
			float z = Mathf.SmoothDampAngle(from.eulerAngles.z, to.eulerAngles.z, ref velocity.z, zReachTime, float.MaxValue, delta);

			return Quaternion.Euler(x, y, z);
		}
	}
}
