/*
 * Plays radio tracks chosen from an inspector list, both as menu previews and as the selected
 * in-game music, and mutes the main music while a preview plays. The selected track is played
 * through HeroAudioManager, so its pitch follows the time scale. Repeated player hits trigger a
 * glitch effect: after three counted hits a coroutine plays a hit sound, swaps in a different
 * random track for a while and then restores the main music. Only previews are remembered in
 * audioObject, so Unload stops previews but not the selected track.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Audio;
using Localization;
using UnityEngine;

namespace Managers
{ 
    public class RadioMusicManager : Manager<RadioMusicManager>
    {
        /// <summary>
        /// Number of counted hits that starts the glitch effect.
        /// </summary>
        private const int HIT_COUNT_TO_GLITCH = 3;
        
        [Serializable]
        public class RadioMusicInfo
        {
            public int id;
            public AudioItem audioItem;
            public TextID locId;
        }
        public int SelectedMusicId { get; private set; }

        [SerializeField]
        private List<RadioMusicInfo> ListMusicItem = new List<RadioMusicInfo>();
        public List<RadioMusicInfo> RadioMusicInfos { get { return ListMusicItem; } }

        [SerializeField] 
        private AudioItem playerHitSfx;
        [SerializeField] 
        private float playerHitMusicChangeDuration;

        private AudioObject audioObject;
        
        private AudioObject playingPreview;
        
        public void PlayPreview(int id)
        {
            Unload();

            StartCoroutine(PlayRadioMusicCoroutine(id));
            Manager<Audio.AudioManager>.Instance.MuteMainMusic(true);

        }
        public void StopPreview()
        {
            Unload();
            Manager<Audio.AudioManager>.Instance.MuteMainMusic(false);
        }
        public TextID MusicTitle(int id)
        {
            // The id must be in the list; otherwise Find returns null and reading locId throws.
            return ListMusicItem.Find( x => x.id == id).locId;
        }

        public void StopPreviewRadioMusic()
        {
            // Only unmutes the main music; unlike StopPreview, a playing preview keeps going.
            Manager<Audio.AudioManager>.Instance.MuteMainMusic(false);  
        }

        public void SetSelectedRadioMusic(int id)
        {
            SelectedMusicId = id;
            Manager<Audio.AudioManager>.Instance.MuteMainMusic(false); 
            PlaySelectedRadio();
        }

        public void PlaySelectedRadio()
        {
            Unload();
            audioObject = null;
            // The returned object is not kept, so later Unload calls leave this track playing;
            // applyTimeScale ties its pitch to TimeManager.
            Manager<HeroAudioManager>.Instance.PlayMusic(ListMusicItem.Find(x => x.id == SelectedMusicId).audioItem,true);
          
        }

        private Coroutine playerHitCoroutine;

        public void PlayerHit()
        {
            // Hits that arrive while a glitch is running are not counted.
            if(playerHitCoroutine != null)
            {
                return;
            }
            
            hitcount++;

            // With a threshold of 3, the first and second hits only count; the third resets the
            // count and starts the effect.
            if (hitcount >= HIT_COUNT_TO_GLITCH)
            {
                hitcount = 0;
                playerHitCoroutine = StartCoroutine(PlayHitFxCoroutine());
            }
        }

        private int hitcount = 0;
        public void ResetCount()
        {
            hitcount = 0;
        }
        
        public void ResetRadio()
        {
            Unload();
        }

        private void Start()
        {
            ResetCount();
        }

        void Update()
        {
            // Q replays the selected radio track and W acts as a player hit.
            if(Input.GetKeyDown(KeyCode.Q))
            {
                PlaySelectedRadio();
            }
            else if(Input.GetKeyDown(KeyCode.W))
            {
                PlayerHit();
            }
        }


        private IEnumerator PlayRadioMusicCoroutine(int id)
        {
            var info = ListMusicItem.Find(x => x.id == id);
            if(info == null)
            {
               // An unknown id plays nothing, and audioObject stays cleared by the earlier Unload.
               yield break; 
            }
            audioObject = AudioManager.Play(info.audioItem);

        }

        private IEnumerator PlayHitFxCoroutine()
        {
            AudioManager.Play(playerHitSfx);
            Manager<Audio.AudioManager>.Instance.MuteMainMusic(true);
            
            // Random.Range with ints excludes the upper bound, so any index in the list can be
            // picked.
            RadioMusicInfo newMusic = ListMusicItem[UnityEngine.Random.Range(0, ListMusicItem.Count)];
            // The replacement track plays only while music is enabled, and the same check guards
            // stopping it below.
            if(Manager<Audio.AudioManager>.Instance.MusicEnabled)
            {
                // Get a different number from the current one
                while(newMusic.id == SelectedMusicId)
                {
                    newMusic = ListMusicItem[UnityEngine.Random.Range(0, ListMusicItem.Count)];
                }
                AudioManager.Play(newMusic.audioItem);
            }
            
            // With a change duration of 3 s the replacement track starts at 0, the hit sound plays
            // from 0 to 1 s and again from 3 to 4 s, and the main music returns at 4 s.
            yield return Yielders.WaitForSeconds(1);
            
            AudioManager.Stop(playerHitSfx);
            
            yield return Yielders.WaitForSeconds(playerHitMusicChangeDuration - 1);
            
            AudioManager.Play(playerHitSfx);
            
            yield return Yielders.WaitForSeconds(1);
            
            AudioManager.Stop(playerHitSfx);
            if(Manager<Audio.AudioManager>.Instance.MusicEnabled)
            {
                AudioManager.Stop(newMusic.audioItem);
            }
            
            Manager<Audio.AudioManager>.Instance.MuteMainMusic(false);

            // Clearing the handle lets PlayerHit count hits again.
            playerHitCoroutine = null;

            ResetCount();
        }
        private void Unload()
        {
            if(audioObject == null)
            {
                return;
            }
            // Stops by audio item through the static AudioManager, then forgets the preview.
            AudioManager.Stop(audioObject.AudioItem);
            audioObject = null;
        }
    }
}
