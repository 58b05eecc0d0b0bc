/*
 * Spawns a copy of template at offset in the target's local space, with the target's rotation, and
 * can parent it to the target. It finishes in one call; a missing template or target spawns
 * nothing.
 */
using UnityEngine;
using Inspector;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "Particle Spawn" )]
	public class ParticleSpawnAction : LogicAction {

		[SerializeField]
		[Inspect]
		GameObject template;

		[SerializeField]
		[Inspect]
		LogicReference target;

		[SerializeField]
		[Inspect]
		Vector3 offset;

		[SerializeField]
		[Inspect]
		bool selfDestroy = true;

		[SerializeField]
		[Inspect]
		bool parentToTarget = true;

		public override bool Play() {
			if ( template == null ) {
				return true;
			}

			GameObject obj = target;

			if ( obj == null ) {
				return true;
			}

			GameObject go = GameObject.Instantiate(
				template,
				obj.transform.TransformPoint( offset ),
				obj.transform.rotation );

			if ( parentToTarget ) {
				go.transform.parent = obj.transform;
			}

			// A SelfDestructFX already on the copy is kept; one is added only when missing and
			// selfDestroy is set.
			SelfDestructFX sd = go.GetComponent<SelfDestructFX>();
			if ( sd == null && selfDestroy ) {
				go.AddComponent<SelfDestructFX>();
			}
			return true;
		}

	}
}
