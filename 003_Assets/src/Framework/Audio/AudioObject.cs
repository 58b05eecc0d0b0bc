/*
 * AudioManager adds it and calls Play. From then on Update destroys the object once its source is
 * not playing, which is how a non-looping clip cleans itself up. Stop ends playback at once; Stop
 * with a fade first lowers the volume linearly.
 */
using System.Collections;
using UnityEngine;

namespace Audio
{
    // One playing sound of an AudioItem; it removes itself when its clip ends or it is stopped.
    public class AudioObject : MonoBehaviour
    {
        public AudioSource audio;

        /// <summary>
        /// Without it, Update could destroy the object in a frame before Play started the source.
        /// </summary>
        private bool started;

        public AudioItem AudioItem { get; private set; }

        public bool IsPlaying
        {
            get { return audio != null && audio.isPlaying; }
        }

        public void Play(AudioItem item, AudioSubItem subItem, bool loop)
        {
            AudioItem = item;
            audio.clip = subItem.audioClip;
            audio.volume = item.volume;
            audio.loop = loop;
            audio.Play();
            started = true;
        }

        public void Stop()
        {
            if (audio != null)
            {
                audio.Stop();
            }
            Destroy(gameObject);
        }

        public void Stop(float fade)
        {
            StartCoroutine(FadeOut(fade));
        }

        private IEnumerator FadeOut(float fade)
        {
            float startVolume = audio.volume;
            // Example: a fade of 2 from 0.8 gives 0.4 at t = 1; a fade of zero or less skips the
            // loop and stops at once.
            for (float t = 0f; t < fade; t += Time.deltaTime)
            {
                audio.volume = startVolume * (1f - t / fade);
                yield return null;
            }
            Stop();
        }

        private void Update()
        {
            if (started && !audio.isPlaying)
            {
                Destroy(gameObject);
            }
        }
    }
}
