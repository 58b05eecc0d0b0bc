// Stand-in for Unity's UnityEngine.AnimationCurve, Keyframe and WrapMode: Hermite curves with tangents.
using System;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	[Serializable]
	public struct Keyframe
	{
		[SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;

		public Keyframe(float time, float value) : this(time, value, 0F, 0F) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
		public float time { get => m_Time; set => m_Time = value; }
		public float value { get => m_Value; set => m_Value = value; }
		public float inTangent { get => m_InTangent; set => m_InTangent = value; }
		public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve;
		[SerializeField] WrapMode m_PreInfinity = WrapMode.ClampForever, m_PostInfinity = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() : this(new Keyframe[0]) { }

		public Keyframe[] keys
		{
			get => (Keyframe[])m_Curve.Clone();
			set { m_Curve = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time)); }
		}
		public Keyframe this[int index] => m_Curve[index];
		public int length => m_Curve.Length;
		public WrapMode preWrapMode { get => m_PreInfinity; set => m_PreInfinity = value; }
		public WrapMode postWrapMode { get => m_PostInfinity; set => m_PostInfinity = value; }

		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Curve.Length && m_Curve[i].time < key.time) i++;
			if (i < m_Curve.Length && m_Curve[i].time == key.time) return -1;
			var list = new System.Collections.Generic.List<Keyframe>(m_Curve);
			list.Insert(i, key);
			m_Curve = list.ToArray();
			return i;
		}
		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i >= 0 && m_Curve.Length > 1)
			{
				Keyframe prev = m_Curve[Math.Max(i - 1, 0)], next = m_Curve[Math.Min(i + 1, m_Curve.Length - 1)];
				float m1 = Slope(prev, m_Curve[i]), m2 = Slope(m_Curve[i], next);
				float m = i == 0 ? m2 : i == m_Curve.Length - 1 ? m1 : 0.5F * m1 + 0.5F * m2;
				m_Curve[i].inTangent = m_Curve[i].outTangent = m;
			}
			return i;
		}
		static float Slope(Keyframe a, Keyframe b) => b.time - a.time == 0F ? 0F : (b.value - a.value) / (b.time - a.time);
		public int MoveKey(int index, Keyframe key) { RemoveKey(index); int i = AddKey(key); return i >= 0 ? i : index; }
		public void RemoveKey(int index)
		{
			var list = new System.Collections.Generic.List<Keyframe>(m_Curve);
			list.RemoveAt(index);
			m_Curve = list.ToArray();
		}

		public float Evaluate(float time)
		{
			int n = m_Curve.Length;
			if (n == 0) return 0F;
			Keyframe first = m_Curve[0], last = m_Curve[n - 1];
			float span = last.time - first.time;
			if (time < first.time || time > last.time)
			{
				WrapMode mode = time < first.time ? m_PreInfinity : m_PostInfinity;
				if (span == 0F || (mode != WrapMode.Loop && mode != WrapMode.PingPong)) return time < first.time ? first.value : last.value;
				time = first.time + (mode == WrapMode.Loop ? Mathf.Repeat(time - first.time, span) : Mathf.PingPong(time - first.time, span));
			}
			int i = 0;
			while (i < n - 2 && time >= m_Curve[i + 1].time) i++;
			if (n == 1) return first.value;
			Keyframe l = m_Curve[i], r = m_Curve[i + 1];
			float dx = r.time - l.time, t = 0F, m0 = 0F, m1 = 0F;
			if (dx != 0F) { t = (time - l.time) / dx; m0 = l.outTangent * dx; m1 = r.inTangent * dx; }
			if (float.IsInfinity(m0) || float.IsInfinity(m1) || float.IsNaN(m0) || float.IsNaN(m1)) return l.value;
			float t2 = t * t, t3 = t2 * t;
			return (2F * t3 - 3F * t2 + 1F) * l.value + (t3 - 2F * t2 + t) * m0 + (t3 - t2) * m1 + (-2F * t3 + 3F * t2) * r.value;
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0.0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0.0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0.0f, 0.0f), new Keyframe(timeEnd, valueEnd, 0.0f, 0.0f));
		}
	}
}
