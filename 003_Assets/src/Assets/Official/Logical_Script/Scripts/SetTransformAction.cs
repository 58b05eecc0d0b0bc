/*
 * Places the reference object at an absolute position and rotation or, when destination is set,
 * relative to destination's transform. setPosition and setRotation choose which parts are written.
 */
using UnityEngine;

using Inspector;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "Set Transform" )]
	public class SetTransformAction : LogicAction {

		[SerializeField]
		[Inspect]
		LogicReference reference;

		[SerializeField]
		[Inspect]
		LogicReference destination;

		[SerializeField]
		[Inspect( "IsPosition" )]
		Vector3 position;

		[SerializeField]
		[Inspect]
		bool setRotation;
		[SerializeField]
		[Inspect( "IsRotation" )]
		Quaternion rotation;

		[SerializeField]
		[Inspect]
		bool setPosition = true;

		private bool IsPosition() {
			return setPosition;
		}

		private bool IsRotation() {
			return setRotation;
		}

		public override bool Play() {
			GameObject source = reference;
			GameObject dest = destination;

			if ( !source ) {
				return true;
			}

			if ( !dest ) {
				if ( this.setPosition ) {
					source.transform.position = this.position;
				}

				if ( this.setRotation ) {
					source.transform.rotation = this.rotation;
				}
			} else {
				if ( this.setPosition ) {
					// Position is read in destination's local space. A destination at (5, 0, 0)
					// with no rotation or scale and a position of (0, 1, 0) gives (5, 1, 0).
					source.transform.position = dest.transform.TransformPoint( this.position );
				}

				if ( this.setRotation ) {
					// The stored rotation is applied on top of destination's rotation, so it acts
					// as a local offset.
					source.transform.rotation = dest.transform.rotation * this.rotation;

				}
			}

			return true;
		}
	}
}
