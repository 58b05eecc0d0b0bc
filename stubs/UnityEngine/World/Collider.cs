// Stand-in for Unity's Collider, SphereCollider and BoxCollider: world-space shapes for the stand-in's queries and triggers.
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool isTrigger;
		protected Collider() { Physics.Hook(); }
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		/// <summary>
		/// Computed even for a disabled collider or inactive object, where Unity gives empty
		/// bounds.
		/// </summary>
		public abstract Bounds bounds { get; }
		public Vector3 ClosestPoint(Vector3 position) => Closest(position);
		internal bool Live => this != null && m_Enabled && gameObject.activeInHierarchy;
		// closest world point of the shape (the point itself when inside)
		internal abstract Vector3 Closest(Vector3 p);
		// sweep of a sphere of radius r from o along unit d: entry distance and normal; no hit when starting inside
		internal abstract bool Cast(Vector3 o, Vector3 d, float r, out float t, out Vector3 n);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal Vector3 C => transform.TransformPoint(center);
		internal float R { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		public override Bounds bounds => new Bounds(C, Vector3.one * (2 * R));
		internal override Vector3 Closest(Vector3 p) { var c = C; var d = p - c; float r = R; return d.sqrMagnitude <= r * r ? p : c + d.normalized * r; }
		internal override bool Cast(Vector3 o, Vector3 d, float r, out float t, out Vector3 n)
		{
			var c = C; float rr = R + r; var m = o - c; float b = Vector3.Dot(m, d), q = m.sqrMagnitude - rr * rr, disc = b * b - q;
			t = 0; n = Vector3.zero;
			// q <= 0: o starts inside the grown sphere; b > 0: moving away; disc < 0: the line
			// misses.
			if (q <= 0 || b > 0 || disc < 0) return false;
			t = -b - Mathf.Sqrt(disc); n = (o + d * t - c).normalized; return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		Vector3 C => transform.TransformPoint(center);
		Vector3 H { get { var s = transform.lossyScale; return new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f; } }
		public override Bounds bounds
		{
			get
			{
				var c = C; var h = H; var q = transform.rotation; var b = new Bounds(c, Vector3.zero);
				for (int i = 0; i < 8; i++) b.Encapsulate(c + q * new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
				return b;
			}
		}
		internal override Vector3 Closest(Vector3 p)
		{
			var q = transform.rotation; var c = C; var h = H; var l = Quaternion.Inverse(q) * (p - c);
			return c + q * new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
		}
		internal override bool Cast(Vector3 o, Vector3 d, float r, out float t, out Vector3 n)
		{
			var q = transform.rotation; var iq = Quaternion.Inverse(q); var h = H + Vector3.one * r;
			Vector3 lo = iq * (o - C), ld = iq * d;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0; int axis = -1;
			t = 0; n = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(ld[i]) < 1e-8f) { if (lo[i] < -h[i] || lo[i] > h[i]) return false; continue; }
				float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i], s = -1;
				if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
			}
			// A parallel axis outside its slab already returned false; axis < 0 means every axis
			// was parallel with o inside.
			if (axis < 0 || tmin > tmax || tmin < 0) return false;
			var ln = Vector3.zero; ln[axis] = sign; n = q * ln; t = tmin; return true;
		}
	}
}
