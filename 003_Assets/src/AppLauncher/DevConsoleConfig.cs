/*
 * Asset holding the server and environment lists shown by the dev console, plus a project name
 * used to build per-project preference key names. Each key property fills its pattern with the
 * project name. Each one throws while the name still equals the placeholder default, so the asset
 * needs a real name before any key is read.
 */
using System;
using UnityEngine;

namespace AppLaunch
{
    public class DevConsoleConfig : ScriptableObject
    {
        /// <summary>
        /// Placeholder default for projectName, and the sentinel every key getter compares against.
        /// </summary>
        private const string project_name = "project_name";

        private const string enviromentKeyFormat = "{0}_environment";
        private const string serverUrlKeyFormat = "{0}_serverurl";
        private const string gameVersionKeyFormat = "{0}_gameversion";
        /// <summary>
        /// For example, projectName "alpha" gives "alpha_assetbundleversion", "alpha_environment",
        /// "alpha_gameversion" and "alpha_serverurl".
        /// </summary>
        private const string assetBundleVersionKeyFormat = "{0}_assetbundleversion";

        /// <summary>
        /// Defaults to empty arrays, so DevConsole.Initialize builds empty option lists instead of
        /// failing on null.
        /// </summary>
        [SerializeField] private string[] environments = new string[0];
        [SerializeField] private string projectName = project_name;

        [SerializeField] private string[] servers = new string[0];

        public string[] Environments => environments;

        public string PlayerPrefAssetBundleVersionKey
        {
            get
            {
                if (projectName == project_name)
                    throw new Exception("Project name is not set on dev console config");

                return string.Format(assetBundleVersionKeyFormat, projectName);
            }
        }

        public string PlayerPrefEnvironmentKey
        {
            get
            {
                if (projectName == project_name)
                    throw new Exception("Project name is not set on dev console config");

                return string.Format(enviromentKeyFormat, projectName);
            }
        }

        public string PlayerPrefGameVersionKey
        {
            get
            {
                if (projectName == project_name)
                    throw new Exception("Project name is not set on dev console config");

                return string.Format(gameVersionKeyFormat, projectName);
            }
        }

        public string PlayerPrefServerUrlKey
        {
            get
            {
                if (projectName == project_name)
                    throw new Exception("Project name is not set on dev console config");

                return string.Format(serverUrlKeyFormat, projectName);
            }
        }

        public string[] Servers => servers;
    }
}
