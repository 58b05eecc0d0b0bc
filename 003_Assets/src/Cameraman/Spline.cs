using UnityEngine;

namespace Pathing
{
	/// <summary>
	/// A Catmull-Rom spline through control points given in local space; t runs from 0 to 1 along it.
	/// </summary>
	public class Spline : MonoBehaviour
	{
		// Samples a segment when projecting.
		private const int Resolution = 16;

		public Vector3[] points = new Vector3[0];

		/// <summary>
		/// The point of the spline nearest to point, moved offset along the spline (in world units); t is its parameter.
		/// </summary>
		public Vector3 Project(Vector3 point, float offset, out float t)
		{
			int count = (points.Length - 1) * Resolution;
			float[] lengths = new float[count + 1];
			float best = float.MaxValue;
			float along = 0;
			Vector3 previous = GetPosition(0);
			for(int i = 1; i <= count; i++)
			{
				Vector3 next = GetPosition((float)i / count);
				Vector3 segment = next - previous;
				float length = segment.magnitude;
				float u = length > 0 ? Mathf.Clamp01(Vector3.Dot(point - previous, segment) / (length * length)) : 0;
				float distance = (previous + segment * u - point).sqrMagnitude;
				if(distance < best)
				{
					best = distance;
					along = lengths[i - 1] + u * length;
				}
				lengths[i] = lengths[i - 1] + length;
				previous = next;
			}

			along = Mathf.Clamp(along + offset, 0, lengths[count]);
			int k = 1;
			while(k < count && lengths[k] < along)
			{
				k++;
			}
			float span = lengths[k] - lengths[k - 1];
			t = (k - 1 + (span > 0 ? (along - lengths[k - 1]) / span : 0)) / count;
			return GetPosition(t);
		}

		public Vector3 GetTangeant(float t)
		{
			Vector3 p0, p1, p2, p3;
			float u = Segment(t, out p0, out p1, out p2, out p3);
			Vector3 derivative = 0.5f * ((p2 - p0) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (2f * u) + (3f * p1 - p0 - 3f * p2 + p3) * (3f * u * u));
			return transform.TransformDirection(derivative).normalized;
		}

		public Quaternion GetOrientation(float t)
		{
			return Quaternion.LookRotation(GetTangeant(t), transform.up);
		}

		private Vector3 GetPosition(float t)
		{
			Vector3 p0, p1, p2, p3;
			float u = Segment(t, out p0, out p1, out p2, out p3);
			Vector3 local = 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
			return transform.TransformPoint(local);
		}

		// The four control points around t, and t within their segment.
		private float Segment(float t, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3)
		{
			int last = points.Length - 1;
			float f = Mathf.Clamp01(t) * last;
			int i = Mathf.Min((int)f, last - 1);
			p0 = points[Mathf.Max(i - 1, 0)];
			p1 = points[i];
			p2 = points[i + 1];
			p3 = points[Mathf.Min(i + 2, last)];
			return f - i;
		}
	}
}
