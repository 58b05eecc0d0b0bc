/*
 * Each parser throws on malformed input instead of returning a default: too few ':' fields or
 * vector components index past the array, and a number float.Parse rejects raises its exception.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace AlleTo.Utils {
/// <summary>
/// Parsers of recorded property strings: fields split by ':', vectors "x,y,z" (brackets allowed), booleans "1" or "true".
/// </summary>
public static class StringUtil {
	
	// "isLocal:position:rotation"
	public static void ParseLocation(string s, ref bool isLocal, ref Vector3 position, ref Vector3 rotation) {
		string[] split = s.Split(':');
		isLocal = ParseBool(split[0]);
		position = ParseVector3(split[1]);
		rotation = ParseVector3(split[2]);
	}
	
	// "isLocal:position"
	public static void ParsePosition3D(string s, ref bool isLocal, ref Vector3 position) {
		string[] split = s.Split(':');
		isLocal = ParseBool(split[0]);
		position = ParseVector3(split[1]);
	}
	
	public static bool ParseBool(string s) {
		s = s.Trim();
		// Any other text, such as "0" or "yes", gives false.
		return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
	}
	
	public static Vector2 ParseVector2(string s) {
		float[] v = ParseFloats(s);
		return new Vector2(v[0], v[1]);
	}
	
	public static Vector3 ParseVector3(string s) {
		float[] v = ParseFloats(s);
		return new Vector3(v[0], v[1], v[2]);
	}
	
	static float[] ParseFloats(string s) {
		// Only spaces and parentheses are trimmed from the ends. Numbers use the invariant
		// culture, so "(1.5, 2, -3)" gives 1.5, 2 and -3 on any device locale, and float.Parse
		// accepts the space after each comma.
		string[] split = s.Trim(' ', '(', ')').Split(',');
		float[] values = new float[split.Length];
		for(int i = 0; i < split.Length; i++) {
			values[i] = float.Parse(split[i], CultureInfo.InvariantCulture);
		}
		return values;
	}
}
}
