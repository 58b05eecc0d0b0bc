// Stand-in for Unity's player loop internals: message dispatch by reflection, activation, Destroy, Invoke, deferred work.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class EngineLoop
	{
		internal sealed class Invocation { public MonoBehaviour target; public string method; public double due; public float rate; }

		internal static readonly List<Component> comps = new List<Component>();
		internal static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static List<Action> nextFrame = new List<Action>();
		internal static int prefabDepth;
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

		// The most derived method of that name (any access) taking no argument or one of type arg.
		internal static MethodInfo Method(Type type, string name, Type arg = null)
		{
			if (methods.TryGetValue((type, name, arg), out var m)) return m;
			var args = arg == null ? Type.EmptyTypes : new[] { arg };
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
			return methods[(type, name, arg)] = m;
		}

		internal static void Send(Object target, string message, object arg = null)
		{
			var m = Method(target.GetType(), message, arg?.GetType());
			if (m != null) Call(target, m, arg == null ? null : new[] { arg });
		}

		// Like Unity: an exception in a message is logged and the loop goes on; an IEnumerator result runs as a coroutine.
		internal static void Call(Object target, MethodInfo m, object[] args)
		{
			try
			{
				// Any message that returns IEnumerator starts a coroutine here, Awake and Update
				// included, whereas Unity accepts a coroutine only from some messages, such as
				// Start.
				if (m.Invoke(target, args) is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException, target); }
		}

		internal static void Refresh(GameObject go)
		{
			foreach (var c in go.comps.ToArray()) Refresh(c);
			foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		// Brings a component's Awake/OnEnable/OnDisable state in line with its object: live, active in hierarchy, enabled.
		internal static void Refresh(Component c)
		{
			if (c.destroyed || c.dying) return;
			var go = c.gameObject;
			bool Run() => go.live && go.activeInHierarchy && !c.destroyed;
			if (Run() && !c.awoken) { c.awoken = true; Send(c, "Awake"); }
			bool on = Run() && (!(c is Behaviour b) || b.enabled);
			if (on != c.enabledSent && !c.dying) { c.enabledSent = on; Send(c, on ? "OnEnable" : "OnDisable"); }
			if (!Run() && c is MonoBehaviour mb) EngineCoroutines.Stop(mb, r => true);
		}

		internal static void Awaken(Object o)
		{
			o.awoken = o.enabledSent = true;
			Send(o, "Awake");
			Send(o, "OnEnable");
		}

		// Destroys now: OnDisable, then OnDestroy on what was awake, children included.
		internal static void Kill(Object o)
		{
			if (o is null || o.destroyed || o.dying) return;
			if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
			var parts = o is GameObject go ? go.Tree(true).SelectMany(g => g.comps.Cast<Object>().Append(g)).ToList() : new List<Object> { o };
			foreach (var p in parts) p.dying = true;
			foreach (var p in parts.Where(p => p.enabledSent)) { p.enabledSent = false; Send(p, "OnDisable"); }
			foreach (var p in parts.Where(p => p.awoken)) Send(p, "OnDestroy");
			if (o is GameObject g0) g0.transform.m_Parent?.children.Remove(g0.transform);
			else if (o is Component c0) c0.gameObject.comps.Remove(c0);
			foreach (var p in parts)
			{
				p.destroyed = true;
				if (p is MonoBehaviour mb) { EngineCoroutines.Stop(mb, r => true); invokes.RemoveAll(i => ReferenceEquals(i.target, mb)); }
			}
		}

		internal static void Later(Action a) => nextFrame.Add(a);

		internal static void RunLater()
		{
			var now = nextFrame;
			nextFrame = new List<Action>();
			foreach (var a in now) a();
		}

		internal static void Broadcast(string message, Func<Component, bool> when)
		{
			foreach (var c in comps.ToArray())
				if (!c.destroyed && when(c)) Send(c, message);
		}

		internal static void StartPending() => Broadcast("Start", c => c.enabledSent && !c.started && (c.started = true));

		internal static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (Time.t < i.due || !invokes.Contains(i)) continue;
				if (i.rate > 0f) i.due += i.rate; else invokes.Remove(i);
				var m = Method(i.target.GetType(), i.method);
				if (m != null) Call(i.target, m, null);
			}
		}

		internal static void RunDestroys()
		{
			for (int n = 0; n < 100; n++)
			{
				var due = destroyQueue.Where(d => d.due <= Time.t).ToList();
				if (due.Count == 0) break;
				destroyQueue.RemoveAll(d => d.due <= Time.t);
				foreach (var d in due) Kill(d.obj);
			}
			Object.all.RemoveAll(o => o.destroyed);
			comps.RemoveAll(c => c.destroyed);
		}

		internal static void Clear()
		{
			comps.Clear(); destroyQueue.Clear(); invokes.Clear(); nextFrame.Clear(); prefabDepth = 0;
		}
	}
}
