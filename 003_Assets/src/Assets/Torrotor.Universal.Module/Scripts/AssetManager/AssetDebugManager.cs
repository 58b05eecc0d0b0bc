/// <summary>
/// An empty manager that adds nothing beyond its Manager base.
/// </summary>
public class AssetDebugManager : Manager<AssetDebugManager>
{

} 
