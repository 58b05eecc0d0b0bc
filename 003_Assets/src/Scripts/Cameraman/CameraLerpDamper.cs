/*
 * Damper that covers a fixed share of the remaining gap each call, that share being strength times
 * delta.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "Lerp Damper")]
	public class CameraLerpDamper : CameraDamper
	{
		[Inspect]
		public float strength = 5.0f;

		/// <summary>
		/// With strength 5 and delta 0.02 the share is 0.1, a tenth of the gap. Lerp clamps, so a
		/// delta of 0.2 or more snaps straight to the target.
		/// </summary>
		public override Vector3 Process(Vector3 from, Vector3 to, float delta)
		{
			return Vector3.Lerp(from, to, strength * delta);
		}

		public override Quaternion Process(Quaternion from, Quaternion to, float delta)
		{
			return Quaternion.Lerp(from, to, strength * delta);
		}
	}
}
