// Stand-in for Unity's Animator: keeps the state it was told to play (a cross-fade holds the next state for its duration,
// the clip length of a state is that of the controller's clip of the same name, else 1 s), parameters and triggers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public int shortNameHash { get; internal set; }
		public int fullPathHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; internal set; }
		public bool loop { get; internal set; }
		public bool IsName(string name) { int h = Animator.StringToHash(name); return shortNameHash != 0 && (h == shortNameHash || h == fullPathHash); }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		public float speed = 1;
		public bool applyRootMotion;
		public RuntimeAnimatorController runtimeAnimatorController;
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();
		[System.NonSerialized] int cur, next;
		[System.NonSerialized] float curStart, nextStart, fadeEnd;

		public static int StringToHash(string name)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320u & (0u - (c & 1)));
			}
			int h = (int)~c;
			// Each hashed string is remembered so a hash can be turned back into a name for
			// CurrentState, Length and Info.
			names[h] = name;
			return h;
		}
		// host side: the name of the state playing now (null when none or not known by name)
		public string CurrentState { get { Advance(); return names.TryGetValue(cur, out var n) ? n : null; } }

		public bool isInitialized => true;
		public int layerCount => 1;
		public float GetLayerWeight(int layerIndex) => weights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1 : 0;
		public void SetLayerWeight(int layerIndex, float weight) => weights[layerIndex] = weight;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
		/// <summary>
		/// layer is ignored here; the stub keeps one current and one next state for everything.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			cur = stateNameHash; next = 0;
			curStart = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * Length(cur));
		}
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
			=> CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset);
		/// <summary>
		/// normalizedTimeOffset is dropped, so the next state always begins at its start.
		/// </summary>
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
			=> CrossFadeInFixedTime(stateHashName, normalizedTransitionDuration * Length(cur), layer);
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0)
			=> CrossFadeInFixedTime(StringToHash(stateName), fixedTransitionDuration, layer, fixedTimeOffset);
		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0)
		{
			if (fixedTransitionDuration <= 0) { Play(stateHashName); return; }
			next = stateHashName; nextStart = Time.time; fadeEnd = Time.time + fixedTransitionDuration;
		}
		public void StopPlayback() { }
		public void Rebind() { cur = next = 0; parameters.Clear(); }
		/// <summary>
		/// Empty here, unlike Unity, where it steps the animator by deltaTime; state time here
		/// follows Time.time only.
		/// </summary>
		public void Update(float deltaTime) { }

		void Advance() { if (next != 0 && Time.time >= fadeEnd) { cur = next; curStart = nextStart; next = 0; } }
		float Length(int hash)
		{
			var clip = runtimeAnimatorController != null && names.TryGetValue(hash, out var n) ? runtimeAnimatorController.animationClips.FirstOrDefault(c => c != null && c.name == n) : null;
			return clip != null && clip.length > 0 ? clip.length : 1;
		}
		AnimatorStateInfo Info(int hash, float start)
		{
			if (hash == 0) return default;
			float len = Length(hash);
			return new AnimatorStateInfo
			{
				shortNameHash = hash, fullPathHash = names.TryGetValue(hash, out var n) ? StringToHash("Base Layer." + n) : hash,
				length = len, speed = speed, normalizedTime = (Time.time - start) * speed / len
			};
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { Advance(); return Info(cur, curStart); }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { Advance(); return Info(next, nextStart); }
		public bool IsInTransition(int layerIndex) { Advance(); return next != 0; }

		T Get<T>(int id) => parameters.TryGetValue(id, out var v) && v is T t ? t : default;
		public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
		public void SetBool(int id, bool value) => parameters[id] = value;
		public bool GetBool(string name) => Get<bool>(StringToHash(name));
		public bool GetBool(int id) => Get<bool>(id);
		public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
		public void SetFloat(int id, float value) => parameters[id] = value;
		public float GetFloat(string name) => Get<float>(StringToHash(name));
		public float GetFloat(int id) => Get<float>(id);
		public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
		public void SetInteger(int id, int value) => parameters[id] = value;
		public int GetInteger(string name) => Get<int>(StringToHash(name));
		public int GetInteger(int id) => Get<int>(id);
		/// <summary>
		/// A trigger is a stored true bool; with no transitions here nothing consumes it, so it
		/// stays set until ResetTrigger, where Unity clears it when a transition uses it.
		/// </summary>
		public void SetTrigger(string name) => SetBool(name, true);
		public void SetTrigger(int id) => SetBool(id, true);
		public void ResetTrigger(string name) => SetBool(name, false);
		public void ResetTrigger(int id) => SetBool(id, false);
	}
}
