/*
 * Orienter that aims the camera from its current position at the target's position, with world up,
 * then turns it by a fixed Euler offset. It reads the position set by earlier stages.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "Look At Orienter", Description = "Simply look at a target.")]
	public class CameraLookAtOrienter : CameraOrienter
	{
		[Inspect, CreateDerived]
		public CameraTarget target;
		[Inspect]
		public Vector3 eulerOffset;

		public override CameraTransform Process(CameraTransform transform)
		{
			if(target != null)
			{
				// The offset is multiplied on the left, so it turns about world axes rather than
				// the camera's own axes.
				transform.rotation = Quaternion.Euler(eulerOffset) * Quaternion.LookRotation(target.GetPosition() - transform.position, Vector3.up);
			}
			return transform;
		}
	}
}
