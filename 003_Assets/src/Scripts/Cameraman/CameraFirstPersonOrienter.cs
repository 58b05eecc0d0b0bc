/*
 * Turns the camera with the mouse. It keeps its own forward direction between frames and rebuilds
 * the rotation from that direction with world up, so no roll is applied.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "First Person Orienter")]
	public class CameraFirstPersonOrienter : CameraOrienter
	{
		[Inspect]
		public float xAxisSpeed = 5.0f;
		[Inspect]
		public float yAxisSpeed = 5.0f;
		private Vector3 forward;

		public override void Init()
		{
			// Init must run before the first Process, or forward would start as a zero vector.
			forward = Vector3.forward;
		}

		public override CameraTransform Process(CameraTransform transform)
		{
			// Mouse Y drives pitch and is negated so moving the mouse up tilts the view up; Mouse
			// X drives yaw.
			Vector3 rotation = new Vector3(-Input.GetAxis("Mouse Y") * yAxisSpeed, Input.GetAxis("Mouse X") * xAxisSpeed, 0.0F);
			rotation = transform.rotation * rotation;
			forward = Quaternion.Euler(rotation) * forward;
			transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
			return transform;
		}
	}
}
