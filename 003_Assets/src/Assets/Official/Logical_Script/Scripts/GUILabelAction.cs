/*
 * Draws a read-only text label with Unity's immediate-mode GUI on each Draw call, tinted by Color
 * and optionally styled. Each property wraps a private serialized field, so the inspector works
 * through the properties while Unity stores the fields. The label text comes from a String-typed
 * variable when one is bound, otherwise from message. Play does nothing; Draw must run during an
 * OnGUI pass.
 */
using Inspector;
using UnityEngine;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "GUI Label" )]
	public class GUILabelAction : LogicAction {

		[SerializeField]
		VariableBehaviour variableText;
		[SerializeField]
		Localization.TextID message = new Localization.TextID();
		[Inspect( "IsVariableText" )]
		public Localization.TextID Message {
			get { return message; }
			set { message = value; }
		}
		/// <summary>
		/// True when no variable is bound; the inspector condition on Message uses it, so the fixed
		/// text is offered only then.
		/// </summary>
		public bool IsVariableText() {
			if ( VariableText == null ) {
				return true;
			}

			return false;
		}

		[Inspect]
		[Inspector.Help( "VariableTextType" )]
		public VariableBehaviour VariableText {
			get { return variableText; }
			set { variableText = value; }
		}

		public HelpAttribute VariableTextType() {
			if ( variableText != null &&
				variableText.Type != Variable.VariableType.String ) {
				return new HelpAttribute( HelpType.Error, "Wrong Variable Type" );
			}

			return null;
		}

		[SerializeField]
		Rect position;
		[Inspect]
		public Rect Position {
			get { return position; }
			set { position = value; }
		}

		[SerializeField]
		bool useStyle;
		[Inspect]
		public bool UseStyle {
			get { return useStyle; }
			set { useStyle = value; }
		}

		[SerializeField]
		Color color = Color.white;
		[Inspect( "IsUsingStyle", false )]
		public Color Color {
			get { return color; }
			set { color = value; }
		}

		[SerializeField]
		GUIStyle style = new GUIStyle();
		[Bypass]
		[Expandable]
		[CreateDerived]
		[Inspect( "IsUsingStyle" )]
		public GUIStyle Style {
			get { return style; }
			set { style = value; }
		}

		public bool IsUsingStyle() {
			return UseStyle;
		}

		public override bool Play() {
			return false;
		}
		public override void Draw() {
			base.Draw();

			// Saved and restored at the end, so the tint, which is applied even when a style is
			// used, does not leak into later GUI calls.
			Color lastColor = GUI.color;
			GUI.color = Color;

			string text;
			if ( variableText != null && variableText.Type == Variable.VariableType.String ) {
				text = (string)variableText.Value;
			} else {
				text = message;
			}

			if ( useStyle ) {
				GUI.Label( position, text, style );
			} else {
				GUI.Label( position, text );
			}

			GUI.color = lastColor;
		}
	}
}
