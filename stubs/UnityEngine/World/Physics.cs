// Stand-in for Unity's Physics queries (rays, sphere casts, overlaps) against the live Sphere/BoxColliders, and the per-frame
// trigger pass: any overlapping pair of live colliders where at least one is a trigger gets OnTriggerEnter/Stay/Exit on both
// GameObjects (no Rigidbody needed, unlike Unity), then Rigidbodies are integrated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
		const float Inf = float.PositiveInfinity;
		const QueryTriggerInteraction G = QueryTriggerInteraction.UseGlobal;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public static bool queriesHitTriggers = true;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static Physics()
		{
			Host.FixedStep += Step;
			Host.OnReset += () => { touching.Clear(); gravity = new Vector3(0, -9.81f, 0); queriesHitTriggers = true; };
		}
		internal static void Hook() { }

		static List<Collider> Live(int mask, QueryTriggerInteraction q)
		{
			bool trig = q == QueryTriggerInteraction.Collide || q == G && queriesHitTriggers;
			return Object.FindObjectsOfType<Collider>().Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0 && (trig || !c.isTrigger)).ToList();
		}

		static List<RaycastHit> Hits(Vector3 o, Vector3 d, float r, float max, int mask, QueryTriggerInteraction q)
		{
			var l = new List<RaycastHit>(); d = d.normalized;
			foreach (var c in Live(mask, q))
				if (c.Cast(o, d, r, out float t, out Vector3 n) && t <= max) l.Add(new RaycastHit { point = c.Closest(o + d * t), normal = n, distance = t, collider = c });
			l.Sort((a, b) => a.distance.CompareTo(b.distance));
			return l;
		}
		static bool First(List<RaycastHit> l, out RaycastHit hit) { hit = l.Count > 0 ? l[0] : default; return l.Count > 0; }

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> Hits(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> First(Hits(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		public static bool Raycast(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> Hits(origin, direction, 0, maxDistance, layerMask, queryTriggerInteraction).ToArray();
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> Raycast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> First(Hits(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		public static bool SphereCast(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> Hits(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> Hits(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> Live(layerMask, queryTriggerInteraction).Where(c => (c.Closest(position) - position).sqrMagnitude <= radius * radius).ToArray();
		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G)
			=> OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;

		static bool Overlap(Collider a, Collider b)
		{
			if (b is SphereCollider) (a, b) = (b, a);
			if (a is SphereCollider s) { var c = s.C; float r = s.R; return (b.Closest(c) - c).sqrMagnitude <= r * r; }
			// Any pair without a sphere is tested only by whether the two bounds boxes intersect,
			// whereas Unity tests the actual collider shapes, so rotated boxes can report overlaps
			// here that Unity would not.
			return a.bounds.Intersects(b.bounds);
		}

		static void Step()
		{
			foreach (var body in Object.FindObjectsOfType<Rigidbody>()) body.Integrate(Time.deltaTime);
			// Every live collider on every layer takes part in the trigger pass, whereas Unity
			// also skips layer pairs that its layer collision matrix turns off.
			var all = Live(AllLayers, QueryTriggerInteraction.Collide);
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b)) { now.Add((a, b)); now.Add((b, a)); }
				}
			foreach (var p in now) Send(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in touching) if (!now.Contains(p) && p.Item1.Live && p.Item2.Live) Send(p, "OnTriggerExit");
			touching = now;
		}

		static void Send((Collider, Collider) p, string message)
		{
			var (self, other) = p;
			if (self == null || other == null) return;
			self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			var body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}
	}
}
