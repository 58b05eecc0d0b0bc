// Stand-in for Unity's UnityEngine.Object: ids, names, destroyed-equals-null, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public partial class Object
	{
		internal static int nextId;
		internal static readonly List<Object> all = new List<Object>();
		internal int id;
		internal string m_Name = "";
		// lifecycle state: destroyed, being destroyed, Awake sent, OnEnable sent (not yet OnDisable), Start sent
		internal bool destroyed, dying, awoken, enabledSent, started;

		public Object() { Register(); }

		internal void Register()
		{
			if (id != 0) return;
			id = ++nextId;
			all.Add(this);
		}

		public string name
		{
			get => this is Component c ? c.gameObject.m_Name : m_Name;
			set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => id;
		public override int GetHashCode() => id;
		public override bool Equals(object other) => other is Object o ? Same(this, o) : other == null && destroyed;
		public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

		static bool Same(Object x, Object y)
		{
			bool xn = x is null || x.destroyed, yn = y is null || y.destroyed;
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}

		public static bool operator ==(Object x, Object y) => Same(x, y);
		public static bool operator !=(Object x, Object y) => !Same(x, y);
		public static implicit operator bool(Object exists) => !Same(exists, null);

		public static Object Instantiate(Object original) => EngineSerial.Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => EngineSerial.Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => EngineSerial.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => EngineSerial.Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => EngineSerial.Clone(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		// Deferred to the end of the frame (or t seconds of game time later).
		public static void Destroy(Object obj, float t = 0f)
		{
			if (!(obj is null)) EngineLoop.destroyQueue.Add((obj, Time.t + t));
		}

		/// <summary>
		/// allowDestroyingAssets is ignored here, so any object is destroyed; Unity refuses to
		/// destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => EngineLoop.Kill(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// The object's root is moved whatever its depth; Unity acts only on root objects and
			// components on them, and only warns for others.
			if (go != null) go.transform.root.gameObject.sceneHandle = SceneManagement.SceneManager.DontDestroyHandle;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
		public static T[] FindObjectsOfType<T>() where T : Object => Found(typeof(T), false).Cast<T>().ToArray();
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Found(typeof(T), includeInactive).Cast<T>().ToArray();
		public static Object FindObjectOfType(Type type, bool includeInactive = false) => Found(type, includeInactive).FirstOrDefault();
		public static Object[] FindObjectsOfType(Type type, bool includeInactive = false) => Found(type, includeInactive).ToArray();

		// Live objects only: no prefab assets; inactive GameObjects only when asked.
		static IEnumerable<Object> Found(Type type, bool inactive) => all.Where(o => !o.destroyed && type.IsInstanceOfType(o) && (o is GameObject g ? g.live && (inactive || g.activeInHierarchy) : !(o is Component c) || c.gameObject.live && (inactive || c.gameObject.activeInHierarchy)));
	}
}
