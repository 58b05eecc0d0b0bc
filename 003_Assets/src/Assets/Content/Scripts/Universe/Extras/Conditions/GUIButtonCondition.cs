/*
 * Draws a button during the GUI pass, and Play reports true once the button has been clicked. Draw
 * ORs each click into pressed, so a click stays latched until Enable clears it. Play only reads
 * the latch.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// When evaluated, displays a GUI Button.
    /// If pressed, this block is true, false otherwise.
    /// </summary>
    [Descriptor(Name = "GUI Button")]
    [AddComponentMenu("")]
    [AdvancedInspector]
    public class GUIButtonCondition : LogicCondition
    {
        [Inspect]
        public Rect position;
        [Inspect]
        public Localization.TextID message = new Localization.TextID();
        [Inspect("IsStyle", false)]
        public Color color = Color.white;
        [Inspect]
        public bool useStyle;

        [Inspect("IsStyle", true), Expandable, CreateDerived, Bypass]
        public GUIStyle style = new GUIStyle();

        public bool IsStyle()
        {
            return useStyle;
        }

        bool pressed;

        public override void Enable()
        {
            pressed = false;
        }

        public override bool Play()
        {
            return pressed;
        }

        public override void Draw()
        {
            base.Draw();

            // The current GUI color is saved and restored so the tint applies only to this button.
            var c = GUI.color;
            GUI.color = color;
            if (useStyle)
            {
                pressed |= GUI.Button(position, (string)message, style);
            }
            else
            {
                pressed |= GUI.Button(position, (string)message);
            }
            GUI.color = c;
        }
    }
}
