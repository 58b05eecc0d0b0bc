// Stand-in for Unity's IMGUI (GUI, GUIStyle, ScaleMode): draws nothing; records the text drawn and takes the user's answers from the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	[System.Serializable] public class GUIStyle { }

	public static class GUI
	{
		public static Color color = Color.white;
		public static bool enabled = true;
		// Host side: texts (and texture names) drawn; HostAnswer(position, label, value) gives what the user did to a control, null for nothing.
		public static readonly List<string> Drawn = new List<string>();
		public static Func<Rect, string, object, object> HostAnswer;

		static GUI() { Host.OnReset += () => { Drawn.Clear(); HostAnswer = null; color = Color.white; enabled = true; }; }

		static T Ask<T>(Rect position, string text, T value)
		{
			if (text != null) Drawn.Add(text);
			return enabled && HostAnswer != null && HostAnswer(position, text, value) is T answer ? answer : value;
		}

		public static void Label(Rect position, string text, GUIStyle style = null) { Drawn.Add(text); }
		public static bool Button(Rect position, string text, GUIStyle style = null) { return Ask(position, text, false); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style = null) { return Ask(position, text, value); }
		public static string TextField(Rect position, string text, GUIStyle style = null) { return Ask(position, text, text); }

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider = null, GUIStyle thumb = null)
		{
			return Math.Clamp(Ask(position, null, value), Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { Drawn.Add(image != null ? image.name : null); }
	}
}
