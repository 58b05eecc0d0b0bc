/*
 * Keeps the camera out of geometry by sweeping a sphere from the target toward the camera. On a
 * hit against the mask's layers, it places the camera one radius off the hit surface.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "Sphere Collider", Description = "A collider that is a sphere projection to move towards the target.")]
	public class CameraSphereCollider : CameraCollider
	{
		[Inspect, CreateDerived]
		public CameraTarget target;
		[Inspect]
		public LayerMask mask;
		[SerializeField]
		private float radius = 0.5f;

		[Inspect]
		public float Radius
		{
			get
			{
				return radius;
			}
			set
			{
				// Negative radii are clamped to zero.
				radius = Mathf.Clamp(value, 0.0F, float.MaxValue);
			}
		}

		public override CameraTransform Process(CameraTransform transform)
		{
			if(target == null) return transform;

			Vector3 point = target.GetPosition();
			Vector3 direction = transform.position - point;
			direction.Normalize();
			Ray ray = new Ray(point, direction);
			RaycastHit hit;
			// The sweep reaches one radius beyond the camera. Example: target at the origin,
			// camera at (0,0,-10), radius 0.5, and a wall hit at z -4 with normal (0,0,1); the
			// camera moves to (0,0,-3.5).
			if(Physics.SphereCast(ray, radius, out hit, Vector3.Distance(point, transform.position) + radius, mask.value))
			{
				transform.position = hit.point + hit.normal * radius;
			}

			return transform;
		}
	}
}
