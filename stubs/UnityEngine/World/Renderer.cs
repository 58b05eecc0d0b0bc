// Stand-in for Unity's Renderer family: materials (material/materials hand out per-renderer copies on first access, as Unity
// does), property block, sorting and shadow flags; nothing is drawn. bounds is a box of the transform's lossyScale.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		readonly HashSet<Material> owned = new HashSet<Material>();
		readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
		public string sortingLayerName = "Default";
		public int sortingLayerID, sortingOrder;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public bool receiveShadows = true;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		/// <summary>
		/// In Unity this is true only while some camera renders the renderer, but here it depends
		/// only on the enabled flag and on whether the GameObject is active.
		/// </summary>
		public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
		public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

		public Material sharedMaterial
		{
			get => m_Materials.Length > 0 ? m_Materials[0] : null;
			set { var a = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1]; a[0] = value; m_Materials = a; }
		}
		public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }
		public Material material
		{
			get { if (m_Materials.Length == 0) return null; Own(0); return m_Materials[0]; }
			set { sharedMaterial = value; if (value != null) owned.Add(value); }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
			set { sharedMaterials = value; foreach (var m in value) if (m != null) owned.Add(m); }
		}
		void Own(int i)
		{
			var m = m_Materials[i];
			if (m == null || owned.Contains(m)) return;
			m_Materials = (Material[])m_Materials.Clone();
			m_Materials[i] = m = new Material(m) { name = m.name + " (Instance)" };
			owned.Add(m);
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties) => block.CopyFrom(properties);
		public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(block);
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform rootBone;
		public Transform[] bones = new Transform[0];
	}

	public class LineRenderer : Renderer
	{
		List<Vector3> points = new List<Vector3>();
		public float startWidth = 1, endWidth = 1, widthMultiplier = 1;
		public Color startColor = Color.white, endColor = Color.white;
		public bool useWorldSpace = true, loop;
		public int positionCount
		{
			get => points.Count;
			set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); }
		}
		public void SetPosition(int index, Vector3 position) => points[index] = position;
		public Vector3 GetPosition(int index) => points[index];
		public void SetPositions(Vector3[] positions) { points.Clear(); points.AddRange(positions); }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5, startWidth = 1, endWidth = 1;
		public bool emitting = true, autodestruct;
		/// <summary>
		/// Unity's Clear removes the trail's points, but this stub keeps no points, so the call
		/// does nothing.
		/// </summary>
		public void Clear() { }
	}
}
