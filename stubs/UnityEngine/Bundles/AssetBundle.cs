// Stand-in for Unity's UnityEngine.AssetBundle, AssetBundleManifest and their async requests, reading the stand-in's own
// bundle files (BundleFile.cs). As in Unity, two bundles of one name cannot be loaded at once, and loading an asset twice
// gives the same object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public partial class AssetBundle : Object
	{
		static readonly List<AssetBundle> loaded = new List<AssetBundle>();
		JObject file;
		Object[] objects;

		static AssetBundle() { Host.OnReset += () => loaded.Clear(); }

		public static AssetBundle LoadFromFile(string path)
		{
			if (File.Exists(path)) return LoadFromMemory(File.ReadAllBytes(path));
			Debug.LogError("Unable to open archive file: " + path);
			return null;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			// The bundle is loaded here, synchronously, unlike Unity's background load; only the
			// request's Complete call waits for a later EngineLoop.RunLater.
			var request = new AssetBundleCreateRequest { m_AssetBundle = LoadFromFile(path) };
			EngineLoop.Later(request.Complete);
			return request;
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			JObject file;
			try { file = JObject.Parse(Encoding.UTF8.GetString(binary)); }
			catch (Exception) { file = null; }
			if (file == null || file["name"] == null || !(file["assets"] is JObject) || !(file["objects"] is JArray))
			{
				Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
				return null;
			}
			var name = (string)file["name"];
			if (loaded.Any(b => b.name == name))
			{
				Debug.LogError("The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			var bundle = new AssetBundle { file = file, name = name };
			loaded.Add(bundle);
			return bundle;
		}

		public static void UnloadAllAssetBundles(bool unloadAllObjects)
		{
			foreach (var b in loaded.ToArray()) b.Unload(unloadAllObjects);
		}

		public string[] GetAllAssetNames() => ((JObject)file["assets"]).Properties().Select(p => p.Name).ToArray();
		public bool Contains(string name) => Find(name) != null;

		JProperty Find(string name) => ((JObject)file["assets"]).Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

		public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
		public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

		// A component type finds the component on a prefab of that name.
		public Object LoadAsset(string name, Type type)
		{
			var p = Find(name);
			if (p == null) return null;
			objects ??= BundleFile.Read((JArray)file["objects"]);
			var o = objects[(int)p.Value];
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) o = go.GetComponent(type);
			return type.IsInstanceOfType(o) ? o : null;
		}

		public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
		public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var request = new AssetBundleRequest { m_Asset = LoadAsset(name, type) };
			EngineLoop.Later(request.Complete);
			return request;
		}

		public Object[] LoadAllAssets() => GetAllAssetNames().Select(LoadAsset).ToArray();

		// true: the objects loaded from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && objects != null)
				foreach (var o in objects) if (o != null && !(o is Component) && !(o is GameObject g && !(g.transform.parent is null))) DestroyImmediate(o);
			objects = null;
			loaded.Remove(this);
			DestroyImmediate(this);
		}
	}

	public class AssetBundleManifest : Object
	{
		internal string[] m_AssetBundles = new string[0];

		public string[] GetAllAssetBundles() => (string[])m_AssetBundles.Clone();
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset => m_Asset;
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_AssetBundle;
		public AssetBundle assetBundle => m_AssetBundle;
	}
}
