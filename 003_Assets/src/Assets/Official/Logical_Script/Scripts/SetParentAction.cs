/*
 * Reparents every referenced child under parent, resolved once before the loop, and finishes in
 * one call; unset children are skipped.
 */
using UnityEngine;

using Inspector;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "Set Parent" )]
	public class SetParentAction : LogicAction {

		[SerializeField]
		[Inspect]
		LogicReference[] children;

		[SerializeField]
		[Inspect]
		LogicReference parent;

		public override bool Play() {
			GameObject p = parent;
			for ( int i = 0; i < children.Length; i++ ) {
				GameObject obj = children[i];
				if ( obj != null ) {
					// An unset parent detaches the children to the scene root instead.
					if ( p != null ) {
						obj.transform.parent = p.transform;
					} else {
						obj.transform.parent = null;
					}
				}
			}
			return true;
		}

	}
}
