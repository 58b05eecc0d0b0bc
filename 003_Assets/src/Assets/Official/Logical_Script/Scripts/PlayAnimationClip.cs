/*
 * Plays a clip through the target's legacy Animation component, and Enable adds that component if
 * it is missing. Enable must run before Play, since it resolves the component. Play starts the
 * clip once; it finishes at once with resolveOnStart, otherwise when the clip stops playing.
 */
using UnityEngine;

using Inspector;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "Play Animation" )]
	public class PlayAnimationClip : LogicAction {

		[SerializeField]
		[Inspect]
		LogicReference target;

		[SerializeField]
		[Inspect]
		AnimationClip clip;

		[SerializeField]
		[Inspect]
		bool resolveOnStart;

		bool playing;
		Animation component;

		public override void Enable() {
			playing = false;

			GameObject obj = target;
			if ( obj == null ) {
				return;
			}

			component = obj.GetComponent<Animation>();
			if ( component == null ) {
				component = obj.AddComponent<Animation>();
			}
		}

		public override bool Play() {
			if ( clip == null || component == null ) {
				return true;
			}

			if ( !playing ) {
				component.AddClip( clip, clip.name );
				component.Play( clip.name );
				playing = true;
			}

			return resolveOnStart || !component.IsPlaying( clip.name );
		}
	}
}
