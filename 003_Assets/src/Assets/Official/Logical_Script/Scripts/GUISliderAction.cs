/*
 * Draws a horizontal slider tied to a Float-typed variable, reading its value before drawing and
 * writing the slider result back on each Draw call. Without such a variable, the slider is drawn
 * disabled at minValue and nothing is stored. Two optional styles cover the track and the thumb.
 * Play does nothing; Draw must run inside OnGUI.
 */
using Inspector;
using UnityEngine;

namespace Logic {
	[AdvancedInspector]
	[AddComponentMenu( "" )]
	[Descriptor( Name = "GUI Slider" )]
	public class GUISliderAction : LogicAction {

		[Inspect]
		[Inspector.Help( "VariableValueType" )]
		public VariableBehaviour variableValue;

		[Inspect]
		public float minValue;
		[Inspect]
		public float maxValue;

		[Inspect]
		public Rect position;

		[Inspect]
		public bool useStyle;

		[Inspect( "IsUsingStyle", false )]
		public Color color = Color.white;

		[Inspect( "IsUsingStyle", true )]
		[Bypass]
		[Expandable]
		[CreateDerived]
		GUIStyle styleSlider = new GUIStyle();
		[Inspect( "IsUsingStyle", true )]
		[Bypass]
		[Expandable]
		[CreateDerived]
		GUIStyle styleThumb = new GUIStyle();


		public HelpAttribute VariableValueType() {
			if ( variableValue != null &&
				variableValue.Type != Variable.VariableType.Float ) {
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

			Color lastColor = GUI.color;
			GUI.color = color;

			// Example: with minValue 0, maxValue 10 and a variable holding 3.5, the slider opens
			// at 3.5; when unbound, it shows 0 and cannot be moved.
			float value = minValue;
			if ( variableValue != null && variableValue.Type == Variable.VariableType.Float ) {
				value = (float)variableValue.Value;
			} else {
				GUI.enabled = false;
			}

			if ( useStyle ) {
				value = GUI.HorizontalSlider( position, value, minValue, maxValue, styleSlider, styleThumb );
			} else {
				value = GUI.HorizontalSlider( position, value, minValue, maxValue );
			}

			if ( variableValue != null && variableValue.Type == Variable.VariableType.Float ) {
				variableValue.Value = value;
			}

			GUI.enabled = true;
			GUI.color = lastColor;
		}
	}
}
