/*
 * Holds the name of an asset bundle version behind an interface, set once at construction.
 */
namespace Torrotor.Framework.AssetBundle
{
    public interface IAssetBundleVersion
    {
        string VersionName { get; }
    }

    public sealed class AssetBundleVersion : IAssetBundleVersion
    {
        public AssetBundleVersion(string versionName)
        {
            VersionName = versionName;
        }

        public string VersionName { get; private set; }
    }
}
