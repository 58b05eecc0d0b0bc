/*
 * Logic action that cross-fades a target's Animator into a named state over crossTime seconds.
 * Enable clears the playing flag and caches the Animator. The first Play starts the fade and
 * resolves at once only when resolveOnStart is set. With no Animator or no state name, it resolves
 * immediately.
 */
using Inspector;
using System;
using UnityEngine;

namespace Logic
{
    [AdvancedInspector, AddComponentMenu(""), Descriptor(Name = "Cross Fade Animator")]
    public class CrossFadeAnimatorAction : LogicAction
    {
        [SerializeField, Inspect]
        private LogicReference target;
        [SerializeField, Inspect]
        private string stateName;
        [SerializeField, Inspect]
        private bool resolveOnStart;
        private bool playing;
        private Animator animator;

        [SerializeField, Inspect]
        private float crossTime = 0.5f;


        public override void Enable()
        {
            this.playing = false;

            GameObject target = (GameObject)this.target;
            if (target == null)
            {
                return;
            }
            this.animator = target.GetComponent<Animator>();
        }

        public override bool Play()
        {
            if (this.animator == null || String.IsNullOrEmpty(this.stateName))
            {
                return true;
            }

            if (!this.playing)
            {
                this.animator.CrossFade(this.stateName, this.crossTime);
                this.playing = true;
                return resolveOnStart;
            }

            // Otherwise it waits until the named state is no longer the next state on layer 0,
            // which is when the transition has ended.
            return resolveOnStart || !this.animator.GetNextAnimatorStateInfo(0).IsName(this.stateName);
        }
    }
}
