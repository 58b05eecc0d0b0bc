/*
 * Plays sounds and music through the static AudioManager and keeps the chosen ones in step with
 * the game's own time scale. Awake gives the object an AudioListener and Start registers it with
 * AudioManager, which relies on Awake running first. Each Play overload returns the AudioObject it
 * started and, when applyTimeScale is true, also keeps it in a list. Every frame Update copies
 * TimeManager's TimeScale into the pitch of each listed source and drops entries that were
 * destroyed.
 */
using System.Collections.Generic;
using Audio;
using UnityEngine;

namespace Managers
{
    public class HeroAudioManager : Manager<HeroAudioManager>
    {
        /// <summary>
        /// Sources whose pitch follows TimeManager; the Play methods fill it and Update prunes it.
        /// </summary>
        private List<AudioObject> managedAudio;

        private void Awake()
        {
            managedAudio = new List<AudioObject>();
            this.gameObject.AddComponent<AudioListener>();
        }
        
        private void Start()
        {
            AudioManager.SetCurrentAudioListener(this.GetComponent<AudioListener>());
        }

        public AudioObject Play(AudioItem audioItem, bool applyTimeScale)
        {

            var audioObject = AudioManager.Play(audioItem);

            if(applyTimeScale)
            {
                managedAudio.Add(audioObject);
            }
            return audioObject;
        }

        public AudioObject Play(AudioItem audioItem, Vector3 position, bool applyTimeScale)
        {

            var audioObject = AudioManager.Play(audioItem, position);

            if (applyTimeScale)
            {
                managedAudio.Add(audioObject);
            }
            return audioObject;
        }

        public AudioObject Play(AudioItem audioItem, Transform parentObj, bool applyTimeScale)
        {

            var audioObject = AudioManager.Play(audioItem, parentObj);

            if (applyTimeScale)
            {
                managedAudio.Add(audioObject);
            }
            return audioObject;
        }

        public AudioObject PlayMusic(AudioItem instanceMusic, bool applyTimeScale)
        {
            var audioObject = AudioManager.PlayMusic(instanceMusic);
            if (applyTimeScale)
            {
                managedAudio.Add(audioObject);
            }
            return audioObject;
        }




        private void Update()
        {

            for(int i = 0; i < managedAudio.Count; i++)
            {
               var managed = managedAudio[i];
                // Unity's boolean test is false for destroyed objects as well as null ones, so
                // finished sounds are removed here; the i-- keeps the element that shifted into
                // slot i from being skipped.
                if (!managed || !managed.audio)
                {
                    managedAudio.RemoveAt(i);
                    i--;
                    continue;
                }
                // Pitch also sets playback speed, so a scale of 0.5 plays the sound at half speed
                // and lower.
                managed.audio.pitch = Manager<TimeManager>.Instance.TimeScale;
            } 


        }
    }
}
