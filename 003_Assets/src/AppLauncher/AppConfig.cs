using System;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace AppLaunch.Updater
{
    // Built from the text of Resources/appconfig: JsonUtility JSON with serverUrl, environment,
    // gameVersion and assetBundleVersion (empty: the one the server's versioning file names).
    public sealed class AppConfig : IConfig
    {
        [Serializable]
        private sealed class Data
        {
            public string serverUrl;
            public string environment;
            public string gameVersion;
            public string assetBundleVersion;
        }

        public AppConfig(string text)
        {
            var data = JsonUtility.FromJson<Data>(text);
            ServerUrl = new ServerUrl(data.serverUrl);
            Environment = data.environment ?? string.Empty;
            GameVersion = data.gameVersion;
            AssetBundleVersion = new AssetBundleVersion(data.assetBundleVersion);
        }

        public ServerUrl AssetBundleSource { get; set; }
        public AssetBundleVersion AssetBundleVersion { get; set; }

        public string Environment { get; set; }

        public string GameVersion { get; set; }

        public ServerUrl ServerUrl { get; set; }
    }
}
