/*
 * Writes a new value into a target variable, computed from one or two operands. Each operand comes
 * either from another variable or from an inline container. The inspector helpers decide which
 * fields appear and which operations are offered for the target's type. Play resolves the first
 * operand, then combines it with the target's current value for Set and the To operations, or with
 * a second operand for the plain operations. The result is stored through target.Container.
 */
using System;
using UnityEngine;
using Inspector;
using System.Collections.Generic;
using System.Collections;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "Modify Variable" )]
	public class ModifyVariableAction : LogicAction {

		[SerializeField]
		VariableBehaviour target;
		[Inspect]
		public VariableBehaviour Target {
			get { return target; }
			set { target = value; }
		}

		[SerializeField]
		Variable.VariableAction action = Variable.VariableAction.Set;
		[Inspect( "IsTarget" )]
		[Restrict( "RestrictAction" )]
		public Variable.VariableAction Action {
			get { return action; }
			set { action = value; }
		}

		/// <summary>
		/// Gates the Action field in the inspector, so no operation can be chosen until a target is
		/// set.
		/// </summary>
		public bool IsTarget() {
			if ( target == null ) {
				return false;
			} else {
				return true;
			}
		}

		/// <summary>
		/// Builds the operations offered for the target's type. Set is offered for every type;
		/// Boolean, Bounds and Rect get nothing more; String adds Addition and AdditionTo; every
		/// other type gets all nine. Example: a Float target yields nine entries, a String target
		/// three, and no target an empty list.
		/// </summary>
		public IList RestrictAction() {
			List<object> actions = new List<object>();

			if ( target == null ) {
				return actions;
			} else {
				actions.Add( Variable.VariableAction.Set );

				if ( target.Type != Variable.VariableType.Boolean &&
					target.Type != Variable.VariableType.Bounds &&
					target.Type != Variable.VariableType.Rect ) {

					actions.Add( Variable.VariableAction.Addition );
					actions.Add( Variable.VariableAction.AdditionTo );

					if ( target.Type != Variable.VariableType.String ) {
						actions.Add( Variable.VariableAction.Division );
						actions.Add( Variable.VariableAction.DivisionTo );
						actions.Add( Variable.VariableAction.Multiplication );
						actions.Add( Variable.VariableAction.MultiplicationTo );
						actions.Add( Variable.VariableAction.Substraction );
						actions.Add( Variable.VariableAction.SubstractionTo );
					}
				}

				return actions;
			}
		}

		[SerializeField]
		Variable.VariableReference reference1;
		[Inspect]
		public Variable.VariableReference Reference1 {
			get { return reference1; }
			set { reference1 = value; }
		}

		[SerializeField]
		VariableBehaviour source1;
		[Inspect( "IsRefVariable" )]
		public VariableBehaviour Source1 {
			get { return source1; }
			set { source1 = value; }
		}
		public bool IsRefVariable() {
			return reference1 == Variable.VariableReference.Variable;
		}

		[SerializeField]
		Variable.VariableContainer container1;
		[Inspect( "IsRefVariable", false )]
		[DisplayAsParent]
		public Variable.VariableContainer Container1 {
			get { return container1; }
			set { container1 = value; }
		}

		[SerializeField]
		Variable.VariableReference reference2;
		[Inspect( "ShowSecondReference" )]
		public Variable.VariableReference Reference2 {
			get { return reference2; }
			set { reference2 = value; }
		}

		/// <summary>
		/// The plain operations combine two operands, so a second reference is shown only for them;
		/// Set and the To variants use the target's own value instead.
		/// </summary>
		public bool ShowSecondReference() {

			if ( action == Variable.VariableAction.Addition ||
				action == Variable.VariableAction.Division ||
				action == Variable.VariableAction.Multiplication ||
				action == Variable.VariableAction.Substraction ) {
				return true;
			} else {
				return false;
			}
		}

		[SerializeField]
		VariableBehaviour source2;
		[Inspect( "ShowSecondVariable" )]
		public VariableBehaviour Source2 {
			get { return source2; }
			set { source2 = value; }
		}

		public bool ShowSecondVariable() {
			if ( !ShowSecondReference() ) {
				return false;
			} else {
				return reference2 == Variable.VariableReference.Variable;
			}
		}

		[SerializeField]
		Variable.VariableContainer container2 = new Variable.VariableContainer();
		[Inspect( "ShowSecondContainer" )]
		[DisplayAsParent]
		public Variable.VariableContainer Container2 {
			get { return container2; }
			set { container2 = value; }
		}

		public bool ShowSecondContainer() {
			if ( !ShowSecondReference() ) {
				return false;
			} else {
				return reference2 == Variable.VariableReference.Value;
			}
		}

		/// <summary>
		/// Compares only source1 with target, and only when both are set; a type mismatch is a
		/// warning, not an error.
		/// </summary>
		public HelpAttribute Help() {
			if ( source1 == null || target == null ) {
				return null;
			}

			if ( source1.Type != target.Type ) {
				return new HelpAttribute( HelpType.Warning, "The target variable and the source variable are not from the same type. Be sure their type can be implicitly cast from one to another." );
			}

			return null;
		}

		public override bool Play() {
			if ( target == null ) {
				return false;
			}

			Variable.VariableContainer value1;
			if ( this.reference1 == Variable.VariableReference.Variable ) {
				// A Variable reference with no source1 ends Play with false and leaves the target
				// unchanged.
				if ( source1 == null ) {
					return false;
				}
				value1 = source1.Container;
			} else {
				value1 = container1;
			}

			if ( this.action == Variable.VariableAction.AdditionTo ||
				this.action == Variable.VariableAction.DivisionTo ||
				this.action == Variable.VariableAction.MultiplicationTo ||
				this.action == Variable.VariableAction.SubstractionTo ||
				this.action == Variable.VariableAction.Set ) {

				// The target's current container is the first operand. For AdditionTo with
				// container1 holding 3, the target's value and 3 are combined into the new target
				// value.
				target.Container = Variable.VariableContainer.Modify( target.Container, value1, this.action );
			} else {
				Variable.VariableContainer value2;

				if ( this.reference2 == Variable.VariableReference.Variable ) {
					if ( source2 == null ) {
						return false;
					}
					value2 = source2.Container;
				} else {
					value2 = container2;
				}

				// The target's old value is not passed in here; it is replaced by the result of
				// combining value1 and value2.
				target.Container = Variable.VariableContainer.Modify( value1, value2, this.action );
			}

			// Reached only after the target has been written.
			return true;
		}

	}
}
