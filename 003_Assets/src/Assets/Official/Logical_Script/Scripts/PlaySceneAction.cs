/*
 * Starts a scene once unless it is already playing, then reports done on the call where its state
 * is Resolved or Stop; an unset scene finishes at once.
 */
using UnityEngine;

using Inspector;
using Stage;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "Play Scene" )]
	public class PlaySceneAction : LogicAction {

		[SerializeField]
		[Inspect]
		Stage.Stage scene;
		bool playing;
		
		public override bool Play() {
			if ( scene == null ) {
				return true;
			}

			if ( !this.playing ) {
				if ( scene.State != SceneState.Play ) {
					scene.Play();
				}
				this.playing = true;
			}

			return scene.State == SceneState.Resolved || scene.State == SceneState.Stop;
		}
	}
}
