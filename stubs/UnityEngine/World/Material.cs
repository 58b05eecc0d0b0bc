// Stand-in for Unity's Material, MaterialPropertyBlock and Shader: properties kept by id (Shader.PropertyToID) in dictionaries;
// Shader.Find returns a named shader (one per name).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static Shader() { Host.OnReset += found.Clear; }
		Shader() { }
		public static Shader Find(string name)
		{
			// Any name yields a shader here, whereas Unity returns null for a shader it cannot
			// find.
			if (!found.TryGetValue(name, out var s) || s == null) found[name] = s = new Shader { name = name };
			return s;
		}
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
			return id;
		}
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
		internal void CopyFrom(MaterialPropertyBlock other) { values.Clear(); foreach (var kv in other.values) values[kv.Key] = kv.Value; }
		public void SetFloat(int nameID, float value) => values[nameID] = value;
	}

	public class Material : Object
	{
		Dictionary<int, object> values = new Dictionary<int, object>();
		[SerializeField] int m_RenderQueue = -1;
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; m_RenderQueue = source.m_RenderQueue; foreach (var kv in source.values) values[kv.Key] = kv.Value; }
		Material() { }

		/// <summary>
		/// At -1 this reports 2000, as the stub has no shader queue to fall back on as Unity does.
		/// </summary>
		public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : 2000; set => m_RenderQueue = value; }
		public Texture mainTexture { get => values.TryGetValue(Shader.PropertyToID("_MainTex"), out var t) ? t as Texture : null; set => values[Shader.PropertyToID("_MainTex")] = value; }
		public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
		public void SetFloat(int nameID, float value) => values[nameID] = value;
		public void SetVector(string name, Vector4 value) => values[Shader.PropertyToID(name)] = value;
	}
}
