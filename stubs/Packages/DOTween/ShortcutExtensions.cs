// Stand-in for DOTween's Transform shortcuts and tween settings (DOMove, DOScale, DOJump, DOLookAt, DOPath, SetEase, OnComplete...).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Has only None here; DOTween's AxisConstraint also has X, Y, Z and W for locking rotation
	/// axes.
	/// </summary>
	public enum AxisConstraint { None }

	public enum PathType { Linear, CatmullRom }

	/// <summary>
	/// Lacks DOTween's TopDown2D and Sideways2D modes.
	/// </summary>
	public enum PathMode { Ignore, Full3D }

	public static class ShortcutExtensions
	{
		static T Make<T>(T t, Transform target, float duration, Func<Action<float>> startup) where T : Tweener
		{
			t.target = target;
			t.duration = duration;
			t.startup = () => t.apply = startup();
			return DOTween.Add(t);
		}

		static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Make(new Tweener(), target, duration, () => { var from = target.position; return t => target.position = Lerp(from, endValue, t); });
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return Make(new Tweener(), target, duration, () => { var from = target.localScale; return t => target.localScale = Lerp(from, Vector3.one * endValue, t); });
		}

		/// <summary>
		/// Returns a Tweener that follows one curve here; DOTween's DOJump returns a Sequence and
		/// also takes a snapping argument.
		/// </summary>
		public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			numJumps = Mathf.Max(1, numJumps);
			return Make(new Tweener(), target, duration, () =>
			{
				var from = target.position;
				return t =>
				{
					float hop = t * numJumps - Mathf.Floor(t * numJumps);
					target.position = Lerp(from, endValue, t) + Vector3.up * (jumpPower * 4 * hop * (1 - hop));
				};
			});
		}

		/// <summary>
		/// axisConstraint is ignored in this stub, so all axes rotate toward the point.
		/// </summary>
		public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
		{
			return Make(new Tweener(), target, duration, () =>
			{
				var from = target.rotation;
				var to = Quaternion.LookRotation(towards - target.position, up ?? Vector3.up);
				return t => target.rotation = Quaternion.Slerp(from, to, t);
			});
		}

		public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
		{
			var tween = new TweenerCore<Vector3, Path, PathOptions>();
			return Make(tween, target, duration, () =>
			{
				var p = new Path(pathType, target.position, path);
				return t =>
				{
					target.position = p.Evaluate(t);
					if (tween.lookAt != null && pathMode != PathMode.Ignore) target.LookAt(tween.lookAt.position);
				};
			});
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

		public static TweenerCore<Vector3, Path, PathOptions> SetLookAt(this TweenerCore<Vector3, Path, PathOptions> t, Transform lookAtTransform)
		{
			t.lookAt = lookAtTransform;
			return t;
		}
	}
}

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener
	{
		internal Transform lookAt;
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct PathOptions { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
	public class Path
	{
		readonly PathType type;
		readonly Vector3[] points;
		readonly float[] lengths;
		readonly float total;

		internal Path(PathType type, Vector3 start, Vector3[] waypoints)
		{
			this.type = type;
			points = new Vector3[waypoints.Length + 1];
			points[0] = start;
			waypoints.CopyTo(points, 1);
			lengths = new float[waypoints.Length];
			for (int i = 0; i < lengths.Length; i++)
			{
				// Each segment's length is sampled in a fixed ten steps, where DOTween's DOPath
				// takes a resolution argument for this.
				for (int s = 1; s <= 10; s++)
				{
					lengths[i] += Vector3.Distance(Point(i, (s - 1) / 10f), Point(i, s / 10f));
				}
				total += lengths[i];
			}
		}

		internal Vector3 Evaluate(float t)
		{
			float d = Mathf.Clamp01(t) * total;
			for (int i = 0; i < lengths.Length; i++)
			{
				if (d <= lengths[i] || i == lengths.Length - 1)
				{
					return Point(i, lengths[i] > 0 ? Mathf.Clamp01(d / lengths[i]) : 1);
				}
				d -= lengths[i];
			}
			return points[points.Length - 1];
		}

		Vector3 Point(int i, float u)
		{
			Vector3 a = points[Mathf.Max(i - 1, 0)], b = points[i], c = points[i + 1], d = points[Mathf.Min(i + 2, points.Length - 1)];
			if (type == PathType.Linear) return b + (c - b) * u;
			return 0.5f * (2 * b + (c - a) * u + (2 * a - 5 * b + 4 * c - d) * (u * u) + (3 * b - a - 3 * c + d) * (u * u * u));
		}
	}
}
