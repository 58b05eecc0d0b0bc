/*
 * Damper built on Unity's SmoothDamp, with one reach time for every axis, 5 seconds by default.
 * The velocity field carries speed between calls, and both overloads read and write it.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "Smooth Damper")]
	public class CameraSmoothDamper : CameraDamper
	{
		[Inspect]
		public float reachTime = 5.0f;
		private Vector3 velocity;

		public override Vector3 Process(Vector3 from, Vector3 to, float delta)
		{
			return Vector3.SmoothDamp(from, to, ref velocity, reachTime, float.MaxValue, delta);
		}

		public override Quaternion Process(Quaternion from, Quaternion to, float delta)
		{
			// Rotations are damped one Euler angle at a time with SmoothDampAngle, which takes the
			// short way across 0 and 360.
			float x = Mathf.SmoothDampAngle(from.eulerAngles.x, to.eulerAngles.x, ref velocity.x, reachTime, float.MaxValue, delta);
			float y = Mathf.SmoothDampAngle(from.eulerAngles.y, to.eulerAngles.y, ref velocity.y, reachTime, float.MaxValue, delta);
			float z = Mathf.SmoothDampAngle(from.eulerAngles.z, to.eulerAngles.z, ref velocity.z, reachTime, float.MaxValue, delta);

			return Quaternion.Euler(x, y, z);
		}
	}
}
