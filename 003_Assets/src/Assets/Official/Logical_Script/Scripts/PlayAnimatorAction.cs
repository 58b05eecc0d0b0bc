/*
 * Starts a named state on the target's Animator and reports when it is done. Enable caches the
 * Animator but does not add one. The first Play call starts the state and returns resolveOnStart.
 */
using UnityEngine;

using Inspector;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "Play Animator" )]
	public class PlayAnimatorAction : LogicAction {

		[SerializeField]
		[Inspect]
		LogicReference target;

		[SerializeField]
		[Inspect]
		string stateName;

		[SerializeField]
		[Inspect]
		bool resolveOnStart;

		bool playing;
		Animator animator;

		public override void Enable() {
			playing = false;

			GameObject go = target;
			if ( go != null ) {
				this.animator = go.GetComponent<Animator>();
			}
		}

		public override bool Play() {
			if ( animator == null ||
				string.IsNullOrEmpty( stateName ) ) {
				return true;
			}
			
			if ( !playing ) {
				this.animator.Play( stateName );
				this.playing = true;
				return resolveOnStart;
			}

			AnimatorStateInfo state = this.animator.GetCurrentAnimatorStateInfo( 0 );
			// Done when resolveOnStart is set, when layer 0 has left the state, or when
			// normalizedTime has reached 1, meaning one full pass.
			return resolveOnStart || !state.IsName( stateName ) || state.normalizedTime >= 1;
		}
	}
}
