// Stand-in for Unity's coroutines: Coroutine, the yield instructions, AsyncOperation, and the scheduler the frame loop resumes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait; // what it waits for, yielded in frame `frame`; WaitForSeconds until game time `until`
		internal int frame;
		internal double until;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double until = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public override bool keepWaiting
		{
			get
			{
				if (until < 0) until = Time.rt + waitTime;
				if (Time.rt < until) return true;
				until = -1;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public partial class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> m_Completed;
		internal float m_Progress;
		public bool isDone { get; private set; }
		public float progress => isDone ? 1f : m_Progress;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}

		internal void Complete()
		{
			if (isDone) return;
			isDone = true;
			var c = m_Completed;
			m_Completed = null;
			c?.Invoke(this);
		}
	}

	internal static class EngineCoroutines
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.live || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, root = routine, method = method };
			co.stack.Push(routine);
			running.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (var co in running)
				if (ReferenceEquals(co.owner, owner) && !co.done && which(co)) co.done = true;
		}

		// Runs the coroutine until it waits; a nested IEnumerator runs in place, a finished one resumes its waiters.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { co.done = true; Debug.LogException(ex, co.owner); return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count > 0) continue;
					co.done = true;
					foreach (var w in running.ToArray())
						if (w.wait == co && !w.done) { w.wait = null; Advance(w); }
					return;
				}
				var y = top.Current;
				if (y is IEnumerator e) { co.stack.Push(e); continue; }
				if (y is Coroutine c && c.done) continue;
				co.wait = y;
				co.frame = Time.frameCount;
				co.until = y is WaitForSeconds s ? Time.t + s.m_Seconds : 0;
				return;
			}
		}

		// phase 0: after FixedUpdate; 1: after Update; 2: end of frame.
		internal static void Resume(int phase)
		{
			foreach (var co in running.ToArray())
			{
				if (co.done) continue;
				var w = co.wait;
				bool next = co.frame < Time.frameCount;
				bool go = phase == 0 ? w is WaitForFixedUpdate && next
					: phase == 2 ? w is WaitForEndOfFrame
					: w is WaitForSeconds ? next && Time.t >= co.until
					: w is Coroutine c ? false
					: w is AsyncOperation op ? op.isDone
					: !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame) && next;
				if (go) { co.wait = null; Advance(co); }
			}
			running.RemoveAll(c => c.done);
		}
	}
}
