using System;
using UnityEngine;

// Marks a static method or property as a cheat, with its name and optional hotkey (modifier + key).
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
public class CheatAttribute : Attribute
{
	public string CheatName { get; private set; }
	public KeyCode CheatKey { get; private set; }
	public KeyCode CheatModifierKey { get; private set; }

	public CheatAttribute(string name, KeyCode key = KeyCode.None, KeyCode modifier = KeyCode.None)
	{
		CheatName = name;
		CheatKey = key;
		CheatModifierKey = modifier;
	}
}
