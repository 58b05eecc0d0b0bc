/*
 * Replays one recorded change on a scene Transform. Each instance holds a type code t, a payload
 * string p and an object index i. Apply turns t into PropertyType and hands p to a matching
 * parser. That parser either moves or rotates the target, spawns a prefab and registers it with
 * the recorder, or forwards a named value to the target through SendMessage.
 */
using UnityEngine;
using System;
using AlleTo.Utils;
using Object = UnityEngine.Object;

namespace AlleTo.DataRecorder {
namespace BackEnd {
public class FrameProperty {
	
	/// <summary>
	/// The numeric order of these members is what t stores, so inserting or reordering members
	/// changes how existing recorded values are read back.
	/// </summary>
	public enum PropertyType {
		Location,
		LocalLocation,
		Position2D,
		Position3D,
		Rotation,
		Instantiate,
		FunctionCall,
		Integer,
		Float,
		String,
		Boolean,
		Vector2,
		Vector3,
		Vector3AndString,
		Vector3AndInt
	}
	
	// Properties...
	public string p = "";	// property
	public int i;	// indexNr
	public int t;	// type
	
	/// <summary>
	/// Leaves p empty and i and t at zero, and zero maps to Location.
	/// </summary>
	public FrameProperty() {
	}
	
	public FrameProperty(int _type, string _property, int _objectIndex) {
		p = _property;
		i = _objectIndex;
		t = _type;
	}
	
	public void Apply(Transform target) {
		// Any t that matches no branch below leaves the target untouched.
		PropertyType type = (PropertyType) Enum.ToObject(typeof(PropertyType), t);
		
		if(type == PropertyType.Location) {
			ApplyLocation(target);
		}
		else if(type == PropertyType.Position2D) {
			ApplyPosition2D(target);
		}
		else if(type == PropertyType.Position3D) {
			ApplyPosition3D(target);
		}
		else if(type == PropertyType.Rotation) {
			ApplyRotation(target);
		}
		else if(type == PropertyType.Instantiate) {
			ApplyInstantiate(target);
		}
		else if(type == PropertyType.FunctionCall) {
			ApplyFunctionCall(target);
		}
		else if(type == PropertyType.Integer) {
			ApplyInteger(target);
		}
		else if(type == PropertyType.Float) {
			ApplyFloat(target);
		}
		else if(type == PropertyType.String) {
			ApplyString(target);
		}
		else if(type == PropertyType.Boolean) {
			ApplyBoolean(target);
		}
		else if(type == PropertyType.Vector2) {
			ApplyVector2(target);
		}
		else if(type == PropertyType.Vector3) {
			ApplyVector3(target);
		}
		else if(type == PropertyType.Vector3AndString || type == PropertyType.Vector3AndInt) {
			// Both types go to the same method, which passes everything after the first colon of p
			// to the target as one string.
			ApplyVector3AndString(target);
		}
	}
	
	void ApplyLocation(Transform target) {
		bool isLocal = false;
		Vector3 pos = Vector3.zero;
		Vector3 rot = Vector3.zero;
		
		StringUtil.ParseLocation(this.p, ref isLocal, ref pos, ref rot);
		
		// Any position component above 2000 makes the method log and return before either position
		// or rotation is set.
		if (pos.x > 2000 || pos.y > 2000 || pos.z > 2000) {
			Debug.Log("ERROR: " + pos + " ::: " + rot + " ::: " + target.name);
			return;
		}
		
		if(isLocal) {
			target.localPosition = pos;
			target.localEulerAngles = rot;
		}
		else {
			target.position = pos;
			target.eulerAngles = rot;
		}
	}
	
	void ApplyPosition2D(Transform target) {
		Vector2 pos = StringUtil.ParseVector2(this.p);
		
		target.position = pos;
	}
	
	void ApplyPosition3D(Transform target) {
		bool isLocal = false;
		Vector3 pos = Vector3.zero;
		
		StringUtil.ParsePosition3D(this.p, ref isLocal, ref pos);
		
		if(isLocal) {
			target.localPosition = pos;
		}
		else {
			target.position = pos;
		}
	}
	
	void ApplyRotation(Transform target) {
		bool isLocal = false;
		Vector3 rot = Vector3.zero;
		
		// Rotation reuses the position parser, so its payload has the same flag-plus-vector shape
		// as Position3D.
		StringUtil.ParsePosition3D(this.p, ref isLocal, ref rot);
		
		if(isLocal) {
			target.localEulerAngles = rot;
		}
		else {
			target.eulerAngles = rot;
		}
	}
	
	void ApplyInstantiate(Transform target) {
		// split[0] is the Resources path and split[1] the local flag. The new object receives i
		// through SetIndex and is registered with the recorder under the same index.
		string[] split = p.Split(':');	// Instantiate object parameters
		
		//Object type:isLocal:position:rotation
		
		Object obj = Resources.Load(split[0]);
		Transform trans = ((GameObject) Object.Instantiate(obj)).transform;
		
		if(StringUtil.ParseBool(split[1])) {
			trans.localPosition = StringUtil.ParseVector3(split[2]);
			trans.localEulerAngles = StringUtil.ParseVector3(split[3]);
		}
		else {
			trans.position = StringUtil.ParseVector3(split[2]);
			trans.eulerAngles = StringUtil.ParseVector3(split[3]);
		}
		
		trans.SendMessage("SetIndex", i);
		
		FrontEnd.Recorder.Instance.AddObjectAtPosition(i, trans, false);
	}
	
	void ApplyFunctionCall(Transform target) {
		target.SendMessage(this.p);
	}
	
	void ApplyInteger(Transform target) {
		string[] split = this.p.Split(':');
		
		target.SendMessage(split[0], int.Parse(split[1]));
	}
	
	void ApplyFloat(Transform target) {
		string[] split = this.p.Split(':');
		
		target.SendMessage(split[0], float.Parse(split[1]));
	}
	
	void ApplyString(Transform target) {
		// The limit of 2 keeps any later colons inside the string argument, e.g. "Say:a:b" sends
		// "a:b" to Say.
		string[] split = this.p.Split(new char[] { ':' }, 2);
		target.SendMessage(split[0], split[1]);
		
	}
	
	void ApplyBoolean(Transform target) {
		string[] split = this.p.Split(':');
		
		target.SendMessage(split[0], StringUtil.ParseBool(split[1]));
	}
	
	void ApplyVector2(Transform target) {
		string[] split = this.p.Split(':');
		
		target.SendMessage(split[0], StringUtil.ParseVector2(split[1]));
	}
	
	void ApplyVector3(Transform target) {
		// Unlike the other SendMessage handlers, this one skips a null or destroyed target.
		if(target) {
			string[] split = this.p.Split(':');
			
			target.SendMessage(split[0], StringUtil.ParseVector3(split[1]));
		}
	}
	
	void ApplyVector3AndString(Transform target) {
		// With a limit of 3, split[2] holds the rest of p, and rejoining gives everything after
		// the first colon, e.g. "M:x:y:z" becomes ["M","x","y:z"] and sends "x:y:z" to M.
		string [] split = p.Split(new char[] { ':' }, 3);
		target.SendMessage(split [0], split [1] + ":" + split [2]);
	}
}
}
}
