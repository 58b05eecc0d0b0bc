// Stand-in for TextMesh Pro (TMPro): text components and the input field keep their state; TMP_Settings holds the project's CurrentSystemLanguage.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	[Flags]
	public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }

	public class TMP_Text : Graphic
	{
		[SerializeField] string m_text = "";
		public FontStyles fontStyle;
		public virtual string text { get { return m_text; } set { m_text = value; } }
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TMP_InputField : Selectable
	{
		[SerializeField] string m_Text = "";
		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public static class TMP_Settings
	{
		public static SystemLanguage CurrentSystemLanguage = SystemLanguage.English;
		static TMP_Settings() { Host.OnReset += () => CurrentSystemLanguage = SystemLanguage.English; }
	}
}
