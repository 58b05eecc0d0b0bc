/*
 * Orienter that copies the target's orientation, then turns it by a fixed Euler offset applied
 * about world axes. Position is untouched, and with no target the rotation passes through.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "Reference Orienter", Description = "Take the orientation of a target.")]
	public class CameraReferenceOrienter : CameraOrienter
	{
		[Inspect, CreateDerived]
		public CameraTarget target;
		[Inspect]
		public Vector3 eulerOffset;

		public override CameraTransform Process(CameraTransform transform)
		{
			if(target != null)
			{
				transform.rotation = Quaternion.Euler(eulerOffset) * target.GetOrientation();
			}
			return transform;
		}
	}
}
