// Stand-in for the Advanced Inspector attributes (namespace Inspector): editor metadata only, no behaviour here.
using System;
using UnityEngine;

namespace Inspector
{
	public class AdvancedInspectorAttribute : Attribute { }

	public class InspectAttribute : Attribute
	{
		public int Priority { get; set; }
		public string MethodName { get; set; }
		public bool Condition { get; set; } = true;

		public InspectAttribute() { }
		public InspectAttribute(int priority) { Priority = priority; }
		public InspectAttribute(string methodName) { MethodName = methodName; }
		public InspectAttribute(string methodName, bool condition) { MethodName = methodName; Condition = condition; }
		public InspectAttribute(string methodName, int priority) { MethodName = methodName; Priority = priority; }
	}

	public class DescriptorAttribute : Attribute
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public Color Color { get; set; }

		public DescriptorAttribute() { }
		public DescriptorAttribute(float r, float g, float b) { Color = new Color(r, g, b); }
	}

	public enum HelpType { None, Info, Warning, Error }

	public class HelpAttribute : Attribute
	{
		public string MethodName { get; set; }
		public HelpType Type { get; set; }
		public string Message { get; set; }

		public HelpAttribute(string methodName) { MethodName = methodName; }
		public HelpAttribute(HelpType type, string message) { Type = type; Message = message; }
	}

	public class RestrictAttribute : Attribute
	{
		public string MethodName { get; set; }

		public RestrictAttribute(string methodName) { MethodName = methodName; }
	}

	public class RangeValueAttribute : Attribute
	{
		public float Min { get; set; }
		public float Max { get; set; }

		public RangeValueAttribute(float min, float max) { Min = min; Max = max; }
	}

	public class ExpandableAttribute : Attribute
	{
		public bool Expandable { get; set; } = true;

		public ExpandableAttribute() { }
		public ExpandableAttribute(bool expandable) { Expandable = expandable; }
	}

	public class CreateDerivedAttribute : Attribute { }

	public class BypassAttribute : Attribute { }

	public class DisplayAsParentAttribute : Attribute { }

	public class ReadOnlyAttribute : Attribute { }

	public class DontAllowSceneObjectAttribute : Attribute { }

	public class IgnoreBaseAttribute : Attribute { }
}
