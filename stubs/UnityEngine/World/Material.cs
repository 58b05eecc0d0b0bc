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
		public bool isSupported => true;
		public static Shader Find(string name)
		{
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
		T Get<T>(int id) => values.TryGetValue(id, out var v) && v is T t ? t : default;
		public bool isEmpty => values.Count == 0;
		public void Clear() => values.Clear();
		public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
		public void SetFloat(int nameID, float value) => values[nameID] = value;
		public float GetFloat(string name) => Get<float>(Shader.PropertyToID(name));
		public float GetFloat(int nameID) => Get<float>(nameID);
		public void SetInt(string name, int value) => SetFloat(name, value);
		public void SetInt(int nameID, int value) => SetFloat(nameID, value);
		public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
		public void SetColor(int nameID, Color value) => values[nameID] = value;
		public Color GetColor(string name) => Get<Color>(Shader.PropertyToID(name));
		public Color GetColor(int nameID) => Get<Color>(nameID);
		public void SetVector(string name, Vector4 value) => values[Shader.PropertyToID(name)] = value;
		public void SetVector(int nameID, Vector4 value) => values[nameID] = value;
		public Vector4 GetVector(string name) => Get<Vector4>(Shader.PropertyToID(name));
		public Vector4 GetVector(int nameID) => Get<Vector4>(nameID);
		public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;
		public void SetTexture(int nameID, Texture value) => values[nameID] = value;
	}

	public class Material : Object
	{
		Dictionary<int, object> values = new Dictionary<int, object>();
		readonly HashSet<string> keywords = new HashSet<string>();
		[SerializeField] int m_RenderQueue = -1;
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; m_RenderQueue = source.m_RenderQueue; CopyPropertiesFromMaterial(source); }
		Material() { }

		public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : 2000; set => m_RenderQueue = value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public string[] shaderKeywords { get => new List<string>(keywords).ToArray(); set { keywords.Clear(); keywords.UnionWith(value); } }
		public void EnableKeyword(string keyword) => keywords.Add(keyword);
		public void DisableKeyword(string keyword) => keywords.Remove(keyword);
		public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
		public void CopyPropertiesFromMaterial(Material mat) { foreach (var kv in mat.values) values[kv.Key] = kv.Value; keywords.UnionWith(mat.keywords); }

		T Get<T>(int id) => values.TryGetValue(id, out var v) && v is T t ? t : default;
		public bool HasProperty(string name) => values.ContainsKey(Shader.PropertyToID(name));
		public bool HasProperty(int nameID) => values.ContainsKey(nameID);
		public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
		public void SetFloat(int nameID, float value) => values[nameID] = value;
		public float GetFloat(string name) => Get<float>(Shader.PropertyToID(name));
		public float GetFloat(int nameID) => Get<float>(nameID);
		public void SetInt(string name, int value) => SetFloat(name, value);
		public void SetInt(int nameID, int value) => SetFloat(nameID, value);
		public int GetInt(string name) => (int)GetFloat(name);
		public int GetInt(int nameID) => (int)GetFloat(nameID);
		public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
		public void SetColor(int nameID, Color value) => values[nameID] = value;
		public Color GetColor(string name) => Get<Color>(Shader.PropertyToID(name));
		public Color GetColor(int nameID) => Get<Color>(nameID);
		public void SetVector(string name, Vector4 value) => values[Shader.PropertyToID(name)] = value;
		public void SetVector(int nameID, Vector4 value) => values[nameID] = value;
		public Vector4 GetVector(string name) => Get<Vector4>(Shader.PropertyToID(name));
		public Vector4 GetVector(int nameID) => Get<Vector4>(nameID);
		public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;
		public void SetTexture(int nameID, Texture value) => values[nameID] = value;
		public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name));
		public Texture GetTexture(int nameID) => Get<Texture>(nameID);
	}
}
