// Stand-in for Unity's UnityEngine.Resources: objects the host registered (Host.RegisterResource), then files in Host.ResourceFolders
// (TextAsset from any file; a ScriptableObject from a .json/.asset file of JsonUtility JSON, typed by the request or its "m_Script" field).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public sealed partial class Resources
	{
		internal static readonly Dictionary<string, List<Object>> registered = new Dictionary<string, List<Object>>(), cache = new Dictionary<string, List<Object>>();

		static string Norm(string path) => path.Replace('\\', '/').Trim('/');

		internal static void Add(Dictionary<string, List<Object>> d, string path, Object o)
		{
			path = Norm(path);
			if (!d.TryGetValue(path, out var l)) d[path] = l = new List<Object>();
			l.Insert(0, o);
		}

		internal static void Reset() { registered.Clear(); cache.Clear(); }

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			foreach (var d in new[] { registered, cache })
				if (d.TryGetValue(path, out var l))
					foreach (var o in l) if (o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
			var file = FindFile(path);
			var obj = file == null ? null : FromFile(file, systemTypeInstance);
			if (obj != null) { obj.name = Path.GetFileName(path); Add(cache, path, obj); }
			return obj;
		}

		static string FindFile(string path)
		{
			var name = Path.GetFileName(path);
			foreach (var folder in Host.ResourceFolders)
			{
				var dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
				if (!Directory.Exists(dir)) continue;
				var f = Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal)
					.FirstOrDefault(x => !x.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(x), name, StringComparison.OrdinalIgnoreCase));
				if (f != null) return f;
			}
			return null;
		}

		static Object FromFile(string file, Type type)
		{
			var ext = Path.GetExtension(file).ToLowerInvariant();
			var so = typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
			if ((ext == ".json" || ext == ".asset") && so == null && type.IsAssignableFrom(typeof(ScriptableObject)))
			{
				string script = null;
				try { script = (string)JObject.Parse(File.ReadAllText(file))["m_Script"]; } catch (Exception) { }
				so = script == null ? null : AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (Exception) { return Type.EmptyTypes; } })
					.FirstOrDefault(t => (t.FullName == script || t.Name == script) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract);
			}
			if (so != null)
				return ext == ".json" || ext == ".asset" ? ScriptableObject.Create(so, o => JsonUtility.FromJsonOverwrite(File.ReadAllText(file), o)) : null;
			// Any file becomes a TextAsset here; Unity imports only text and .bytes file types as
			// TextAsset.
			return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file)) : null;
		}

		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

		// Everything under the folder path: registered objects and files.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Norm(path);
			bool Under(string p) => path.Length == 0 || p == path || p.StartsWith(path + "/");
			var paths = registered.Keys.Where(Under).ToList();
			foreach (var folder in Host.ResourceFolders)
			{
				var dir = Path.Combine(folder, path);
				if (Directory.Exists(dir))
					paths.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
						.Select(f => Norm(Path.Combine(Path.GetDirectoryName(Path.GetRelativePath(folder, f)), Path.GetFileNameWithoutExtension(f)))));
			}
			return paths.Distinct().OrderBy(p => p, StringComparer.Ordinal).Select(p => Load(p, systemTypeInstance)).Where(o => o != null).Distinct().ToArray();
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The asset is loaded at once and only completion waits for a later frame, where Unity
			// loads in the background.
			var r = new ResourceRequest { m_Asset = Load(path, type) };
			EngineLoop.Later(r.Complete);
			return r;
		}

		/// <summary>
		/// Only the cached path entries drop the asset, so a later Load reads the file again into a
		/// new object; Unity frees the asset itself.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { foreach (var l in cache.Values) l.Remove(assetToUnload); }

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			EngineLoop.Later(op.Complete);
			return op;
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfTypeAll(Type type) => Object.all.Where(o => !o.destroyed && type.IsInstanceOfType(o)).ToArray();
	}

	public partial class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset => m_Asset;
	}
}
