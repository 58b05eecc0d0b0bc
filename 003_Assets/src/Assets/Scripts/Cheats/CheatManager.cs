/*
 * Discovers cheats by reflection and keeps them in a static table keyed by name. On Start, unless
 * cheatManagerEnabled is false, FindAllCheats scans every type in the executing assembly for
 * static methods and properties that carry CheatAttribute. It wraps each one in a MethodCheatInfo
 * or PropertyCheatInfo and registers it through AddCheat. ExecuteCheat looks an entry up by name
 * and runs it, and GetCheats hands out the entries for UI such as CheatContent. Calls from C# code
 * to the members marked Conditional("DEBUG") are left out of builds where DEBUG is not defined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class CheatManager : Manager<CheatManager>
{
	/// <summary>
	/// Base entry: name is copied from the attribute's CheatName and serves as the key in
	/// cheatList; cheatType tells callers which subclass to cast to.
	/// </summary>
	public class CheatInfo
	{
		public CheatAttribute cheatAttribute;
		public string name;
		public Type type;
		public ECheatType cheatType;

		public CheatInfo(CheatAttribute cheatAttribute, Type type, ECheatType cheatType)
		{
			this.cheatAttribute = cheatAttribute;
			this.name = cheatAttribute.CheatName;
			this.type = type;
			this.cheatType = cheatType;
		}
	}

	public class MethodCheatInfo : CheatInfo
	{
		public MethodInfo methodInfo;

		public MethodCheatInfo(CheatAttribute cheatAttribute, Type type, MethodInfo methodInfo) : base(cheatAttribute, type, ECheatType.Method)
		{
			this.methodInfo = methodInfo;
		}

		/// <summary>
		/// Invokes with a null target and no arguments, matching the static methods FindAllCheats
		/// collects; a method that expects parameters fails on this call.
		/// </summary>
		public void Execute()
		{
			methodInfo.Invoke(null, null);
		}
	}

	public class PropertyCheatInfo : CheatInfo
	{
		public PropertyInfo propertyInfo;

		public PropertyCheatInfo(CheatAttribute cheatAttribute, Type type, PropertyInfo propertyInfo) : base(cheatAttribute, type, ECheatType.Property)
		{
			this.propertyInfo = propertyInfo;
		}

		/// <summary>
		/// Sets the static property with a null target; param must already be of the property's
		/// type, as CheatContent converts it.
		/// </summary>
		public void Execute(object param)
		{
			propertyInfo.SetValue(null, param, null);
		}

		public object GetValue()
		{
			return propertyInfo.GetValue(null, null);
		}
	}

	GameObject cheatPanelInstance;

	/// <summary>
	/// Static, so registered entries are shared by every instance of the manager for the life of
	/// the domain.
	/// </summary>
	static Dictionary<string, CheatInfo> cheatList = new Dictionary<string, CheatInfo>();

	[DefaultPrefab("Framework5/Prefabs/Cheat/CheatPanel")]
	public GameObject cheatPanelPrefab;
	public bool cheatManagerEnabled = true;

	public enum ECheatType
	{
		Method,
		Property
	}

	[System.Diagnostics.Conditional("DEBUG")]
	void Start()
	{
		if(!cheatManagerEnabled)
			return;

		FindAllCheats();
    }

	[System.Diagnostics.Conditional("DEBUG")]
	void FindAllCheats()
	{
		Assembly assembly = Assembly.GetExecutingAssembly();

		foreach(Type type in assembly.GetTypes())
		{
			// Public and non-public static methods are searched; when a member carries the
			// attribute, only the first one, attributes[0], is used.
			foreach(MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic))
			{
				var attributes = method.GetCustomAttributes(typeof(CheatAttribute), false);

				if(attributes != null && attributes.Length > 0)
				{
					CheatAttribute cheatAttribute = attributes[0] as CheatAttribute;
					var cheatInfo = new MethodCheatInfo(cheatAttribute, type, method);
					AddCheat(cheatInfo);
				}
			}

			foreach(PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic))
			{
				var attributes = property.GetCustomAttributes(typeof(CheatAttribute), false);

				if(attributes != null && attributes.Length > 0)
				{
					CheatAttribute cheatAttribute = attributes[0] as CheatAttribute;
					var cheatInfo = new PropertyCheatInfo(cheatAttribute, type, property);
					AddCheat(cheatInfo);
				}
			}
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	void AddCheat(CheatInfo cheatInfo)
	{
		// Duplicate names are ignored rather than thrown on, so when two members share a CheatName
		// the one found first in the scan is kept.
		if(cheatList.ContainsKey(cheatInfo.name))
			return;

		cheatList.Add(cheatInfo.name, cheatInfo);
	}

	[System.Diagnostics.Conditional("DEBUG")]
	void Update()
	{
		// Entries without a CheatKey are skipped; for the rest, a fresh key press is checked
		// together with the modifier key being held.
		foreach(var cheatInfo in cheatList.Values)
		{
			KeyCode key = cheatInfo.cheatAttribute.CheatKey;
			
			if(key == KeyCode.None)
				continue;
			
			if(Input.GetKeyDown(key))
			{
				KeyCode modifierKey = cheatInfo.cheatAttribute.CheatModifierKey;
				
				if(modifierKey == KeyCode.None)
					continue;
				
				if(Input.GetKey(modifierKey))
				{
				}
			}
		}

		if(Input.touchCount == 3)
		{
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	public void ToggleCheatPanel()
	{
		if(cheatPanelPrefab == null)
			return;
		
		if(cheatPanelInstance == null)
		{
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	public void DestroyCheatPanel()
	{
		Destroy(cheatPanelInstance);
		cheatPanelInstance = null;
	}

	[System.Diagnostics.Conditional("DEBUG")]
	public void ExecuteCheat(string cheatName, object param = null)
	{
		CheatInfo cheatInfo;

		// Unknown names do nothing; param is used only for property cheats and must match the
		// property's type.
		if(cheatList.TryGetValue(cheatName, out cheatInfo))
		{
			switch(cheatInfo.cheatType)
			{
				case ECheatType.Method:
					var method = (MethodCheatInfo)cheatInfo;
					method.Execute();
					break;

				case ECheatType.Property:
					var property = (PropertyCheatInfo)cheatInfo;
					property.Execute(param);
					break;
			}
		}
	}

	/// <summary>
	/// Builds a new list on each call, so callers cannot change the table through it.
	/// </summary>
	public List<CheatInfo> GetCheats()
	{
		return cheatList.Values.ToList();
	}
}
