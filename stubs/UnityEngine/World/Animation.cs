// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip: a state plays from Play until its clip length has
// passed (Time.time) unless it loops; nothing is sampled.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		[SerializeField] float m_Length;
		public float frameRate = 60;
		public bool legacy;
		public WrapMode wrapMode;
		public float length { get => m_Length; set => m_Length = value; } // set: host side
		/// <summary>
		/// Does nothing here; Unity poses the object at the given time.
		/// </summary>
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class AnimationState
	{
		internal float start;
		internal AnimationState(AnimationClip clip, string name, WrapMode wrap) { this.clip = clip; this.name = name; wrapMode = wrap; }
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; } = 1;
		public float speed { get; set; } = 1;
		public WrapMode wrapMode { get; set; }
		public float length => clip != null ? clip.length : 0;
		public float time { get => enabled ? (Time.time - start) * speed : 0; set => start = Time.time - value / (speed != 0 ? speed : 1); }
		public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
		internal bool Playing => enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || time < length);
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationState this[string name] => name != null && states.TryGetValue(name, out var s) ? s : null;
		public void AddClip(AnimationClip clip, string newName) => states[newName] = new AnimationState(clip, newName, clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode);
		public void RemoveClip(string clipName) => states.Remove(clipName);
		public int GetClipCount() => states.Count;
		public bool isPlaying => states.Values.Any(s => s.Playing);
		public bool IsPlaying(string name) => this[name]?.Playing == true;

		public bool Play() { if (clip == null) return false; if (this[clip.name] == null) AddClip(clip, clip.name); return Play(clip.name); }
		public bool Play(string animation)
		{
			var s = this[animation];
			if (s == null) return false;
			foreach (var o in states.Values) if (o != s) o.enabled = false;
			s.enabled = true; s.time = 0;
			return true;
		}
		/// <summary>
		/// fadeLength is ignored: the state starts at once and all others stop, where Unity blends
		/// weights over fadeLength.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
		public void Stop() { foreach (var s in states.Values) s.enabled = false; }
		public void Stop(string name) { var s = this[name]; if (s != null) s.enabled = false; }
		/// <summary>
		/// Empty here; Unity samples the current states onto the object.
		/// </summary>
		public void Sample() { }
	}
}
