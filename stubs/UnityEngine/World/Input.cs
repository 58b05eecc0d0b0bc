// Stand-in for Unity's Input: keys, buttons, mouse, axes and touches that the host sets (SetKey, SetMouseButton, SetButton,
// SetAxis, SetTouches, mousePosition...). Down/Up edges last one frame; "Mouse ..." axes reset each frame; at the end of a
// frame Began/Moved touches become Stationary and Ended/Canceled touches go away.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; set; } = Quaternion.identity;
		public Vector3 rotationRate { get; set; }
		public Vector3 rotationRateUnbiased { get; set; }
		public Vector3 gravity { get; set; }
		public Vector3 userAcceleration { get; set; }
		public float updateInterval { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<object> held = new HashSet<object>(), down = new HashSet<object>(), up = new HashSet<object>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0];

		static Input()
		{
			Host.EndOfFrame += EndOfFrame;
			Host.OnReset += () =>
			{
				held.Clear(); down.Clear(); up.Clear(); axes.Clear(); touchList = new Touch[0];
				mousePosition = acceleration = Vector3.zero; gyro = new Gyroscope(); touchSupported = multiTouchEnabled = true;
			};
		}

		static void EndOfFrame()
		{
			down.Clear(); up.Clear();
			foreach (var k in axes.Keys.Where(k => k.StartsWith("Mouse")).ToList()) axes.Remove(k);
			touchList = touchList.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
				.Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
		}

		static void Set(object k, bool pressed)
		{
			if (pressed && held.Add(k)) down.Add(k);
			else if (!pressed && held.Remove(k)) up.Add(k);
		}
		/// <summary>
		/// Single digits map to the Alpha keys; other names lose their spaces and parse
		/// case-insensitively as KeyCode names, so an unknown name throws from Enum.Parse.
		/// </summary>
		static KeyCode Key(string name) => name.Length == 1 && char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : (KeyCode)Enum.Parse(typeof(KeyCode), name.Replace(" ", ""), true);
		static object Button(string name) => "button:" + name;

		// host side
		public static void SetKey(KeyCode key, bool pressed) => Set(key, pressed);
		public static void SetMouseButton(int button, bool pressed) => Set(KeyCode.Mouse0 + button, pressed);
		public static void SetButton(string buttonName, bool pressed) => Set(Button(buttonName), pressed);
		public static void SetAxis(string axisName, float value) => axes[axisName] = value;
		public static void SetTouches(params Touch[] touches) => touchList = (Touch[])touches.Clone();

		public static Vector3 mousePosition { get; set; }
		public static Vector3 acceleration { get; set; }
		public static bool touchSupported { get; set; } = true;
		public static bool multiTouchEnabled { get; set; } = true;
		public static Gyroscope gyro { get; private set; } = new Gyroscope();

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetKey(string name) => GetKey(Key(name));
		public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
		public static bool GetKeyUp(string name) => GetKeyUp(Key(name));
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static bool GetButton(string buttonName) => held.Contains(Button(buttonName));
		public static bool GetButtonDown(string buttonName) => down.Contains(Button(buttonName));
		public static bool GetButtonUp(string buttonName) => up.Contains(Button(buttonName));
		/// <summary>
		/// No axis settings exist here: an unset axis reads 0 rather than throwing as Unity does,
		/// and values come back unsmoothed.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
		/// <summary>
		/// Same value as GetAxis, since nothing is smoothed here.
		/// </summary>
		public static float GetAxisRaw(string axisName) => GetAxis(axisName);
		/// <summary>
		/// Buttons set by SetButton count too, unlike Unity, where only keys and mouse buttons do.
		/// </summary>
		public static bool anyKey => held.Count > 0;
		public static bool anyKeyDown => down.Count > 0;

		public static int touchCount => touchList.Length;
		public static Touch[] touches => (Touch[])touchList.Clone();
		public static Touch GetTouch(int index) => touchList[index];
	}
}
