// Stand-in for Unity's AudioSource, AudioClip and AudioListener: no sound; a source plays until its clip length has passed
// (advanced each frame by Host.Updated at |pitch| speed) unless it loops.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

	public class AudioClip : Object
	{
		[SerializeField] int m_Samples, m_Channels = 1, m_Frequency = 44100;
		public int samples => m_Samples;
		public int channels => m_Channels;
		public int frequency => m_Frequency;
		public float length { get => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0; set => m_Samples = (int)System.Math.Round(value * m_Frequency); } // set: host side
		/// <summary>
		/// Always Loaded here, and the two load calls below do nothing but return true.
		/// </summary>
		public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
		public bool LoadAudioData() => true;
		public bool UnloadAudioData() => true;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
	}

	public class AudioListener : Behaviour
	{
		static AudioListener() { Host.OnReset += () => { volume = 1; pause = false; }; }
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		static readonly HashSet<AudioSource> live = new HashSet<AudioSource>();
		static AudioSource() { Host.Updated += Tick; Host.OnReset += live.Clear; }

		public AudioClip clip;
		public float volume = 1, pitch = 1, spatialBlend, panStereo, minDistance = 1, maxDistance = 500;
		public bool loop, mute, playOnAwake = true, bypassEffects;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		[System.NonSerialized] bool playing, paused, oneShotObject;
		[System.NonSerialized] float position, delay, oneShot;

		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() => Stop();

		public bool isPlaying => !paused && (playing && clip != null || oneShot > 0);
		public float time { get => position; set => position = value; }
		public void Play() { position = delay = 0; playing = true; paused = false; live.Add(this); }
		public void PlayDelayed(float delay) { Play(); this.delay = delay; }
		/// <summary>
		/// volumeScale is ignored; only the longest pending one-shot length is kept, so isPlaying
		/// stays true until it runs out.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { if (clip != null) { oneShot = Mathf.Max(oneShot, clip.length); live.Add(this); } }
		public void Stop() { playing = paused = false; position = oneShot = 0; }
		public void Pause() => paused = true;
		public void UnPause() => paused = false;

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
		{
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var s = go.AddComponent<AudioSource>();
			s.clip = clip; s.volume = volume; s.spatialBlend = 1; s.oneShotObject = true;
			s.Play();
		}

		static void Tick()
		{
			float dt = Time.unscaledDeltaTime;
			foreach (var s in live.ToList())
			{
				if (s == null) { live.Remove(s); continue; }
				// AudioListener.pause is not checked, so sources keep advancing where Unity would
				// pause them.
				if (s.paused || !s.isActiveAndEnabled) continue;
				s.oneShot -= dt;
				if (s.delay > 0) s.delay -= dt;
				else if (s.playing && s.clip != null)
				{
					float len = s.clip.length;
					s.position += dt * Mathf.Abs(s.pitch);
					if (s.position >= len) { if (s.loop && len > 0) s.position %= len; else { s.playing = false; s.position = 0; } }
				}
				if (!s.isPlaying) { live.Remove(s); if (s.oneShotObject) Destroy(s.gameObject); }
			}
		}
	}
}
