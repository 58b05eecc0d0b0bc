/*
 * Pushes every rigidbody that has a collider within range of origin's position, using an explosion
 * force centered there, in a single call.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using Inspector;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "Physic Explosion" )]
	public class PhysicExplosionAction : LogicAction {

		[SerializeField]
		[Inspect]
		LogicReference origin;

		[SerializeField]
		[Inspect]
		float force;

		[SerializeField]
		[Inspect]
		float range;

		public override bool Play() {
			GameObject obj = origin;

			if ( obj == null ) {
				return true;
			}

			Vector3 pos = obj.transform.position;
			Collider[] cols = UnityEngine.Physics.OverlapSphere( pos, range );

			// A body with several colliders would otherwise be found repeatedly; HashSet.Add
			// returns false for repeats, so each body is pushed once.
			HashSet<Rigidbody> bodies = new HashSet<Rigidbody>();
			foreach ( Collider col in cols ) {
				Rigidbody body = col.attachedRigidbody;
				if ( body != null && bodies.Add( body ) ) {
					body.AddExplosionForce( force, pos, range );
				}
			}

			return true;
		}
	}
}
