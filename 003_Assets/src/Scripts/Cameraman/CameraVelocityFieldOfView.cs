/*
 * Widens the field of view as the camera moves faster. Speed between the two velocity bounds is
 * mapped onto the field-of-view bounds, and the value eases toward that goal with SmoothDamp. The
 * previous field keeps the last frame's position so speed can be measured.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "Velocity Field of View")]
	public class CameraVelocityFieldOfView : CameraFieldOfView
	{
		[Inspect, RangeValue(0.0f, 360.0f)]
		public float minFieldOfView = 60.0f;
		[Inspect, RangeValue(0.0f, 360.0f)]
		public float maxFieldOfView = 90.0f;
		[SerializeField]
		private float minVelocity = 0.0f;
		[SerializeField]
		private float maxVelocity = 5.0f;
		[Inspect, RangeValue(0.0f, 4.0f)]
		public float smooth = 0.25f;
		private float velocity;
		/// <summary>
		/// Starts at the origin, so the first update measures speed from there.
		/// </summary>
		private Vector3 previous = Vector3.zero;

		[Inspect]
		public float MinVelocity
		{
			get
			{
				return minVelocity;
			}
			set
			{
				// The minimum stays between 0 and the maximum, and the maximum stays at or above
				// the minimum, so the span used below is never negative.
				minVelocity = Mathf.Clamp(value, 0.0F, MaxVelocity);
			}
		}

		[Inspect]
		public float MaxVelocity
		{
			get
			{
				return maxVelocity;
			}
			set
			{
				maxVelocity = Mathf.Clamp(value, MinVelocity, float.MaxValue);
			}
		}

		public override CameraTransform Process(CameraTransform transform)
		{
			// A paused or zero time step returns early, leaving previous unchanged.
			if(Time.deltaTime <= 0.0F) return transform;
			// Example: speed 2.5 with velocity bounds 0 and 5 gives t = 0.5, a goal of 75 between
			// 60 and 90. Epsilon prevents a divide by zero when the two bounds are equal.
			float t = Mathf.Clamp((Vector3.Magnitude(transform.position - previous) / Time.deltaTime - MinVelocity) / Mathf.Max(MaxVelocity - MinVelocity, Mathf.Epsilon), 0.0F, 1.0F);

			transform.fieldOfView = Mathf.SmoothDamp(transform.fieldOfView, Mathf.Lerp(minFieldOfView, maxFieldOfView, t), ref velocity, smooth);
			previous = transform.position;
			return transform;
		}
	}
}
