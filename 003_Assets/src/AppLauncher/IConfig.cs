/*
 * Settable app settings: the server and asset bundle urls, the asset bundle version, the
 * environment and the game version.
 */
using Torrotor.Framework.AssetBundle;

namespace AppLaunch.Updater
{
    public interface IConfig
    {
        ServerUrl AssetBundleSource { get; set; }
        AssetBundleVersion AssetBundleVersion { get; set; }

        string Environment { get; set; }

        string GameVersion { get; set; }

        ServerUrl ServerUrl { get; set; }
    }
}
