/*
 * Sets isKinematic and useGravity on the Rigidbody of each referenced object and finishes in one
 * call. Unset references and objects without a Rigidbody are skipped.
 */
using UnityEngine;
using Inspector;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu("")]
	[Descriptor( Name = "Set RigidBody")]
	public class RigidBodyAction : LogicAction {

		[SerializeField]
		[Inspect]
		LogicReference[] rigidBodies;

		[SerializeField]
		[Inspect]
		bool useGravity;

		[SerializeField]
		[Inspect]
		bool isKinematic;

		public override bool Play() {
			for ( int i = 0; i < rigidBodies.Length; i++ ) {
				GameObject obj = rigidBodies[i];
				if ( obj != null ) {
					Rigidbody body = obj.GetComponent<Rigidbody>();
					// Unity's bool conversion also skips a destroyed Rigidbody.
					if ( body ) {
						body.isKinematic = isKinematic;
						body.useGravity = useGravity;
					}
				}
			}
			return true;
		}

	}
}
