/*
 * Starts or stops the particle system, its child systems included, according to play, and finishes
 * in the same call; an unset system is skipped.
 */
using UnityEngine;
using Inspector;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "Particle Play" )]
	public class ParticlePlayAction : LogicAction {

		[SerializeField]
		[Inspect]
		ParticleSystem system;

		[SerializeField]
		[Inspect]
		bool play;



		public override bool Play() {
			if ( system != null ) {
				if ( play ) {
					system.Play( true );
				} else {
					system.Stop( true );
				}
			}
			
			return true;
		}

	}
}
