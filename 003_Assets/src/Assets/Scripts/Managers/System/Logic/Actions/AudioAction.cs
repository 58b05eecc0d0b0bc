/*
 * Logic action that plays an AudioItem through AudioManager once per enable, optionally at an
 * offset from a target and parented to it. Enable clears the stored AudioObject so the next Play
 * starts a new sound; later Play calls poll that sound, and Disable stops it when stopOnResolve is
 * set. The action resolves at once when resolveOnStart is set, when there is no item, or when
 * AudioManager returns nothing; otherwise it resolves when the sound stops playing.
 */
namespace Logic
{
    using Audio;
    using Inspector;
    using UnityEngine;

    [AdvancedInspector, AddComponentMenu(""), Descriptor(Name = "Audio Action")]
    public class AudioAction : LogicAction
    {
        [DontAllowSceneObject, Inspect, SerializeField]
        private AudioItem audioItem;
        [Inspect, SerializeField]
        private LogicReference target;
        [Inspect("HasTarget"), SerializeField]
        private bool parentToTarget;
        [Inspect, SerializeField]
        private bool resolveOnStart;
        [Inspect, SerializeField]
        private bool stopOnResolve;
        private AudioObject source;
        [Inspect("HasTarget"), SerializeField]
        private Vector3 offset = Vector3.zero;

        /// <summary>
        /// Controls inspector visibility of parentToTarget and offset. Returns true only when the
        /// reference resolves to a live GameObject.
        /// </summary>
        private bool HasTarget()
        {
            GameObject target = (GameObject)this.target;

            if (target == null || target == false)
            {
                return false;
            }
            return true;
        }

        public override void Enable()
        {
            this.source = null;

            base.Enable();
        }

        public override bool Play()
        {
            if (this.audioItem == null)
            {
                return true;
            }

            if (this.source == null)
            {
                GameObject target = (GameObject)this.target;
                if (target != null)
                {
                    if (this.parentToTarget)
                    {
                        // The offset is in the target's local space. On an unrotated, unscaled
                        // target at (5,0,0), an offset of (0,1,0) gives a world position of
                        // (5,1,0).
                        source = AudioManager.Play(this.audioItem, target.transform.TransformPoint(this.offset), target.transform);
                    }
                    else
                    {
                        source = AudioManager.Play(this.audioItem, target.transform.TransformPoint(this.offset));
                    }
                }
                else
                {
                    source = AudioManager.Play(this.audioItem);
                }

                if (this.source == null)
                {
                    return true;
                }
            }

            return resolveOnStart || (this.source != null && !this.source.IsPlaying);
        }

        public override void Disable()
        {
            if (this.source != null && stopOnResolve)
            {
                this.source.Stop();
            }
        }
    }
}
