/*
 * Draws an editable single-line text field and keeps its contents across frames. The text lives in
 * a String-typed variable when one is bound, otherwise in the private internalValue. Draw reads
 * the current text and passes it through GUI.TextField, which returns the edited string. It then
 * writes that result back to the same place the text came from. Play does nothing; Draw must be
 * called during an OnGUI pass.
 */
using Inspector;
using System;
using UnityEngine;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "GUI Text" )]
	public class GUITextAction : LogicAction {
		[SerializeField]
		VariableBehaviour variableText;
		[Inspect]
		[Inspector.Help( "VariableTextType" )]
		public VariableBehaviour VariableText {
			get { return variableText; }
			set { variableText = value; }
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
		[Inspect( "UseStyle", false )]
		public Color Color {
			get { return color; }
			set { color = value; }
		}

		[SerializeField]
		GUIStyle style = new GUIStyle();
		[Bypass]
		[Expandable]
		[CreateDerived]
		[Inspect( "UseStyle", true )]
		public GUIStyle Style {
			get { return style; }
			set { style = value; }
		}

		/// <summary>
		/// Holds typed text between Draw calls when no String variable is bound; it starts empty
		/// and is not serialized.
		/// </summary>
		string internalValue = string.Empty;

		public HelpAttribute VariableTextType() {
			if ( variableText != null &&
				variableText.Type != Variable.VariableType.String ) {
				return new HelpAttribute( HelpType.Error, "Wrong Variable Type" );
			}

			return null;
		}

		public override bool Play() {
			return false;
		}
		public override void Draw() {
			base.Draw();

			// Restored at the end so the Color tint does not affect later GUI drawing.
			Color lastColor = GUI.color;
			GUI.color = Color;

			string text;
			if ( variableText != null && variableText.Type == Variable.VariableType.String ) {
				text = (string)variableText.Value;
			} else {
				text = this.internalValue;
			}

			if ( useStyle ) {
				text = GUI.TextField( position, text, style );
			} else {
				text = GUI.TextField( position, text );
			}

			if ( variableText != null && variableText.Type == Variable.VariableType.String ) {
				variableText.Value = text;
			} else {
				this.internalValue = text;
			}

			GUI.color = lastColor;
		}
	}
}
