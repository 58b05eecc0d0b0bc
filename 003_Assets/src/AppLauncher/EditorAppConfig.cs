/*
 * IConfig with no defaults. Every property, ServerUrl and GameVersion included, stays null until a
 * caller assigns it, unlike DefaultAppConfig.
 */
using Torrotor.Framework.AssetBundle;

namespace AppLaunch.Updater
{
    public sealed class EditorAppConfig : IConfig
    {
        public EditorAppConfig()
        {
        }

        public ServerUrl AssetBundleSource { get; set; }
        public AssetBundleVersion AssetBundleVersion { get; set; }

        public string Environment { get; set; }

        public string GameVersion { get; set; }

        public ServerUrl ServerUrl { get; set; }
    }
}
