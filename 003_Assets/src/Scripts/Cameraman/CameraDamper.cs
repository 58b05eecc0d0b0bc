/*
 * Base for components that ease a position or rotation from a current value toward a target over
 * one time step.
 */
using UnityEngine;

namespace Cameraman
{
	public abstract class CameraDamper : ComponentMonoBehaviour
	{
		public abstract Vector3 Process(Vector3 from, Vector3 to, float delta);
		public abstract Quaternion Process(Quaternion from, Quaternion to, float delta);
	}
}
