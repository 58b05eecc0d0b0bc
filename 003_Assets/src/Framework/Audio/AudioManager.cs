/*
 * Every static Play call goes through Create, which picks one clip from the item and makes a new
 * GameObject under the given parent or the manager. It adds an AudioObject and an AudioSource,
 * starts playback and records the object in playing. Plain plays are 2D (spatialBlend 0) and
 * positioned ones fully 3D. Music is one looping AudioObject kept in music: PlayMusic replaces any
 * previous one, and UpdateMusicMute applies musicEnabled and mainMusicMuted whenever either
 * changes or a track starts. With no Instance, plays return null and queries see nothing playing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
    // Plays AudioItems through AudioSources; one music at a time, muted while music is disabled or muted.
    public class AudioManager : Manager<AudioManager>
    {
        private static AudioListener currentListener;

        /// <summary>
        /// AudioObjects destroy themselves when finished, leaving entries that Unity's == treats as
        /// null until GetPlayingAudioObjects prunes them.
        /// </summary>
        private readonly List<AudioObject> playing = new List<AudioObject>();
        private AudioObject music;
        private bool musicEnabled = true;
        private bool mainMusicMuted;

        public bool MusicEnabled
        {
            get { return musicEnabled; }
            set
            {
                musicEnabled = value;
                UpdateMusicMute();
            }
        }

        public void MuteMainMusic(bool mute)
        {
            mainMusicMuted = mute;
            UpdateMusicMute();
        }

        public static AudioObject Play(AudioItem item)
        {
            var obj = Create(item, null, item != null && item.loop);
            if (obj != null)
            {
                obj.audio.spatialBlend = 0f;
            }
            return obj;
        }

        public static AudioObject Play(AudioItem item, Vector3 position)
        {
            return Play(item, position, null);
        }

        public static AudioObject Play(AudioItem item, Transform parent)
        {
            // A null parent gives a 2D play rather than a 3D one at the origin.
            return parent == null ? Play(item) : Play(item, parent.position, parent);
        }

        public static AudioObject Play(AudioItem item, Vector3 position, Transform parent)
        {
            var obj = Create(item, parent, item != null && item.loop);
            if (obj != null)
            {
                obj.transform.position = position;
                obj.audio.spatialBlend = 1f;
            }
            return obj;
        }

        public static AudioObject PlayMusic(AudioItem item)
        {
            // The old track is stopped first, so if the new item yields no clip there is no music
            // at all.
            StopMusic();
            var obj = Create(item, null, true);
            if (obj != null)
            {
                obj.audio.spatialBlend = 0f;
                Instance.music = obj;
                Instance.UpdateMusicMute();
            }
            return obj;
        }

        public static void StopMusic()
        {
            if (Instance != null && Instance.music != null)
            {
                Instance.music.Stop();
                Instance.music = null;
            }
        }

        public static void Stop(AudioItem item)
        {
            // The snapshot array is walked, so stopping objects does not touch the list being
            // iterated.
            foreach (var obj in GetPlayingAudioObjects())
            {
                if (obj.AudioItem == item)
                {
                    obj.Stop();
                }
            }
        }

        public static bool IsPlaying(AudioItem item)
        {
            foreach (var obj in GetPlayingAudioObjects())
            {
                if (obj.AudioItem == item && obj.IsPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        public static AudioObject[] GetPlayingAudioObjects()
        {
            if (Instance == null)
            {
                return new AudioObject[0];
            }
            Instance.playing.RemoveAll(x => x == null);
            return Instance.playing.ToArray();
        }

        public static void SetCurrentAudioListener(AudioListener listener)
        {
            currentListener = listener;
        }

        public static AudioListener GetCurrentAudioListener()
        {
            return currentListener;
        }

        private static AudioObject Create(AudioItem item, Transform parent, bool loop)
        {
            if (item == null || Instance == null)
            {
                return null;
            }
            var subItem = item.PickSubItem();
            // A sequence item still advances past an entry whose clip is missing.
            if (subItem == null || subItem.audioClip == null)
            {
                return null;
            }
            var go = new GameObject(item.name);
            // With worldPositionStays false the object sits at its parent's origin until a
            // positioned play moves it.
            go.transform.SetParent(parent != null ? parent : Instance.transform, false);
            var obj = go.AddComponent<AudioObject>();
            obj.audio = go.AddComponent<AudioSource>();
            obj.Play(item, subItem, loop);
            Instance.playing.Add(obj);
            return obj;
        }

        private void UpdateMusicMute()
        {
            if (music != null)
            {
                // Muting rather than stopping keeps the track running, so re-enabling music
                // unmutes it at its current point instead of restarting it.
                music.audio.mute = !musicEnabled || mainMusicMuted;
            }
        }
    }
}
