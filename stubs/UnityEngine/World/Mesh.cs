// Stand-in for Unity's Mesh and MeshFilter: vertex data kept as arrays (handed out as copies, as Unity does); MeshFilter.mesh
// gives the filter its own copy of the shared mesh on first access.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] v = new Vector3[0], n = new Vector3[0];
		Vector4[] tan = new Vector4[0];
		Vector2[] uv0 = new Vector2[0];
		Color[] col = new Color[0];
		int[] tri = new int[0];
		static T[] C<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

		public Rendering.IndexFormat indexFormat { get; set; }
		// A 16-bit mesh refuses more vertices than its indices can reach, as Unity does.
		public Vector3[] vertices
		{
			get => C(v);
			set { if (indexFormat == Rendering.IndexFormat.UInt16 && value != null && value.Length > 65535) Debug.LogError("Mesh.vertices is too large. A mesh may not have more than 65535 vertices."); else v = C(value); }
		}
		/// <summary>
		/// These setters take arrays of any length; Unity logs an error and refuses per-vertex data
		/// whose length differs from vertexCount, and triangles that index past the vertices.
		/// </summary>
		public Vector3[] normals { get => C(n); set => n = C(value); }
		public Vector4[] tangents { get => C(tan); set => tan = C(value); }
		public Vector2[] uv { get => C(uv0); set => uv0 = C(value); }
		public Color[] colors { get => C(col); set => col = C(value); }
		public int[] triangles { get => C(tri); set => tri = C(value); }
		public int vertexCount => v.Length;
		public int subMeshCount { get; set; } = 1;
		public Bounds bounds { get; set; }

		public void Clear() { v = new Vector3[0]; n = new Vector3[0]; tan = new Vector4[0]; uv0 = new Vector2[0]; col = new Color[0]; tri = new int[0]; }
		public void RecalculateBounds()
		{
			if (v.Length == 0) { bounds = default; return; }
			var b = new Bounds(v[0], Vector3.zero);
			foreach (var p in v) b.Encapsulate(p);
			bounds = b;
		}
		public void RecalculateNormals()
		{
			var a = new Vector3[v.Length];
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				var f = Vector3.Cross(v[tri[i + 1]] - v[tri[i]], v[tri[i + 2]] - v[tri[i]]);
				a[tri[i]] += f; a[tri[i + 1]] += f; a[tri[i + 2]] += f;
			}
			for (int i = 0; i < a.Length; i++) a[i] = a[i].normalized;
			n = a;
		}
		internal Mesh Copy() => new Mesh { name = name + " Instance", v = v, n = n, tan = tan, uv0 = uv0, col = col, tri = tri, subMeshCount = subMeshCount, bounds = bounds, indexFormat = indexFormat };
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		[System.NonSerialized] Mesh owned;
		public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
		public Mesh mesh
		{
			get { if (m_Mesh == null || m_Mesh != owned) m_Mesh = owned = m_Mesh == null ? new Mesh() : m_Mesh.Copy(); return m_Mesh; }
			set => m_Mesh = owned = value;
		}
	}
}
