// Stand-in for Unity's TouchScreenKeyboard: Open returns a visible keyboard whose text and status the host may set
// (TouchScreenKeyboard.Last is the one opened last).
namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	public class TouchScreenKeyboard
	{
		public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }
		static TouchScreenKeyboard() { Host.OnReset += () => Last = null; }
		public static bool isSupported { get; set; } = true;
		public static bool hideInput { get; set; }
		public static TouchScreenKeyboard Last { get; private set; }
		public static bool visible => Last != null && Last.active;

		public string text { get; set; }
		public TouchScreenKeyboardType type { get; private set; }
		public Status status { get; set; }
		public bool active { get => status == Status.Visible; set => status = value ? Status.Visible : Status.LostFocus; }
		public bool done => status == Status.Done;
		public bool wasCanceled => status == Status.Canceled;

		/// <summary>
		/// Unity hands the autocorrection, multiline, secure, alert and placeholder arguments to
		/// the native keyboard, but this stub ignores them.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true,
			bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
			=> Last = new TouchScreenKeyboard { text = text, type = keyboardType };
	}
}
