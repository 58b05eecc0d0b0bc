/*
 * Positioner that puts the camera exactly on its target's position each update and leaves rotation
 * and field of view alone. With no target, the transform passes through unchanged.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "Fixed Positioner", Description = "Simply follow a target.")]
	public class CameraFixedPositioner : CameraPositioner
	{
		[Inspect, CreateDerived]
		public CameraTarget target;

		public override CameraTransform Process(CameraTransform transform)
		{
			if(target != null)
			{
				transform.position = target.GetPosition();
			}
			return transform;
		}
	}
}
