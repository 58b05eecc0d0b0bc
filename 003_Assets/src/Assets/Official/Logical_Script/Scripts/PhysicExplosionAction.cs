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

			foreach ( Collider col in cols ) {
				Rigidbody[] bodies = col.GetComponents<Rigidbody>();
				foreach ( Rigidbody body in bodies ) {
					body.AddExplosionForce( force, pos, range );
				}
			}

			return true;
		}
	}
}
