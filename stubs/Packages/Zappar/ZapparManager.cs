// Stand-in for Zappar's ZapparManager: hands tracking results to registered listeners each frame; the host reports markers and frames.
using System.Collections.Generic;
using UnityEngine;
using ZapparNative;

public class ZapparManager : MonoBehaviour
{
	public interface IMapTargetListener
	{
		int minimumCodes { get; }
		void OnSeen();
		void OnNotSeen();
		void OnTransformUpdate(int mapIndex, bool isWorldMap);
	}

	public interface ICameraFrameListener
	{
		void OnFrameUpdated();
	}

	public static ZapparManager Instance { get; private set; }

	public GameObject monoCamera;
	public bool cameraRunning = true;

	readonly List<KeyValuePair<int, IMapTargetListener>> mapListeners = new List<KeyValuePair<int, IMapTargetListener>>();
	readonly List<ICameraFrameListener> frameListeners = new List<ICameraFrameListener>();
	readonly HashSet<KeyValuePair<int, IMapTargetListener>> seen = new HashSet<KeyValuePair<int, IMapTargetListener>>();
	readonly Dictionary<int, int> codesSeen = new Dictionary<int, int>();

	public GameObject GetMonoCamera { get { return monoCamera != null ? monoCamera : gameObject; } }

	void Awake() { Instance = this; }

	void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}

	public void RegisterMapTargetListener(int mapIndex, IMapTargetListener listener)
	{
		var entry = new KeyValuePair<int, IMapTargetListener>(mapIndex, listener);
		if (!mapListeners.Contains(entry)) mapListeners.Add(entry);
	}

	public void RegisterCameraFrameListener(ICameraFrameListener listener)
	{
		if (!frameListeners.Contains(listener)) frameListeners.Add(listener);
	}

	public void ReportMarker(int mapIndex, Vector3 position, Quaternion rotation, bool visible = true, int codes = 1)
	{
		ZS.SetMapPose(mapIndex, position, rotation);
		codesSeen[mapIndex] = visible ? codes : 0;
	}

	void Update()
	{
		mapListeners.RemoveAll(e => Gone(e.Value));
		frameListeners.RemoveAll(Gone);
		foreach (var entry in mapListeners.ToArray())
		{
			var listener = entry.Value;
			int codes;
			bool visible = cameraRunning && codesSeen.TryGetValue(entry.Key, out codes) && codes > 0 && codes >= listener.minimumCodes;
			if (visible)
			{
				listener.OnTransformUpdate(entry.Key, false);
				if (seen.Add(entry)) listener.OnSeen();
			}
			else if (seen.Remove(entry))
			{
				listener.OnNotSeen();
			}
		}
		if (!cameraRunning) return;
		foreach (var listener in frameListeners.ToArray()) listener.OnFrameUpdated();
	}

	static bool Gone(object listener) { return listener is Object o && o == null; }
}
