// Stand-in for Unity's UnityEngine.Rendering enums that the project names.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
	public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
}
