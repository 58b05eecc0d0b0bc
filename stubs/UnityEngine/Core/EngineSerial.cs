// Stand-in for Unity's serialization rules: the serialized fields of a type, and Instantiate's copy of assets and hierarchies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class EngineSerial
	{
		internal enum Kind { Skip, Plain, Ref, Array, List, Dict, Deep }

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<(Type, bool), Kind> kindCache = new Dictionary<(Type, bool), Kind>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static bool Core(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(GameObject);
		internal static bool Stub(Type t) => t.Assembly == typeof(Object).Assembly;
		static bool Sys(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System");

		// Public or [SerializeField] fields, not static/readonly/[NonSerialized], of serializable types, up the base classes;
		// every such field of the stand-in's own types (their state is all fields).
		internal static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var r)) return r;
			var l = new List<FieldInfo>();
			for (var t = type; t != null && !Core(t) && !Sys(t); t = t.BaseType)
				foreach (var f in t.GetFields(Declared))
					if (!f.IsInitOnly && !f.IsNotSerialized && (Stub(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && KindOf(f.FieldType, Stub(t)) != Kind.Skip)
						l.Add(f);
			return fieldCache[type] = l.ToArray();
		}

		// A stand-in class in a game's field is serialized only where Unity's is (Coroutine, tweens... are not).
		static bool Serializable(Type t) => t != null && !Sys(t) && ((t.Attributes & TypeAttributes.Serializable) != 0 || Serializable(t.BaseType));

		internal static Kind KindOf(Type t, bool stub)
		{
			if (kindCache.TryGetValue((t, stub), out var k)) return k;
			kindCache[(t, stub)] = Kind.Skip;
			Type e = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			k = t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && Sys(t) && stub ? Kind.Plain
				: typeof(Object).IsAssignableFrom(t) ? Kind.Ref
				: e != null ? (KindOf(e, stub) == Kind.Skip || t.IsArray && t.GetArrayRank() != 1 ? Kind.Skip : t.IsArray ? Kind.Array : Kind.List)
				: typeof(IDictionary).IsAssignableFrom(t) ? (stub || !Sys(t) ? Kind.Dict : Kind.Skip)
				: Sys(t) || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || !(stub || Stub(t) && (t.IsValueType || Serializable(t)) || (t.Attributes & TypeAttributes.Serializable) != 0) ? Kind.Skip
				: t.IsValueType && Fields(t).All(f => KindOf(f.FieldType, Stub(f.DeclaringType)) == Kind.Plain) ? Kind.Plain
				: Kind.Deep;
			return kindCache[(t, stub)] = k;
		}

		internal static object New(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			var c = t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			var o = c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
			(o as Object)?.Register();
			return o;
		}

		// What Unity's serialization gives a null: empty arrays and lists, blank serializable objects, "" for strings.
		static object Blank(Type t, Kind k) => k == Kind.Array ? Array.CreateInstance(t.GetElementType(), 0)
			: k == Kind.List || k == Kind.Deep && !t.IsAbstract ? New(t)
			: t == typeof(string) ? "" : null;

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, Stub(f.DeclaringType), map, depth));
		}

		// A deep copy by Unity's rules; references to objects inside the copied hierarchy (map) go to their copies.
		static object Copy(object v, Type type, bool stub, Dictionary<Object, Object> map, int depth)
		{
			var k = KindOf(type, stub);
			if (v == null) return stub || depth > 7 ? null : Blank(type, k);
			switch (k)
			{
				case Kind.Ref:
					return map.TryGetValue((Object)v, out var m) ? m : v;
				case Kind.Array:
				{
					var a = (Array)v;
					var n = Array.CreateInstance(type.GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), type.GetElementType(), stub, map, depth + 1), i);
					return n;
				}
				case Kind.List:
				{
					var n = (IList)New(v.GetType());
					foreach (var x in (IList)v) n.Add(Copy(x, type.GetGenericArguments()[0], stub, map, depth + 1));
					return n;
				}
				case Kind.Dict:
				{
					var n = (IDictionary)New(v.GetType());
					foreach (DictionaryEntry x in (IDictionary)v) n[Copy(x.Key, x.Key.GetType(), true, map, depth + 1)] = x.Value == null ? null : Copy(x.Value, x.Value.GetType(), true, map, depth + 1);
					return n;
				}
				case Kind.Deep:
				{
					if (depth > 10) return null;
					// The copy takes the value's runtime type, so a derived object in a base-typed
					// field stays derived; Unity without [SerializeReference] serializes it as the
					// field's declared type.
					var n = New(v.GetType());
					CopyFields(v, n, map, depth + 1);
					return n;
				}
				default:
					return v;
			}
		}

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			if (!(original is GameObject) && !(original is Component))
			{
				var n = (Object)New(original.GetType());
				map[original] = n;
				CopyFields(original, n, map, 0);
				n.name = original.name + "(Clone)";
				if (n is ScriptableObject) EngineLoop.Awaken(n);
				return n;
			}
			var src = original as GameObject ?? ((Component)original).gameObject;
			var root = Tree(src, map);
			foreach (var p in map.ToList()) if (p.Key is Component) CopyFields(p.Key, p.Value, map, 0);
			root.name = src.name + "(Clone)";
			if (pos == null && (parent == null || worldStays)) { pos = src.transform.position; rot = src.transform.rotation; }
			if (pos != null) { root.transform.position = pos.Value; root.transform.rotation = rot.Value; }
			root.sceneHandle = SceneManager.CreationHandle;
			if (parent != null) root.transform.SetParent(parent, worldStays || pos != null);
			EngineLoop.Refresh(root);
			return map[original];
		}

		// A copy of the hierarchy, outside any scene so that it gets no message yet.
		static GameObject Tree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.m_Name, 0) { tag = src.tag, layer = src.layer, isStatic = src.isStatic, hideFlags = src.hideFlags, m_Active = src.m_Active };
			if (src.transform.GetType() != typeof(Transform)) go.ReplaceTransform(src.transform.GetType());
			go.transform.CopyLocal(src.transform);
			map[src] = go;
			foreach (var c in src.comps)
			{
				if (c is Transform) { map[c] = go.transform; continue; }
				var n = (Component)New(c.GetType());
				go.Attach(n);
				if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
				map[c] = n;
			}
			foreach (var ch in src.transform.children)
			{
				var t = Tree(ch.gameObject, map).transform;
				t.m_Parent = go.transform;
				go.transform.children.Add(t);
			}
			return go;
		}
	}
}
