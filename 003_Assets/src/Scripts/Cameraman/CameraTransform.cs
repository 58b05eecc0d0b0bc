/*
 * Value type holding a camera's field of view, position and rotation; each modifier stage receives
 * one and returns one. The static helpers blend two poses, or add or remove a weighted offset.
 */
using UnityEngine;

namespace Cameraman
{
	public struct CameraTransform
	{
		public float fieldOfView;
		public Vector3 position;
		public Quaternion rotation;

		public CameraTransform(float fieldOfView, Vector3 position, Quaternion rotation)
		{
			this.fieldOfView = fieldOfView;
			this.position = position;
			this.rotation = rotation;
		}

		/// <summary>
		/// Weight 0 gives A and weight 1 gives B. Lerp and Slerp clamp the weight, so values
		/// outside 0 to 1 act as the nearest end.
		/// </summary>
		public static CameraTransform Merge(CameraTransform transformA, CameraTransform transformB, float weight)
		{
			CameraTransform output = new CameraTransform(0.0f, Vector3.zero, Quaternion.identity);
			output.fieldOfView = Mathf.Lerp(transformA.fieldOfView, transformB.fieldOfView, weight);
			output.position = Vector3.Lerp(transformA.position, transformB.position, weight);
			output.rotation = Quaternion.Slerp(transformA.rotation, transformB.rotation, weight);
			return output;
		}

		/// <summary>
		/// Scales the offset by weight and adds it: a field of view of 60 plus an offset of 10 at
		/// weight 0.5 gives 65. The rotation turns by the same share of the offset rotation,
		/// measured from identity.
		/// </summary>
		public static CameraTransform Add(CameraTransform target, CameraTransform add, float weight)
		{
			CameraTransform output = new CameraTransform(0.0f, Vector3.zero, Quaternion.identity);
			output.fieldOfView = target.fieldOfView + add.fieldOfView * weight;
			output.position = target.position + add.position * weight;
			output.rotation = target.rotation * Quaternion.Slerp(Quaternion.identity, add.rotation, weight);
			return output;
		}

		/// <summary>
		/// Reverses Add for the same offset and weight: 65 minus 10 times 0.5 gives back 60. The
		/// rotation is multiplied by the same share of the inverse rotation.
		/// </summary>
		public static CameraTransform Remove(CameraTransform target, CameraTransform remove, float weight)
		{
			CameraTransform output = new CameraTransform(0.0f, Vector3.zero, Quaternion.identity);
			output.fieldOfView = target.fieldOfView - remove.fieldOfView * weight;
			output.position = target.position - remove.position * weight;
			output.rotation = target.rotation * Quaternion.Slerp(Quaternion.identity, Quaternion.Inverse(remove.rotation), weight);
			return output;
		}
	}
}
