// Stand-in for DOTween's DG.Tweening core (Tween, Tweener, Sequence, DOTween): tweens stepped by the engine frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public abstract class Tween
	{
		public float timeScale = 1;
		public object id;
		public object target;
		internal float duration, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal bool active = true, playing = true, started, completed;
		internal int createdFrame = Time.frameCount;
		internal Sequence parent;
		internal TweenCallback onComplete, onUpdate;

		internal virtual bool Dead { get { return target is UnityEngine.Object o && o == null; } }
		internal virtual void Startup() { }
		internal abstract void Apply(float elapsedTime);

		internal void Goto(float time)
		{
			if (!started) { started = true; Startup(); }
			bool done = time >= duration - 1e-5f;
			elapsed = done ? duration : Mathf.Max(0, time);
			Apply(elapsed);
			Safe(onUpdate);
			if (!done || completed) return;
			completed = true;
			Safe(onComplete);
			if (parent == null) Kill();
		}

		// DOTween's safe mode: an exception in a callback is logged, the tweens go on.
		internal static void Safe(TweenCallback callback)
		{
			try { if (callback != null) callback(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		public void Kill(bool complete = false)
		{
			if (!active) return;
			if (complete && !completed) Goto(duration);
			active = false;
			DOTween.tweens.Remove(this);
		}

		public void Complete() { if (active) Goto(duration); }
		/// <summary>
		/// Pause and Play are void instance methods here; in DOTween they are extension methods
		/// that return the tween for chaining.
		/// </summary>
		public void Pause() { playing = false; }
		public void Play() { playing = true; }
		public bool IsActive() { return active; }
		public bool IsPlaying() { return active && playing && !completed; }
	}

	public class Tweener : Tween
	{
		internal Action startup;
		internal Action<float> apply;

		internal override void Startup() { if (startup != null) startup(); }
		internal override void Apply(float elapsedTime) { apply(duration > 0 ? EaseCurve.Evaluate(ease, elapsedTime / duration) : 1); }
	}

	public sealed class Sequence : Tween
	{
		readonly List<Tween> tweens = new List<Tween>();
		readonly List<float> starts = new List<float>();
		readonly List<TweenCallback> callbacks = new List<TweenCallback>();

		internal Sequence() { ease = Ease.Linear; }

		/// <summary>
		/// Only Append and AppendCallback exist here; DOTween's Sequence also has Join, Insert,
		/// Prepend and AppendInterval.
		/// </summary>
		public Sequence Append(Tween t)
		{
			DOTween.tweens.Remove(t);
			t.parent = this;
			Add(t, null);
			duration += t.duration;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			Add(null, callback);
			return this;
		}

		void Add(Tween t, TweenCallback callback)
		{
			tweens.Add(t);
			callbacks.Add(callback);
			starts.Add(duration);
		}

		internal override bool Dead { get { return base.Dead || tweens.Exists(t => t != null && t.started && !t.completed && t.Dead); } }

		/// <summary>
		/// The sequence's own ease is never applied to elapsedTime here, so SetEase on a Sequence
		/// changes nothing, unlike DOTween, which eases a sequence's timeline.
		/// </summary>
		internal override void Apply(float elapsedTime)
		{
			for (int i = 0; i < tweens.Count && active; i++)
			{
				if (elapsedTime < starts[i] - 1e-5f) break;
				if (tweens[i] != null)
				{
					if (!tweens[i].completed && tweens[i].active) tweens[i].Goto(elapsedTime - starts[i]);
				}
				else if (callbacks[i] != null)
				{
					var callback = callbacks[i];
					callbacks[i] = null;
					Safe(callback);
				}
			}
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		static bool hooked;

		internal static T Add<T>(T t) where T : Tween
		{
			if (!hooked)
			{
				hooked = true;
				Host.Updated += Update;
				Host.OnReset += Reset;
			}
			tweens.Add(t);
			return t;
		}

		static void Reset()
		{
			tweens.Clear();
			hooked = false;
			Host.Updated -= Update;
			Host.OnReset -= Reset;
		}

		static void Update()
		{
			foreach (var t in tweens.ToArray())
			{
				if (!t.active || !t.playing || t.createdFrame >= Time.frameCount) continue;
				if (t.Dead) t.Kill();
				else t.Goto(t.elapsed + Time.deltaTime * t.timeScale);
			}
		}

		public static Sequence Sequence() { return Add(new Sequence()); }

		public static int Pause(object targetOrId) { return Each(targetOrId, t => t.Pause()); }
		public static int Play(object targetOrId) { return Each(targetOrId, t => t.Play()); }

		static int Each(object targetOrId, Action<Tween> action)
		{
			int n = 0;
			foreach (var t in tweens.ToArray())
			{
				if (!Equals(t.target, targetOrId) && !Equals(t.id, targetOrId)) continue;
				action(t);
				n++;
			}
			return n;
		}
	}
}
