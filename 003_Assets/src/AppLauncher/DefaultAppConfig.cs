/*
 * Fallback IConfig used when no appconfig resource exists. It sets game version "dev", an empty
 * server URL and an empty environment. AssetBundleSource and AssetBundleVersion stay null until
 * assigned.
 */
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace AppLaunch.Updater
{
    public sealed class DefaultAppConfig : IConfig
    {
        public DefaultAppConfig()
        {
            GameVersion = "dev";
            ServerUrl = new ServerUrl(string.Empty);
            Environment = string.Empty;
        }

        public ServerUrl AssetBundleSource { get; set; }
        public AssetBundleVersion AssetBundleVersion { get; set; }

        public string Environment { get; set; }

        public string GameVersion { get; set; }

        public ServerUrl ServerUrl { get; set; }
    }
}
