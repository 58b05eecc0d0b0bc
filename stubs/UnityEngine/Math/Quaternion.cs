// Stand-in for Unity's UnityEngine.Quaternion: rotations with Unity's ZXY Euler order and its conversions.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>, IFormattable
	{
		public const float kEpsilon = 0.000001F;
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public float this[int index]
		{
			get => index switch { 0 => x, 1 => y, 2 => z, 3 => w, _ => throw new IndexOutOfRangeException("Invalid Quaternion index!") };
			set { switch (index) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; case 3: w = value; break; default: throw new IndexOutOfRangeException("Invalid Quaternion index!"); } }
		}
		public void Set(float newX, float newY, float newZ, float newW) { x = newX; y = newY; z = newZ; w = newW; }
		public static Quaternion identity => new Quaternion(0F, 0F, 0F, 1F);

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs) => new Quaternion(
			lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
			lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
			lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
			lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x = rotation.x * 2F, y = rotation.y * 2F, z = rotation.z * 2F;
			float xx = rotation.x * x, yy = rotation.y * y, zz = rotation.z * z;
			float xy = rotation.x * y, xz = rotation.x * z, yz = rotation.y * z;
			float wx = rotation.w * x, wy = rotation.w * y, wz = rotation.w * z;
			return new Vector3(
				(1F - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1F - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1F - (xx + yy)) * point.z);
		}
		static bool IsEqualUsingDot(float dot) => dot > 1.0f - kEpsilon;
		public static bool operator ==(Quaternion lhs, Quaternion rhs) => IsEqualUsingDot(Dot(lhs, rhs));
		public static bool operator !=(Quaternion lhs, Quaternion rhs) => !(lhs == rhs);
		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1.0F);
			return IsEqualUsingDot(dot) ? 0.0f : Mathf.Acos(dot) * 2.0F * Mathf.Rad2Deg;
		}
		public static Quaternion Inverse(Quaternion rotation) => new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		public static Quaternion Normalize(Quaternion q)
		{
			float mag = Mathf.Sqrt(Dot(q, q));
			return mag < Mathf.Epsilon ? identity : new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}
		public void Normalize() => this = Normalize(this);
		public Quaternion normalized => Normalize(this);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float mag = axis.magnitude;
			if (mag < Vector3.kEpsilon) return identity;
			float half = angle * Mathf.Deg2Rad * 0.5F, s = Mathf.Sin(half) / mag;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(half));
		}
		public void ToAngleAxis(out float angle, out Vector3 axis)
		{
			Quaternion q = Normalize(this);
			angle = 2.0f * Mathf.Acos(Mathf.Clamp(q.w, -1F, 1F));
			if (Math.Abs(angle) < 0.000001F) axis = Vector3.right;
			else { float div = 1.0f / Mathf.Sqrt(1.0f - q.w * q.w); axis = new Vector3(q.x * div, q.y * div, q.z * div); }
			angle *= Mathf.Rad2Deg;
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
			return new Quaternion(0, Mathf.Sin(hy), 0, Mathf.Cos(hy)) * new Quaternion(Mathf.Sin(hx), 0, 0, Mathf.Cos(hx)) * new Quaternion(0, 0, Mathf.Sin(hz), Mathf.Cos(hz));
		}
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
		public Vector3 eulerAngles
		{
			get
			{
				var m = ToMatrix(this);
				Vector3 v;
				if (m[1, 2] < 0.999F && m[1, 2] > -0.999F)
					v = new Vector3(Mathf.Asin(-m[1, 2]), Mathf.Atan2(m[0, 2], m[2, 2]), Mathf.Atan2(m[1, 0], m[1, 1]));
				else if (m[1, 2] <= -0.999F)
					v = new Vector3(Mathf.PI * 0.5F, Mathf.Atan2(m[0, 1], m[0, 0]), 0F);
				else
					v = new Vector3(-Mathf.PI * 0.5F, Mathf.Atan2(-m[0, 1], m[0, 0]), 0F);
				return new Vector3(MakePositive(v.x * Mathf.Rad2Deg), MakePositive(v.y * Mathf.Rad2Deg), MakePositive(v.z * Mathf.Rad2Deg));
			}
			set => this = Euler(value);
		}
		static float MakePositive(float a)
		{
			const float negativeFlip = -0.0001f * Mathf.Rad2Deg, positiveFlip = 360.0f + negativeFlip;
			return a < negativeFlip ? a + 360.0f : a > positiveFlip ? a - 360.0f : a;
		}

		internal static float[,] ToMatrix(Quaternion q)
		{
			float x = q.x * 2, y = q.y * 2, z = q.z * 2;
			float xx = q.x * x, yy = q.y * y, zz = q.z * z, xy = q.x * y, xz = q.x * z, yz = q.y * z, wx = q.w * x, wy = q.w * y, wz = q.w * z;
			return new float[,] { { 1 - (yy + zz), xy - wz, xz + wy }, { xy + wz, 1 - (xx + zz), yz - wx }, { xz - wy, yz + wx, 1 - (xx + yy) } };
		}
		internal static Quaternion FromMatrix(float[,] m)
		{
			var q = new float[4];
			float trace = m[0, 0] + m[1, 1] + m[2, 2], root;
			if (trace > 0.0f)
			{
				root = Mathf.Sqrt(trace + 1.0f);
				q[3] = 0.5f * root;
				root = 0.5f / root;
				q[0] = (m[2, 1] - m[1, 2]) * root; q[1] = (m[0, 2] - m[2, 0]) * root; q[2] = (m[1, 0] - m[0, 1]) * root;
			}
			else
			{
				int i = 0;
				if (m[1, 1] > m[0, 0]) i = 1;
				if (m[2, 2] > m[i, i]) i = 2;
				int j = (i + 1) % 3, k = (j + 1) % 3;
				root = Mathf.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1.0f);
				q[i] = 0.5f * root;
				root = 0.5f / root;
				q[3] = (m[k, j] - m[j, k]) * root; q[j] = (m[j, i] + m[i, j]) * root; q[k] = (m[k, i] + m[i, k]) * root;
			}
			return Normalize(new Quaternion(q[0], q[1], q[2], q[3]));
		}

		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			float mag = forward.magnitude;
			if (mag < Vector3.kEpsilon) { Debug.Log("Look rotation viewing vector is zero"); return identity; }
			Vector3 z = forward / mag, x = Vector3.Cross(upwards, z);
			float xm = x.magnitude;
			if (xm >= Vector3.kEpsilon)
			{
				x /= xm;
				Vector3 y = Vector3.Cross(z, x);
				if (Mathf.Abs(y.sqrMagnitude - 1F) < 0.00001F)
					return FromMatrix(new float[,] { { x.x, y.x, z.x }, { x.y, y.y, z.y }, { x.z, y.z, z.z } });
			}
			return FromToRotation(Vector3.forward, z);
		}
		public void SetLookRotation(Vector3 view) => this = LookRotation(view);
		public void SetLookRotation(Vector3 view, Vector3 up) => this = LookRotation(view, up);

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			float fm = fromDirection.magnitude, tm = toDirection.magnitude;
			if (fm < Vector3.kEpsilon || tm < Vector3.kEpsilon) return identity;
			Vector3 from = fromDirection / fm, to = toDirection / tm, v = Vector3.Cross(from, to);
			float e = Vector3.Dot(from, to);
			var m = new float[3, 3];
			if (Math.Abs(e) > 1.0f - 0.000001f)
			{
				float ax = Math.Abs(from.x), ay = Math.Abs(from.y), az = Math.Abs(from.z);
				Vector3 p = ax < ay ? (ax < az ? Vector3.right : Vector3.forward) : (ay < az ? Vector3.up : Vector3.forward);
				Vector3 u = p - from, w = p - to;
				float c1 = 2.0f / Vector3.Dot(u, u), c2 = 2.0f / Vector3.Dot(w, w), c3 = c1 * c2 * Vector3.Dot(u, w);
				for (int i = 0; i < 3; i++)
				{
					for (int j = 0; j < 3; j++) m[i, j] = -c1 * u[i] * u[j] - c2 * w[i] * w[j] + c3 * w[i] * u[j];
					m[i, i] += 1.0f;
				}
			}
			else
			{
				float h = 1.0f / (1.0f + e), hvx = h * v.x, hvz = h * v.z, hvxy = hvx * v.y, hvxz = hvx * v.z, hvyz = hvz * v.y;
				m = new float[,] { { e + hvx * v.x, hvxy - v.z, hvxz + v.y }, { hvxy + v.z, e + h * v.y * v.y, hvyz - v.x }, { hvxz - v.y, hvyz + v.x, e + hvz * v.z } };
			}
			return FromMatrix(m);
		}
		public void SetFromToRotation(Vector3 fromDirection, Vector3 toDirection) => this = FromToRotation(fromDirection, toDirection);

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
		public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			float dot = Dot(a, b);
			if (dot < 0.0f) { dot = -dot; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
			if (dot >= 0.95f) return LerpUnclamped(a, b, t);
			float angle = Mathf.Acos(dot), sinadiv = 1.0f / Mathf.Sin(angle), sinat = Mathf.Sin(angle * t), sinaomt = Mathf.Sin(angle * (1.0f - t));
			return new Quaternion((a.x * sinaomt + b.x * sinat) * sinadiv, (a.y * sinaomt + b.y * sinat) * sinadiv,
				(a.z * sinaomt + b.z * sinat) * sinadiv, (a.w * sinaomt + b.w * sinat) * sinadiv);
		}
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
		public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			if (Dot(a, b) < 0.0F) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			return Normalize(new Quaternion(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), a.z + t * (b.z - a.z), a.w + t * (b.w - a.w)));
		}
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float angle = Angle(from, to);
			return angle == 0.0f ? to : SlerpUnclamped(from, to, Mathf.Min(1.0f, maxDegreesDelta / angle));
		}

		public override bool Equals(object other) => other is Quaternion q && Equals(q);
		public bool Equals(Quaternion other) => x == other.x && y == other.y && z == other.z && w == other.w;
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		public override string ToString() => ToString(null, null);
		public string ToString(string format) => ToString(format, null);
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (string.IsNullOrEmpty(format)) format = "F5";
			formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
			return $"({x.ToString(format, formatProvider)}, {y.ToString(format, formatProvider)}, {z.ToString(format, formatProvider)}, {w.ToString(format, formatProvider)})";
		}
	}
}
