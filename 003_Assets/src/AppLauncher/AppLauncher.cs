/*
 * Runs the app's startup and its asset-bundle update. Start goes straight to LoadStartingLoading
 * when a GameManager instance exists. Otherwise it first shows a persistent splash screen and
 * waits for the preference profile to load. LoadStartingLoading then takes one of three paths:
 * check for bundle downloads at once, load the post-update scene additively and then check, or,
 * when the profile lacks the first-load flag, load that scene and open the start screen without
 * checking. The check builds a loading screen and a GameUpdate that reads the static config, loads
 * version data, and then either shows a DownloadPopup carrying the total size and this launcher,
 * or starts CheckUpdate directly. After a successful update, the static firstLoadDone flag chooses
 * full engine initialisation or the lighter second-load path; both destroy the launcher and the
 * loading screen and hand control to GameManager.
 */
using System;
using System.Collections;
using System.IO;
using AppLaunch.Updater;
using Torrotor.Framework.AssetBundle;
using DG.Tweening;
using HeroVisionCore.Engine.Core;
using Managers;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


// ReSharper disable once CheckNamespace

public class AppLauncher : MonoBehaviour
{
    /// <summary>
    /// Loading-screen prefab, created by CheckForItemToDownload and InstantiateEngine. It needs a
    /// component implementing ILoadingScreen, because the handle is fetched with GetComponent and
    /// then used without null checks.
    /// </summary>
    [SerializeField] private GameObject loadingScreen;
    [SerializeField] private GameObject splashScreen;
    /// <summary>
    /// Scene opened after the update. InitEngine and the no-flag path load it in single mode,
    /// replacing the current scenes. The already-downloaded path loads it additively.
    /// </summary>
    [SerializeField] private string postUpdateSceneToLoad;
    /// <summary>
    /// Prefab instantiated every time NeedInternet runs, so repeated connectivity failures create
    /// repeated popups.
    /// </summary>
    [SerializeField] private GameObject popUp;

    /// <summary>
    /// Stays null until a loading screen is instantiated. Progress updates and both finishing paths
    /// dereference it, so they must run after that.
    /// </summary>
    private ILoadingScreen loadingScreenHandle;
    private GameObject loadingScreenInstance;
    
    private SplashScreen splashScreenInstance;

    /// <summary>
    /// Static so that a config injected by AppLauncherWithDevConsole before this scene loads is
    /// kept. When it is still null, the setup methods fill it from the appconfig resource.
    /// </summary>
    public static IConfig config = null;

    private GameUpdate gameUpdater;

    private Coroutine detectInternetCoroutine;

    /// <summary>
    /// Static, so it outlives this launcher's destruction. It is set once InitEngine finishes, and
    /// every later successful CheckUpdate then runs SecondLoadingDone instead.
    /// </summary>
    private static bool firstLoadDone = false;
    private bool isFirstLaunch = false;

    private string selectedLanguage;
    /// <summary>
    /// Byte total reported after version data loads. It stays 0 until VersionDataLoaded runs, and
    /// SetTotalDownload ignores 0.
    /// </summary>
    private long totalFileSize;

    public static void InjectConfig(IConfig injectedConfig)
    {
        // Must be called before the AppLauncher scene starts; the setup methods only build a
        // config when this one is null.
        config = injectedConfig;
    }

    public void StartAssetsBundleUpdate()
    {
        // The handle may be null if no loading screen exists yet, in which case the total is
        // simply not shown.
        if (loadingScreenHandle != null)
            loadingScreenHandle.SetTotalDownload(totalFileSize);
        StartCoroutine(CheckUpdate());
    }

    public IEnumerator CheckUpdate()
    {
        // Each check points the bundle source at streaming assets. InitEngine later reads that
        // same path both as a local directory and as a file URL.
        config.AssetBundleSource = new ServerUrl(Application.streamingAssetsPath);

        // Watchdog that runs alongside the update and is stopped once Update returns. If
        // connectivity drops first, it calls NeedInternet, which stops every coroutine here,
        // CheckUpdate included.
        detectInternetCoroutine = StartCoroutine(DetectInternet());
        isFirstLaunch = false;
        // Reuses an updater left by SetupGameUpdater. NeedInternet and a successful run both clear
        // the field, so the next check starts fresh.
        if (gameUpdater == null)
        {
            gameUpdater =
                new GameUpdate(() => config, null, true);
        }

        // The handlers are attached only for the length of Update and removed right after it. This
        // way a reused updater does not gain a second copy of each handler on the next check.
        gameUpdater.OnProgressUpdate += GameUpdaterOnProgressUpdate;
        gameUpdater.needInternet += NeedInternet;

        yield return gameUpdater.Update();

        gameUpdater.OnProgressUpdate -= GameUpdaterOnProgressUpdate;
        gameUpdater.needInternet -= NeedInternet;

        if (detectInternetCoroutine != null)
        {
            StopCoroutine(detectInternetCoroutine);
        }

        // Error code 1 goes to the same popup as lost connectivity. Any other code is only logged,
        // and the loading screen stays up.
        if (gameUpdater.Error != null)
        {
            Debug.Log($"CheckUpdate error --> {gameUpdater.Error.ErrorCode}: {gameUpdater.Error.Message}");
            if (gameUpdater.Error.ErrorCode == 1)
            { 
                Debug.Log("error 1 - " + gameUpdater.Error.Message);
                NeedInternet();
            }
        }

        else
        {
            // The flag written to the active profile makes LoadStartingLoading take the
            // already-downloaded path on later launches.
            gameUpdater = null;
            Preference.ActiveProfile.SetValue(GameManager.FIRST_LOAD_ASSET_DOWNLOADED, 1);

            if (!firstLoadDone)
                yield return StartCoroutine(InitEngine(loadingScreenHandle));
            else
                yield return StartCoroutine(SecondLoadingDone());
        }
    }

    /// <summary>
    /// Detaches the three handlers that SetupGameUpdater attaches, then drops the updater so the
    /// next setup creates a new one.
    /// </summary>
    private void ClearGameUpdater()
    {
        if (gameUpdater != null)
        {
            gameUpdater.OnProgressUpdate -= GameUpdaterOnProgressUpdate;
            gameUpdater.needInternet -= NeedInternet;
            gameUpdater.OnVersionDataLoaded -= VersionDataLoaded;
            gameUpdater = null;
        }
    }

    /// <summary>
    /// Unlike CheckUpdate, this also subscribes OnVersionDataLoaded. VersionDataLoaded removes all
    /// three handlers again once it fires.
    /// </summary>
    private void SetupGameUpdater()
    {
        if (gameUpdater == null)
        {
            config.AssetBundleSource = new ServerUrl(Application.streamingAssetsPath);
            gameUpdater =
                new GameUpdate(() => config, null, true);
        }
        gameUpdater.OnProgressUpdate += GameUpdaterOnProgressUpdate;
        gameUpdater.needInternet += NeedInternet;
        gameUpdater.OnVersionDataLoaded += VersionDataLoaded;
    }

    /// <summary>
    /// The percent is cast to float, and the loading screen clamps it to 0..1. Bytes are forwarded
    /// only when positive, so the completion call (1, 0, 0) fills the bar without resetting the
    /// downloaded-size label.
    /// </summary>
    private void GameUpdaterOnProgressUpdate(double percent, long byteReceived, long totalByteToReceive)
    {
        loadingScreenHandle.UpdateProgress((float) percent);
        if (byteReceived > 0)
        {
            loadingScreenHandle.UpdateDownloadProgress(byteReceived);
        }
    }

    /// <summary>
    /// StopAllCoroutines halts every coroutine on this behaviour: the update check, the watchdog,
    /// and any engine initialisation in progress. Clearing the updater makes TryAgain build a new
    /// one.
    /// </summary>
    private void NeedInternet()
    {
        StopAllCoroutines();
        gameUpdater = null;
        Instantiate(popUp);
    }

    /// <summary>
    /// The handlers are removed before branching, so the CheckUpdate that follows subscribes a
    /// clean set. For example, a total of 0 bytes starts the update immediately. A positive total
    /// shows the popup, and nothing further happens if there is no UIManager instance.
    /// </summary>
    private void VersionDataLoaded()
    {
        Debug.Log("--- Version data loaded ---");

        gameUpdater.OnProgressUpdate -= GameUpdaterOnProgressUpdate;
        gameUpdater.needInternet -= NeedInternet;
        gameUpdater.OnVersionDataLoaded -= VersionDataLoaded;

        totalFileSize = gameUpdater.TotalFileSize();
        Debug.Log("TOTAL SIZE: " + totalFileSize);

        if (totalFileSize > 0)
        {
            if (Manager<UIManager>.Instance != null)
            {
                UIManager.ShowView<DownloadPopup>(
                    ViewLayers.Main,
                    new DownloadPopupInfo {totalDownloadSize = totalFileSize, appLauncher = this}
                );
            }
        }
        else
        {
            StartAssetsBundleUpdate();
        }
    }

    /// <summary>
    /// Ends the launcher and shows the start screen with true, skipping engine initialisation. It
    /// requires the loading-screen handle to be set.
    /// </summary>
    public void CloseAppLauncher()
    {
        Destroy(loadingScreenHandle.GameObject);
        Destroy(gameObject);
        Resources.UnloadUnusedAssets();
        if (Manager<GameManager>.Instance != null)
        {
            Manager<GameManager>.Instance.ShowStartScreen(true);
        }
    }

    /// <summary>
    /// Starts a fresh CheckUpdate. After NeedInternet the updater is null, so a new GameUpdate is
    /// created.
    /// </summary>
    public void TryAgain()
    {
        StartCoroutine(CheckUpdate());
    }

    /// <summary>
    /// Waits 5 seconds, then checks reachability every 5 seconds. The loop ends only once the
    /// result is NotReachable, and then the popup path runs.
    /// </summary>
    private IEnumerator DetectInternet()
    {
        yield return Yielders.WaitForSeconds(5f);
        Debug.Log("Check for internet coroutine");
        var hasInternet = (Application.internetReachability != NetworkReachability.NotReachable);
        while (hasInternet)
        {
            yield return Yielders.WaitForSeconds(5f);
            hasInternet = (Application.internetReachability != NetworkReachability.NotReachable);
        }
        Debug.Log("Lost Internet -- Call NeedInternet");
        NeedInternet();
    }
    

    /// <summary>
    /// Throws when the appconfig resource is missing. The dev-console launcher falls back to
    /// DefaultAppConfig in that case.
    /// </summary>
    private IConfig GetEffectiveConfig()
    {
        IConfig config;

        TextAsset data = Resources.Load<TextAsset>("appconfig");

        if (data)
        {
            config = new AppConfig(data.text);
        }
        else
        {
            throw new Exception("Missing appconfig file");
        }

        return config;
    }

    /// <summary>
    /// The parameter shadows the field, but CheckUpdate passes the field itself, so both name the
    /// same loading screen.
    /// </summary>
    private IEnumerator InitEngine(ILoadingScreen loadingScreenHandle)
    {
        var platformName = PlatformNameUtil.GetPlatformForAssetBundles(Application.platform);
        var assetBundleSource =config.AssetBundleSource.Url;
        Debug.Log("assetBundleSource " + assetBundleSource);
        Debug.Log("engineConfig.GameVersion : " +config.GameVersion);
        
        // Version data is read from the local streaming-assets directory for the configured game
        // version.
        var versionData =
            VersionData.LoadLocal(new DirectoryInfo(assetBundleSource), config.GameVersion);

        Debug.Log("Before assetBundleManager.Init");
        ServerUrl assetBundleSourceUrl = new ServerUrl("file:///"+assetBundleSource);
        AssetBundleManager assetBundleManager = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
        yield return assetBundleManager.Init(assetBundleSourceUrl, versionData);
        // Kept alive so the scene load below does not destroy it; SecondLoadingDone later relies
        // on AssetBundleManager.Instance.
        DontDestroyOnLoad(assetBundleManager.gameObject);

        
        Debug.Log("Before HeroCore.Init");
        // CheckUpdate sets isFirstLaunch to false before calling here, so on that path HeroCore is
        // always initialised.
        if (!isFirstLaunch)
            yield return HeroCore.Init(Resources.Load<HeroCoreConfig>("Core/HeroCoreConfig"), AssetBundleManager.Instance);

        // Forces the bar to 100% without touching the byte label.
        GameUpdaterOnProgressUpdate(1, 0, 0);
        yield return Yielders.WaitForSeconds(0.1f);
         // A single-mode load replaces the scenes, but the launcher and loading screen were marked
         // DontDestroyOnLoad. That is why they are destroyed explicitly afterwards.
         yield return SceneManager.LoadSceneAsync(postUpdateSceneToLoad);
        yield return Yielders.WaitForSeconds(1f);
        Destroy(loadingScreenHandle.GameObject);
        Destroy(gameObject);

        if (splashScreenInstance != null)
            Destroy(splashScreenInstance.gameObject);

        Resources.UnloadUnusedAssets();

        // Set only after the handover, so a failure earlier in this coroutine leaves the next
        // successful check on the full initialisation path.
        firstLoadDone = true;

        Debug.Log("isFirstLaunch" + isFirstLaunch);
        if (isFirstLaunch)
        {
            Debug.Log("StartingRetailSelection");
            Manager<GameManager>.Instance.StartingRetailSelection();
        }
        else
        {
            Manager<GameManager>.Instance.LoadGlobalData();
            Debug.Log("StartingExperienceSelection");
            Manager<GameManager>.Instance.StartingExperienceSelection();
        }
    }

    /// <summary>
    /// Assumes the AssetBundleManager from an earlier InitEngine still exists. It only
    /// re-initialises HeroCore, reloads global data and tears down the launcher.
    /// </summary>
    private IEnumerator SecondLoadingDone()
    {
        yield return HeroCore.Init(Resources.Load<HeroCoreConfig>("Core/HeroCoreConfig"), AssetBundleManager.Instance);

        Manager<GameManager>.Instance.LoadGlobalData();

        GameUpdaterOnProgressUpdate(1, 0, 0);
        yield return Yielders.WaitForSeconds(1f);
        Destroy(loadingScreenHandle.GameObject);
        Destroy(gameObject);

        if (splashScreenInstance != null)
            Destroy(splashScreenInstance.gameObject);

        Resources.UnloadUnusedAssets();

        Manager<GameManager>.Instance.StartingExperienceSelection();
    }
    
    /// <summary>
    /// Builds the loading screen and config, then runs CheckUpdate inside the same coroutine. The
    /// 13.5-second wait applies only before the first full load.
    /// </summary>
    private IEnumerator InstantiateEngine()
    {
        if (!firstLoadDone)
            yield return Yielders.WaitForSeconds(13.5f);

        loadingScreenInstance = Instantiate(loadingScreen);
        DontDestroyOnLoad(loadingScreenInstance); // keeping loading screen over by destroy will be unfaded
        DontDestroyOnLoad(gameObject);

        loadingScreenHandle = loadingScreenInstance.GetComponent<ILoadingScreen>();


        // Keeps an injected config and only reads appconfig when none was set.
        config = config ?? GetEffectiveConfig();

        yield return Yielders.WaitForSeconds(0.55f);

        //---- Check update
        yield return CheckUpdate();
    }
    
   

    /// <summary>
    /// A GameManager instance decides whether the splash and profile-loading step can be skipped.
    /// </summary>
    private void Start()
    {
        Debug.Log(Manager<GameManager>.Instance != null ? "<color=green>GameManager is loaded...</color>" : "<color=green>GameManager is NULL</color>");
        
        if (Manager<GameManager>.Instance != null)
        {
            StartCoroutine(LoadStartingLoading());
        }
        else
        {
            var splashScreenObject = Instantiate(splashScreen);
            DontDestroyOnLoad(splashScreenObject);
            this.splashScreenInstance = splashScreenObject.GetComponent<SplashScreen>();

            // Subscribing before Load means the event is caught even if Load raises it during the
            // call. ProfileLoaded unsubscribes, so it runs only once.
            Preference.OnProfileLoaded += ProfileLoaded;
            Preference.Load("0000"); // wait quickly to now if profile exist
        }
    }

    private void ProfileLoaded()
    {
        Debug.Log("OnProfileLoaded");
        Preference.OnProfileLoaded -= ProfileLoaded;
        StartCoroutine(LoadStartingLoading());
    }

    /// <summary>
    /// The profile must already be loaded here, since the second branch reads
    /// Preference.ActiveProfile.
    /// </summary>
    private IEnumerator LoadStartingLoading()
    {
        Debug.Log(Manager<GameManager>.Instance != null ? "<color=green>GameManager is loaded...</color>" : "<color=green>GameManager is NULL</color>");
        
        if (Manager<GameManager>.Instance != null)
        {
            yield return CheckForItemToDownload();
        }

        else if (Preference.ActiveProfile.HasKey(GameManager.FIRST_LOAD_ASSET_DOWNLOADED))
        {
            // Reached when there is no GameManager but the profile has the flag set by a past
            // successful CheckUpdate. The additive load keeps this launcher's scene alive before
            // the version check runs.
            Debug.Log("First download already done");
            yield return Yielders.WaitForSeconds(13.5f);
            yield return Yielders.WaitForSeconds(0.1f);
            yield return SceneManager.LoadSceneAsync(postUpdateSceneToLoad, LoadSceneMode.Additive);
            yield return Yielders.WaitForSeconds(1f);

            yield return CheckForItemToDownload();
        }
        else
        {
            // No first-load flag: the scene loads in single mode while the launcher persists
            // through DontDestroyOnLoad. The launcher then destroys itself and opens the start
            // screen with false, without any download.
            Debug.Log("<color=red>Wait for splash</color>");
            yield return Yielders.WaitForSeconds(13.5f);

            DontDestroyOnLoad(gameObject);

          

            yield return Yielders.WaitForSeconds(0.1f);
            yield
                return SceneManager.LoadSceneAsync(postUpdateSceneToLoad);
              
                yield return Yielders.WaitForSeconds(1f);

            if (splashScreenInstance != null)
                Destroy(splashScreenInstance.gameObject);

            Destroy(gameObject);
            Resources.UnloadUnusedAssets();

            if (Manager<GameManager>.Instance != null)
            {
                Manager<GameManager>.Instance.ShowStartScreen(false);
            }
           
        }
    }

    /// <summary>
    /// Removes the splash, creates a persistent loading screen, ensures a config exists, and then
    /// loads only the version data. Downloading starts later, through VersionDataLoaded or the
    /// popup.
    /// </summary>
    private IEnumerator CheckForItemToDownload()
    {
        if (splashScreenInstance != null)
        
            Destroy(splashScreenInstance.gameObject);
        
        loadingScreenInstance = Instantiate(loadingScreen);
        DontDestroyOnLoad(loadingScreenInstance); // keeping loading screen over by destroy will be unfaded
        DontDestroyOnLoad(gameObject);

        loadingScreenHandle = loadingScreenInstance.GetComponent<ILoadingScreen>();

        config = config ?? GetEffectiveConfig();

        yield return Yielders.WaitForSeconds(0.55f);

        SetupGameUpdater();
        // A local copy, because VersionDataLoaded and NeedInternet can change the field while this
        // coroutine waits; the error stays readable afterwards.
        var updater = gameUpdater;
        yield return StartCoroutine(updater.LoadVersionData());
        // Only code 1 leads anywhere here. Other errors leave the loading screen up with no
        // further step.
        if (updater.Error != null && updater.Error.ErrorCode == 1)
            NeedInternet();
    }
}
