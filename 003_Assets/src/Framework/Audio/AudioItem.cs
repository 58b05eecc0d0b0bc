using System;
using UnityEngine;

namespace Audio
{
    public enum AudioPickSubItemMode
    {
        Random,
        Sequence,
    }

    [Serializable]
    public class AudioSubItem
    {
        public AudioClip audioClip;
    }

    // A sound: one or more clips, of which each play picks one.
    public class AudioItem : ScriptableObject
    {
        public AudioSubItem[] subItems = new AudioSubItem[0];
        public AudioPickSubItemMode pickMode = AudioPickSubItemMode.Random;
        [Range(0f, 1f)]
        public float volume = 1f;
        public bool loop;

        private int next;

        // Called once the item is loaded from a bundle: plays start again from the first clip.
        public void OnLoad()
        {
            next = 0;
        }

        public AudioSubItem PickSubItem()
        {
            if (subItems == null || subItems.Length == 0)
            {
                return null;
            }
            if (pickMode == AudioPickSubItemMode.Sequence)
            {
                var item = subItems[next % subItems.Length];
                next = (next + 1) % subItems.Length;
                return item;
            }
            return subItems[UnityEngine.Random.Range(0, subItems.Length)];
        }
    }
}
