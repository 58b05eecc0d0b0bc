using System.Collections.Generic;
using UnityEngine;

namespace AlleTo.DataRecorder {
namespace FrontEnd {
/// <summary>
/// The recorder of the scene: holds the recorded objects by index, which frame properties apply to.
/// </summary>
public class Recorder : MonoBehaviour {
	
	public static Recorder Instance { get; private set; }
	
	List<Transform> objects = new List<Transform>();
	
	public List<Transform> Objects {
		get { return objects; }
	}
	
	void Awake() {
		Instance = this;
	}
	
	// Puts obj at index; with replace, the object that held the index is destroyed.
	public void AddObjectAtPosition(int index, Transform obj, bool replace) {
		while(objects.Count <= index) {
			objects.Add(null);
		}
		if(replace && objects[index] != null) {
			Destroy(objects[index].gameObject);
		}
		objects[index] = obj;
	}
}
}
}
