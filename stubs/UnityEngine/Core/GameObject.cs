// Stand-in for Unity's UnityEngine.GameObject: components, activity, tags, finding and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal int sceneHandle; // meaningful on roots; 0 = no scene (a prefab asset)
		internal bool m_Active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, SceneManager.CreationHandle) { }
		public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

		internal GameObject(string name, int scene)
		{
			m_Name = name;
			sceneHandle = scene;
			Attach(new Transform());
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when the tag is not defined in its
		/// tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any value is stored here; Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public Scene scene => new Scene(transform.root.gameObject.sceneHandle);
		internal bool live => !destroyed && transform.root.gameObject.sceneHandle != 0;
		public bool activeSelf => m_Active;
		public bool activeInHierarchy => m_Active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		public bool CompareTag(string tag) => this.tag == tag;

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			EngineLoop.Refresh(this);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			if (c is Transform t) transform = t;
			comps.Add(c);
			EngineLoop.comps.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			// Only RequireComponent is honoured here; DisallowMultipleComponent is not checked, so
			// a second copy of such a component is added where Unity refuses it with an error.
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
			Component c;
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				// Asking for a Transform type the object already has returns the existing
				// transform here; Unity logs that the component is already added and returns null.
				if (componentType.IsInstanceOfType(transform)) return transform;
				c = ReplaceTransform(componentType);
			}
			else
			{
				// A type that is not a Component, or is abstract, makes this line throw; Unity
				// logs an error and returns null instead.
				c = (Component)Activator.CreateInstance(componentType, true);
				Attach(c);
			}
			EngineLoop.Refresh(c);
			return c;
		}

		// Adding a Transform subclass (RectTransform) swaps the transform, keeping its place and values.
		internal Transform ReplaceTransform(Type type)
		{
			var old = transform;
			var n = (Transform)Activator.CreateInstance(type, true);
			n.m_GameObject = this;
			n.TakeOver(old);
			comps[comps.IndexOf(old)] = n;
			transform = n;
			EngineLoop.comps.Add(n);
			old.destroyed = true;
			return n;
		}

		internal IEnumerable<GameObject> Tree(bool inactive)
		{
			if (!inactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var t in transform.children.ToArray())
				foreach (var g in t.gameObject.Tree(inactive)) yield return g;
		}

		internal IEnumerable<GameObject> Ancestry(bool inactive)
		{
			for (var t = transform; !(t is null); t = t.parent)
				if (inactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
		}

		static IEnumerable<Component> In(IEnumerable<GameObject> gos) => gos.SelectMany(g => g.comps.ToArray());

		public T GetComponent<T>() { foreach (var c in comps) if (c is T x) return x; return default; }
		public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
		public Component GetComponent(string type) => comps.FirstOrDefault(c => c.GetType().Name == type);
		public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(comps.OfType<T>()); }
		public Component[] GetComponents(Type type) => comps.Where(type.IsInstanceOfType).ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => In(Tree(includeInactive)).OfType<T>().FirstOrDefault();
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => In(Tree(includeInactive)).FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => In(Tree(includeInactive)).OfType<T>().ToArray();
		public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => In(Tree(includeInactive)).Where(type.IsInstanceOfType).ToArray();
		public T GetComponentInParent<T>(bool includeInactive = false) => In(Ancestry(includeInactive)).OfType<T>().FirstOrDefault();
		public Component GetComponentInParent(Type type, bool includeInactive = false) => In(Ancestry(includeInactive)).FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => In(Ancestry(includeInactive)).OfType<T>().ToArray();
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => In(Ancestry(includeInactive)).Where(type.IsInstanceOfType).ToArray();

		static IEnumerable<GameObject> Active => all.OfType<GameObject>().Where(g => g.live && g.activeInHierarchy);

		// A name, or a path "a/b/c" (leading '/' = from a root); active objects in loaded scenes.
		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var g in Active)
			{
				var t = g.transform;
				int i = parts.Length - 1;
				while (i >= 0 && !(t is null) && t.name == parts[i]) { t = t.parent; i--; }
				if (i < 0 && (!name.StartsWith("/") || t is null)) return g;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		/// <summary>
		/// An unknown tag gives null here; Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Active.FirstOrDefault(g => g.tag == tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Active.Where(g => g.tag == tag).ToArray();

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Deliver(new[] { this }, methodName, value, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Deliver(Tree(false), methodName, parameter, options);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Deliver(Ancestry(false), methodName, value, options);

		// Every component with a method of that name taking no argument or the value; not to inactive objects.
		static void Deliver(IEnumerable<GameObject> gos, string name, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var c in In(gos.Where(g => g.activeInHierarchy).ToArray()))
			{
				for (var t = c.GetType(); t != null; t = t.BaseType)
				{
					var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && Takes(x.GetParameters(), value));
					if (m == null) continue;
					any = true;
					EngineLoop.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
					break;
				}
			}
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static bool Takes(ParameterInfo[] p, object value) => p.Length == 0 || p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value));
	}
}
