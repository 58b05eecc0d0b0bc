// Stand-in for Unity's UnityEngine.Random: seeded xorshift128 like Unity's, reseeded to 0 on Host.Reset.
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State { [SerializeField] internal uint s0, s1, s2, s3; }

		static State s;
		/// <summary>
		/// Unity seeds from the clock at startup, so its sequences differ from run to run; here
		/// every run, and every reset, replays seed 0's sequence.
		/// </summary>
		static Random() { InitState(0); Host.OnReset += () => InitState(0); }

		public static State state { get => s; set => s = value; }
		public static void InitState(int seed)
		{
			s.s0 = (uint)seed;
			s.s1 = s.s0 * 1812433253u + 1;
			s.s2 = s.s1 * 1812433253u + 1;
			s.s3 = s.s2 * 1812433253u + 1;
		}
		static uint Next()
		{
			uint t = s.s0 ^ (s.s0 << 11);
			s.s0 = s.s1; s.s1 = s.s2; s.s2 = s.s3;
			return s.s3 = s.s3 ^ (s.s3 >> 19) ^ t ^ (t >> 8);
		}

		public static float value => (Next() & 0x007FFFFF) * (1.0f / 8388607.0f);
		public static float Range(float minInclusive, float maxInclusive) { float t = value; return t * minInclusive + (1.0f - t) * maxInclusive; }
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive) return (int)(minInclusive + Next() % (uint)(maxExclusive - minInclusive));
			if (minInclusive > maxExclusive) return (int)(minInclusive - Next() % (uint)(minInclusive - maxExclusive));
			return minInclusive;
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1.0f, 1.0f), a = Range(0.0f, 2.0f * Mathf.PI), r = Mathf.Sqrt(1.0f - z * z);
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}
		public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1.0f / 3.0f);
		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = Range(0.0f, 2.0f * Mathf.PI);
				return new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * Mathf.Sqrt(value);
			}
		}
		public static Quaternion rotation => Quaternion.Normalize(new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)));
	}
}
