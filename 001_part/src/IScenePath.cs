/*
 * Names a scene by the asset bundle holding it and the scene's name.
 */
namespace Torrotor.Framework.AssetBundle
{
    public interface IScenePath
    {
        string AssetBundle { get; }

        string SceneName { get; }
    }
}
