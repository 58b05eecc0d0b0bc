/*
 * Moves and turns a referenced object by translation and rotation, spread over motionTime seconds,
 * applying a per-frame share on each Play call. Enable resets the timer. Play returns false while
 * moving, and true once the motion ends or when there is no target.
 */
using UnityEngine;
using Inspector;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "Mover" )]
	public class MoverAction : LogicAction {

		[SerializeField]
		[Inspect]
		LogicReference target;

		[SerializeField]
		[Inspect]
		Vector3 translation;

		[SerializeField]
		[Inspect]
		Vector3 rotation;

		[SerializeField]
		[Inspect]
		float motionTime;

		float timer;

		public override void Enable() {
			this.timer = 0;
		}

		public override bool Play() {
			GameObject obj = target;

			if ( obj == null ) {
				return true;
			}

			this.timer += Time.deltaTime;

			if ( this.timer >= this.motionTime ) {
				// Only the part of the frame inside motionTime is applied, so the totals come out
				// exact. With motionTime 2, timer 1.9 and deltaTime 0.3, the timer becomes 2.2 and
				// rest is (0.3 - 0.2) / 2 = 0.05 of the full move. A motionTime of zero applies
				// the whole move at once.
				float rest = this.motionTime > 0 ? ( Time.deltaTime - ( this.timer - this.motionTime ) ) / this.motionTime : 1;
				if ( translation != Vector3.zero ) {
					obj.transform.position += this.translation * rest;
				}
				if ( rotation != Vector3.zero ) {
					obj.transform.eulerAngles += this.rotation * rest;
				}
				return true;
			} else {
				if ( translation != Vector3.zero ) {
					obj.transform.position += ( this.translation / this.motionTime ) * Time.deltaTime;
				}
				if ( rotation != Vector3.zero ) {
					obj.transform.eulerAngles += ( this.rotation / this.motionTime ) * Time.deltaTime;
				}
				return false;
			}
		}

	}
}
