using Inspector;
using UnityEngine;

namespace Logic {
	/// <summary>
	/// A variable in the scene, of a fixed type, that logic blocks read and write.
	/// </summary>
	[AdvancedInspector]
	public class VariableBehaviour : MonoBehaviour {

		[SerializeField]
		[Inspect]
		[DisplayAsParent]
		Variable.VariableContainer container = new Variable.VariableContainer();

		public Variable.VariableType Type {
			get { return container.Type; }
		}

		public object Value {
			get { return container.Value; }
			set { container.Value = value; }
		}

		// Setting keeps this variable's type: the value is cast into it.
		public Variable.VariableContainer Container {
			get { return container; }
			set { container.Value = value.Value; }
		}
	}
}
