// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: there is no Java here, so the stand-in answers as a device that
// is not Android: calls do nothing and return default values (a blank object where an AndroidJavaObject is asked for).
// The one answer given: a permission request ("RequestPermission" with the permissions, a GameObject name and a method name,
// as com.torrotor.Utils.AndroidBridge takes it) is answered at once through that GameObject's SendMessage with
// "True" (PermissionsGranted, host-settable), as a device with no runtime permission gate would.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public static bool PermissionsGranted = true;
		static AndroidJavaObject() { Host.OnReset += () => PermissionsGranted = true; }
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		static T Answer<T>(string className) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className) : default;
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => Answer<T>(className);
		public void CallStatic(string methodName, params object[] args)
		{
			if (methodName == "RequestPermission" && args.Length == 3 && args[1] is string target && args[2] is string method)
				GameObject.Find(target)?.SendMessage(method, PermissionsGranted ? "True" : "False", SendMessageOptions.DontRequireReceiver);
		}
		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(className);
		public T Get<T>(string fieldName) => Answer<T>(className);
		public T GetStatic<T>(string fieldName) => Answer<T>(className);
		public void Set<T>(string fieldName, T val) { }
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
