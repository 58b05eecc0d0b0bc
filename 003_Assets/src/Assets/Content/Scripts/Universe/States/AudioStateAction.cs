/*
 * Plays the audio item through AudioManager. It passes the root's transform only when
 * playOnAnimator is set; otherwise it plays without a transform.
 */
using UnityEngine;

namespace Logic
{
    public class AudioStateAction : LogicStateAction
    {
        public global::Audio.AudioItem audio;
        public bool playOnAnimator;

        public override void Play(GameObject root)
        {
            if (playOnAnimator)
            {
                global::Audio.AudioManager.Play(audio, root.transform);
            }
            else
            {
                global::Audio.AudioManager.Play(audio);
            }
        }
    }
}
