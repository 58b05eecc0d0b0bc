/*
 * Field-of-view stage that replaces the incoming value with a fixed angle, 60 degrees unless
 * changed in the inspector, whatever earlier stages set.
 */
using Inspector;
using UnityEngine;

namespace Cameraman
{
	[AddComponentMenu("")]
	[Descriptor(Name = "Fixed Field of View")]
	public class CameraFixedFieldOfView : CameraFieldOfView
	{
		[Inspect, RangeValue(0.0f, 360.0f)]
		public float fieldOfView = 60.0f;

		public override CameraTransform Process(CameraTransform transform)
		{
			transform.fieldOfView = fieldOfView;
			return transform;
		}
	}
}
