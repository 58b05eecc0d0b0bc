// Stand-in for Unity's UnityEngine.Vector3: 3D vector with Unity's operators, approximate == and helpers.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Vector3 : IEquatable<Vector3>, IFormattable
	{
		public const float kEpsilon = 0.00001F;
		public const float kEpsilonNormalSqrt = 1e-15F;
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0F; }

		public float this[int index]
		{
			get => index switch { 0 => x, 1 => y, 2 => z, _ => throw new IndexOutOfRangeException("Invalid Vector3 index!") };
			set { switch (index) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; default: throw new IndexOutOfRangeException("Invalid Vector3 index!"); } }
		}
		public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }

		public static Vector3 zero => new Vector3(0F, 0F, 0F);
		public static Vector3 one => new Vector3(1F, 1F, 1F);
		public static Vector3 up => new Vector3(0F, 1F, 0F);
		public static Vector3 down => new Vector3(0F, -1F, 0F);
		public static Vector3 left => new Vector3(-1F, 0F, 0F);
		public static Vector3 right => new Vector3(1F, 0F, 0F);
		public static Vector3 forward => new Vector3(0F, 0F, 1F);
		public static Vector3 back => new Vector3(0F, 0F, -1F);
		public static Vector3 positiveInfinity => new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		public static Vector3 negativeInfinity => new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public float sqrMagnitude => x * x + y * y + z * z;
		public Vector3 normalized => Normalize(this);
		public void Normalize() => this = Normalize(this);
		public static Vector3 Normalize(Vector3 value)
		{
			float mag = Magnitude(value);
			return mag > kEpsilon ? value / mag : zero;
		}
		public static float Magnitude(Vector3 vector) => (float)Math.Sqrt(vector.x * vector.x + vector.y * vector.y + vector.z * vector.z);
		public static float SqrMagnitude(Vector3 vector) => vector.x * vector.x + vector.y * vector.y + vector.z * vector.z;
		public static float Distance(Vector3 a, Vector3 b) => Magnitude(a - b);
		public static float Dot(Vector3 lhs, Vector3 rhs) => lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
		public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
			=> new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x);
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public void Scale(Vector3 scale) { x *= scale.x; y *= scale.y; z *= scale.z; }
		public static Vector3 Min(Vector3 lhs, Vector3 rhs) => new Vector3(Mathf.Min(lhs.x, rhs.x), Mathf.Min(lhs.y, rhs.y), Mathf.Min(lhs.z, rhs.z));
		public static Vector3 Max(Vector3 lhs, Vector3 rhs) => new Vector3(Mathf.Max(lhs.x, rhs.x), Mathf.Max(lhs.y, rhs.y), Mathf.Max(lhs.z, rhs.z));
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 d = target - current;
			float sqdist = d.sqrMagnitude;
			if (sqdist == 0 || (maxDistanceDelta >= 0 && sqdist <= maxDistanceDelta * maxDistanceDelta)) return target;
			return current + d / (float)Math.Sqrt(sqdist) * maxDistanceDelta;
		}
		public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
		{
			float sqrmag = vector.sqrMagnitude;
			if (sqrmag <= maxLength * maxLength) return vector;
			return vector / (float)Math.Sqrt(sqrmag) * maxLength;
		}
		public static Vector3 Project(Vector3 vector, Vector3 onNormal)
		{
			float sqrMag = Dot(onNormal, onNormal);
			return sqrMag < Mathf.Epsilon ? zero : onNormal * Dot(vector, onNormal) / sqrMag;
		}
		public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal)
		{
			float sqrMag = Dot(planeNormal, planeNormal);
			return sqrMag < Mathf.Epsilon ? vector : vector - planeNormal * Dot(vector, planeNormal) / sqrMag;
		}
		public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal) => -2F * Dot(inNormal, inDirection) * inNormal + inDirection;
		public static float Angle(Vector3 from, Vector3 to)
		{
			float denominator = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (denominator < kEpsilonNormalSqrt) return 0F;
			return (float)Math.Acos(Mathf.Clamp(Dot(from, to) / denominator, -1F, 1F)) * Mathf.Rad2Deg;
		}
		public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis) => Angle(from, to) * Mathf.Sign(Dot(axis, Cross(from, to)));

		static Vector3 OrthoNormal(Vector3 n)
		{
			if (Math.Abs(n.z) > 0.70710678f) { float k = 1F / Mathf.Sqrt(n.y * n.y + n.z * n.z); return new Vector3(0, -n.z * k, n.y * k); }
			float q = 1F / Mathf.Sqrt(n.x * n.x + n.y * n.y);
			return new Vector3(-n.y * q, n.x * q, 0);
		}
		static Vector3 Turn(Vector3 axis, float radians, Vector3 v) => Quaternion.AngleAxis(radians * Mathf.Rad2Deg, axis) * v;
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
		public static Vector3 SlerpUnclamped(Vector3 a, Vector3 b, float t)
		{
			float am = a.magnitude, bm = b.magnitude;
			if (am < kEpsilon || bm < kEpsilon) return LerpUnclamped(a, b, t);
			float mag = am + (bm - am) * t, dot = Dot(a, b) / (am * bm);
			if (dot > 1F - kEpsilon) return LerpUnclamped(a, b, t);
			if (dot < -1F + kEpsilon) return Turn(OrthoNormal(a / am), Mathf.PI * t, a / am) * mag;
			return Turn(Cross(a, b).normalized, (float)Math.Acos(dot) * t, a / am) * mag;
		}
		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float am = current.magnitude, bm = target.magnitude;
			if (am <= kEpsilon || bm <= kEpsilon) return MoveTowards(current, target, maxMagnitudeDelta);
			Vector3 an = current / am, bn = target / bm;
			float dot = Dot(an, bn), delta = bm - am;
			if (dot > 1F - kEpsilon) return MoveTowards(current, target, maxMagnitudeDelta);
			float mag = delta > 0 ? am + Math.Min(delta, maxMagnitudeDelta) : am - Math.Min(-delta, maxMagnitudeDelta);
			if (dot < -1F + kEpsilon) return Turn(OrthoNormal(an), maxRadiansDelta, an) * mag;
			return Turn(Cross(an, bn).normalized, Math.Min(maxRadiansDelta, (float)Math.Acos(dot)), an) * mag;
		}
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
			=> SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed)
			=> SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Mathf.Max(0.0001F, smoothTime);
			float omega = 2F / smoothTime;
			float x = omega * deltaTime;
			float exp = 1F / (1F + x + 0.48F * x * x + 0.235F * x * x * x);
			Vector3 change = current - target, originalTo = target;
			float maxChange = maxSpeed * smoothTime;
			float sqrmag = change.sqrMagnitude;
			if (sqrmag > maxChange * maxChange) change = change / (float)Math.Sqrt(sqrmag) * maxChange;
			target = current - change;
			Vector3 temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			Vector3 output = target + (change + temp) * exp;
			if (Dot(originalTo - current, output - originalTo) > 0)
			{
				output = originalTo;
				currentVelocity = (output - originalTo) / deltaTime;
			}
			return output;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static bool operator ==(Vector3 lhs, Vector3 rhs)
		{
			float dx = lhs.x - rhs.x, dy = lhs.y - rhs.y, dz = lhs.z - rhs.z;
			return dx * dx + dy * dy + dz * dz < kEpsilon * kEpsilon;
		}
		public static bool operator !=(Vector3 lhs, Vector3 rhs) => !(lhs == rhs);
		public override bool Equals(object other) => other is Vector3 v && Equals(v);
		public bool Equals(Vector3 other) => x == other.x && y == other.y && z == other.z;
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);

		public override string ToString() => ToString(null, null);
		public string ToString(string format) => ToString(format, null);
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (string.IsNullOrEmpty(format)) format = "F2";
			formatProvider ??= CultureInfo.InvariantCulture.NumberFormat;
			return $"({x.ToString(format, formatProvider)}, {y.ToString(format, formatProvider)}, {z.ToString(format, formatProvider)})";
		}
	}
}
