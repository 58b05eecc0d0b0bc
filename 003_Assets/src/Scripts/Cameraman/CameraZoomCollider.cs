/*
 * Pulls the camera in toward its target when a ray cast from the target to the camera hits
 * anything on the mask's layers.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "Zoom Collider", Description = "A collider that zoom towards a target when a collision is in between")]
	public class CameraZoomCollider : CameraCollider
	{
		[Inspect, CreateDerived]
		public CameraTarget target;
		[Inspect]
		public float offset;
		[Inspect]
		public LayerMask mask;

		public override CameraTransform Process(CameraTransform transform)
		{
			if(target == null) return transform;

			Vector3 point = target.GetPosition();
			Vector3 direction = transform.position - point;
			direction.Normalize();
			Ray ray = new Ray(point, direction);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit, Vector3.Distance(point, transform.position), mask.value))
			{
				// Places the camera offset short of the hit along the same line: a hit at 4 with
				// offset 0.5 leaves it 3.5 from the target.
				transform.position = (hit.distance - offset) * direction + point;
			}

			return transform;
		}
	}
}
