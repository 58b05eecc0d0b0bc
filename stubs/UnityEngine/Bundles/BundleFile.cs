// Stand-in for the file format of Unity's asset bundles. A bundle file is UTF-8 JSON:
//   {"name": bundle name, "assets": {asset name: object index}, "objects": [object, ...]}
// and each object is {"type": "Namespace.Type, Assembly", "name", "fields": {field: value}} plus, for a GameObject,
// "active", "tag", "layer", "parent" (index of the parent GameObject, -1 for a root); for a component "owner" (index of its
// GameObject) and "enabled"; for a Transform "pos", "rot", "scale". Serialized fields follow Unity's rules (EngineSerial);
// a reference to an object is {"ref": index}: every object an asset references is written into the bundle with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static class BundleFile
	{
		internal static string Write(string bundleName, IEnumerable<Object> assets)
		{
			var ids = new Dictionary<Object, int>(ReferenceEqualityComparer.Instance);
			var objects = new JArray();

			int Add(Object o)
			{
				if (ids.TryGetValue(o, out var i)) return i;
				if (o is Component c) { Add(c.gameObject); return ids[o]; }
				var e = Entry(o);
				ids[o] = objects.Count;
				objects.Add(e);
				if (o is GameObject go)
				{
					var parent = go.transform.parent;
					e["active"] = go.m_Active; e["tag"] = go.tag; e["layer"] = go.layer;
					e["parent"] = parent is null || !ids.ContainsKey(parent.gameObject) ? -1 : ids[parent.gameObject];
					foreach (var comp in go.comps)
					{
						var ce = Entry(comp);
						ce["owner"] = ids[go];
						if (comp is Behaviour b) ce["enabled"] = b.m_Enabled;
						if (comp is Transform t) { ce["pos"] = Encode(t.localPosition, typeof(Vector3), true, 0); ce["rot"] = Encode(t.localRotation, typeof(Quaternion), true, 0); ce["scale"] = Encode(t.localScale, typeof(Vector3), true, 0); }
						ids[comp] = objects.Count;
						objects.Add(ce);
					}
					foreach (var comp in go.comps) objects[ids[comp]]["fields"] = Fields(comp);
					foreach (var child in go.transform.children) Add(child.gameObject);
				}
				else e["fields"] = Fields(o);
				return ids[o];
			}

			JObject Entry(Object o) => new JObject { ["type"] = o.GetType().FullName + ", " + o.GetType().Assembly.GetName().Name, ["name"] = o is Component ? null : o.name };
			JObject Fields(object o) => new JObject(EngineSerial.Fields(o.GetType()).Select(f => new JProperty(f.Name, Encode(f.GetValue(o), f.FieldType, EngineSerial.Stub(f.DeclaringType), 0))));

			JToken Encode(object v, Type type, bool stub, int depth)
			{
				if (v == null || depth > 10) return JValue.CreateNull();
				switch (EngineSerial.KindOf(type, stub))
				{
					case EngineSerial.Kind.Ref: return (Object)v == null ? JValue.CreateNull() : new JObject { ["ref"] = Add((Object)v) };
					case EngineSerial.Kind.Array:
					case EngineSerial.Kind.List: return new JArray(((IEnumerable)v).Cast<object>().Select(x => Encode(x, Element(type), stub, depth + 1)));
					case EngineSerial.Kind.Dict:
						var kv = KeyValue(type);
						// Dictionary values are stored here as an array of [key, value] pairs,
						// keys and values encoded as engine types; Unity's own field serializer
						// stores no dictionaries at all.
						return kv == null ? JValue.CreateNull() : new JArray(((IDictionary)v).Cast<DictionaryEntry>().Select(x => new JArray(Encode(x.Key, kv[0], true, depth + 1), Encode(x.Value, kv[1], true, depth + 1))));
					case EngineSerial.Kind.Plain when type.IsPrimitive || type == typeof(string) || Sys(type): return new JValue(v);
					case EngineSerial.Kind.Plain when type.IsEnum: return new JValue(Convert.ToInt64(v));
					case EngineSerial.Kind.Skip: return JValue.CreateNull();
					default: return new JObject(EngineSerial.Fields(type).Select(f => new JProperty(f.Name, Encode(f.GetValue(v), f.FieldType, EngineSerial.Stub(f.DeclaringType), depth + 1))));
				}
			}

			foreach (var a in assets) Add(a);
			var named = new JObject();
			foreach (var a in assets) named[a.name] = ids[a];
			return new JObject { ["name"] = bundleName, ["assets"] = named, ["objects"] = objects }.ToString(Newtonsoft.Json.Formatting.None);
		}

		static bool Sys(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System");
		static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
		static Type[] KeyValue(Type t) => t.GetInterfaces().Append(t).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))?.GetGenericArguments();

		// The objects of a bundle, made as assets (prefabs outside any scene; Awake of ScriptableObjects once filled).
		internal static Object[] Read(JArray entries)
		{
			var objs = new Object[entries.Count];
			for (int i = 0; i < objs.Length; i++)
			{
				var e = entries[i];
				var type = Type.GetType((string)e["type"]);
				if (type == null) { Debug.LogError("The type of an asset bundle object is missing: " + e["type"]); continue; }
				if (type == typeof(GameObject))
				{
					var go = new GameObject((string)e["name"], 0) { tag = (string)e["tag"], layer = (int)e["layer"], m_Active = (bool)e["active"] };
					var p = (int)e["parent"];
					if (p >= 0 && objs[p] is GameObject pg) { go.transform.m_Parent = pg.transform; pg.transform.children.Add(go.transform); }
					objs[i] = go;
				}
				else if (e["owner"] != null)
				{
					if (!(objs[(int)e["owner"]] is GameObject owner)) continue;
					Component c;
					if (typeof(Transform).IsAssignableFrom(type))
					{
						c = type == owner.transform.GetType() ? owner.transform : owner.ReplaceTransform(type);
						var t = (Transform)c;
						t.localPosition = (Vector3)Decode(e["pos"], typeof(Vector3), true, objs, 0);
						t.localRotation = (Quaternion)Decode(e["rot"], typeof(Quaternion), true, objs, 0);
						t.localScale = (Vector3)Decode(e["scale"], typeof(Vector3), true, objs, 0);
					}
					else
					{
						c = (Component)EngineSerial.New(type);
						owner.Attach(c);
					}
					if (c is Behaviour b) b.m_Enabled = (bool)e["enabled"];
					objs[i] = c;
				}
				else
				{
					objs[i] = (Object)EngineSerial.New(type);
					objs[i].name = (string)e["name"];
				}
			}
			for (int i = 0; i < objs.Length; i++)
				if (!(objs[i] is null) && entries[i]["fields"] is JObject fields)
					foreach (var f in EngineSerial.Fields(objs[i].GetType()))
						if (fields.TryGetValue(f.Name, out var v)) f.SetValue(objs[i], Decode(v, f.FieldType, EngineSerial.Stub(f.DeclaringType), objs, 0));
			foreach (var o in objs) if (o is ScriptableObject) EngineLoop.Awaken(o);
			return objs;
		}

		static object Decode(JToken v, Type type, bool stub, Object[] objs, int depth)
		{
			var k = EngineSerial.KindOf(type, stub);
			if (v == null || v.Type == JTokenType.Null)
				return type.IsValueType ? Activator.CreateInstance(type) : stub || depth > 7 || k == EngineSerial.Kind.Ref ? null
					: k == EngineSerial.Kind.Array ? Array.CreateInstance(type.GetElementType(), 0)
					: k == EngineSerial.Kind.List || k == EngineSerial.Kind.Deep && !type.IsAbstract ? EngineSerial.New(type)
					: type == typeof(string) ? "" : null;
			switch (k)
			{
				case EngineSerial.Kind.Ref:
					var o = objs[(int)v["ref"]];
					return type.IsInstanceOfType(o) ? o : null;
				case EngineSerial.Kind.Array:
				{
					var a = Array.CreateInstance(type.GetElementType(), v.Count());
					int i = 0;
					foreach (var x in v) a.SetValue(Decode(x, type.GetElementType(), stub, objs, depth + 1), i++);
					return a;
				}
				case EngineSerial.Kind.List:
				{
					var l = (IList)EngineSerial.New(type);
					foreach (var x in v) l.Add(Decode(x, Element(type), stub, objs, depth + 1));
					return l;
				}
				case EngineSerial.Kind.Dict:
				{
					var d = (IDictionary)EngineSerial.New(type);
					var kv = KeyValue(type);
					foreach (var x in v) d[Decode(x[0], kv[0], true, objs, depth + 1)] = Decode(x[1], kv[1], true, objs, depth + 1);
					return d;
				}
				case EngineSerial.Kind.Plain when type.IsPrimitive || type == typeof(string) || type.IsEnum || Sys(type):
					return v.ToObject(type);
				default:
				{
					var n = EngineSerial.New(type);
					foreach (var f in EngineSerial.Fields(type))
						if (v[f.Name] != null) f.SetValue(n, Decode(v[f.Name], f.FieldType, EngineSerial.Stub(f.DeclaringType), objs, depth + 1));
					return n;
				}
			}
		}
	}
}
