// Stand-in for Unity's UnityEngine.ScriptableObject (Awake/OnEnable on creation) and TextAsset (text and bytes of a file).
using System;
using System.Text;

namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) => Create(type, null);
		public static T CreateInstance<T>() where T : ScriptableObject => (T)Create(typeof(T), null);

		// fill runs before Awake/OnEnable, as data loaded from an asset does.
		internal static ScriptableObject Create(Type type, Action<ScriptableObject> fill)
		{
			var so = (ScriptableObject)EngineSerial.New(type);
			fill?.Invoke(so);
			EngineLoop.Awaken(so);
			return so;
		}
	}

	public class TextAsset : Object
	{
		string m_Text;
		byte[] m_Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) : this(text, Encoding.UTF8.GetBytes(text)) { }
		internal TextAsset(string text, byte[] bytes) { m_Text = text; m_Bytes = bytes; }

		public string text => m_Text;
		public byte[] bytes => m_Bytes;
		public override string ToString() => text;
	}
}
