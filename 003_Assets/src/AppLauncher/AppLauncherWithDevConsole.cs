/*
 * Shows a developer console seeded from the appconfig resource, or from DefaultAppConfig when that
 * resource is missing. When the console's start is clicked, the chosen server, environment, game
 * version and bundle version are written into that same config object. The config is then injected
 * into AppLauncher's static config, and the AppLauncher scene is loaded.
 */
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using UnityEngine.SceneManagement;
using AppLaunch;
using AppLaunch.Updater;

// ReSharper disable once CheckNamespace
public class AppLauncherWithDevConsole : MonoBehaviour
{
    private IConfig config;

    [SerializeField] private DevConsoleConfig devConsoleConfig;

    [SerializeField] private GameObject devConsolePrefab;
    
    private IConfig GetEffectiveConfig()
    {
        IConfig config;

        TextAsset data = Resources.Load<TextAsset>("appconfig");

        if (data)
        {
            config = new AppConfig(data.text);
            Debug.Log("AppConfig");
        }
        else
        {        
            config = new DefaultAppConfig();
            Debug.Log("DefaultAppConfig");
        }

        return config;
    }
 
    private void InstantiateDebugUi()
    {
        // Stored in the field because OnStartClicked later changes this same object rather than
        // building a new one.
        config = GetEffectiveConfig();

        var devConsole = Instantiate(devConsolePrefab).GetComponent<DevConsole>();

        devConsole.Initialize((string) config.ServerUrl, config.Environment, config.GameVersion, config.AssetBundleVersion.VersionName,
            devConsoleConfig.Servers, devConsoleConfig.Environments);

        // The console raises StartClick with the server, environment, game version and bundle
        // version in that order, matching this handler's parameters.
        devConsole.StartClick += OnStartClicked;
    }

    private void OnStartClicked(string serverUrl, string environment, string gameVersion, string assetBundleVersion)
    {
        Debug.Log("AppLauncherWithDevConsole::OnStartClicked");

        config.ServerUrl = new ServerUrl(serverUrl);
        config.Environment = environment;
        config.GameVersion = gameVersion;
        config.AssetBundleVersion = new AssetBundleVersion(assetBundleVersion);
        // Must come before LoadScene, so that AppLauncher keeps these values instead of rebuilding
        // a config from appconfig.
        AppLauncher.InjectConfig(config);

        SceneManager.LoadScene("AppLauncher");
    }

    private void Start()
    {
        InstantiateDebugUi();
    }
}
