/*
 * Draws a toggle with Unity's immediate-mode GUI on each Draw call, reading its label and state
 * and writing the new state back each time. The label comes from a String-typed variable when one
 * is bound, otherwise from message. The state comes from and returns to a Boolean-typed variable,
 * or to the private internalValue when none is bound. Play does nothing, so all behavior lives in
 * Draw, which must run inside an OnGUI pass.
 */
using Inspector;
using UnityEngine;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "GUI Checkbox" )]
	public class GUICheckboxAction : LogicAction {

		[Inspect]
		[Inspector.Help( "VariableTextType" )]
		public VariableBehaviour variableText;

		[Inspect( "IsVariableText" )]
		public Localization.TextID message = new Localization.TextID();

		[Inspect]
		[Inspector.Help( "VariableValueType" )]
		public VariableBehaviour variableValue;

		[Inspect]
		public Rect position;

		[Inspect]
		public bool useStyle;

		[Inspect( "IsUsingStyle", false )]
		Color color = Color.white;
		[Inspect( "IsUsingStyle" )]
		[Bypass]
		[Expandable]
		[CreateDerived]
		public GUIStyle style = new GUIStyle();

		/// <summary>
		/// Backs the checkbox when no Boolean variable is bound; it is not serialized, so it starts
		/// false after each load.
		/// </summary>
		bool internalValue;

		public bool IsVariableText() {
			if ( variableText == null ) {
				return true;
			}

			return false;
		}

		public HelpAttribute VariableTextType() {
			if ( variableText != null &&
				variableText.Type != Variable.VariableType.String ) {
				return new HelpAttribute( HelpType.Error, "Wrong Variable Type" );
			}

			return null;
		}
		public HelpAttribute VariableValueType() {
			if ( variableValue != null &&
				variableValue.Type != Variable.VariableType.Boolean ) {
				return new HelpAttribute( HelpType.Error, "Wrong Variable Type" );
			}

			return null;
		}

		public bool IsUsingStyle() {
			return useStyle;
		}

		public override bool Play() {
			return false;
		}
		public override void Draw() {
			base.Draw();

			// Saved so the tint applied below, used even with a style, is undone before returning
			// and does not color later GUI calls.
			Color lastColor = GUI.color;
			GUI.color = color;

			string text;
			// A bound variable of any type other than String falls back to message, which goes
			// through its implicit conversion to string.
			if ( variableText != null && variableText.Type == Variable.VariableType.String ) {
				text = (string)variableText.Value;
			} else {
				text = message;
			}

			bool value;
			if ( variableValue != null && variableValue.Type == Variable.VariableType.Boolean ) {
				value = (bool)variableValue.Value;
			} else {
				value = internalValue;
			}

			if ( useStyle ) {
				value = GUI.Toggle( position, value, text, style );
			} else {
				value = GUI.Toggle( position, value, text );
			}

			if ( variableValue != null && variableValue.Type == Variable.VariableType.Boolean ) {
				variableValue.Value = value;
			} else {
				internalValue = value;
			}

			GUI.color = lastColor;
		}
	}
}
