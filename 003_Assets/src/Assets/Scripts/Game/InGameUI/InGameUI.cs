using System.Collections;
using UnityEngine;

// The in-game UI: fronts the setup HUD (scans, shield popup), the HUD, the intro countdowns,
// the result screen and the remove-goggle popup. World-space screens are placed in front of the mono camera.
public class InGameUI : MonoBehaviour
{
    public static InGameUI instance;

    public event GenericEventHandler OnInGameUIready;

    [SerializeField]
    private HudSetup hudSetup;

    [SerializeField]
    private GameIntroductionScreen gameIntroductionPrefab;

    [SerializeField]
    private GameObject resultScreenPrefab;

    [SerializeField]
    private GameObject removeGogglePrefab;

    private GameObject resultScreenInstance;
    private bool hudStarted;

    public GameObject MonoCamera
    {
        get { return ZapparManager.Instance.GetMonoCamera; }
    }

    public bool IsSetupHudReady
    {
        get { return hudSetup.IsSetupReady; }
    }

    public bool IsResultScreenLoaded
    {
        get { return resultScreenInstance != null; }
    }

    public void ShowScanGauntlet()
    {
        hudSetup.ShowScanGauntlet();
    }

    public void GauntletFound()
    {
        hudSetup.GauntletFound();
    }

    public void ShowScanMarker()
    {
        hudSetup.ShowScanMarker();
    }

    public void MarkerFound()
    {
        hudSetup.MarkerFound();
    }

    public void ShowShield()
    {
        hudSetup.ShowShieldPopup();
    }

    public void DestroyShieldPopup()
    {
        hudSetup.HideShieldPopup();
    }

    public void ShowHud()
    {
        hudSetup.HideScreen();

        if (hudStarted)
            return;

        hudStarted = true;
        if (Manager<GameManager>.Instance.IsStereoSelected)
            HudScreen.instance.StereoHud();
        HudScreen.instance.StartHud();
    }

    // Intro countdown: simulation, endless, or the stereo one when neither.
    public IEnumerator LoadGameIntroductionGame(bool simulation, bool endless)
    {
        GameIntroductionScreen intro = Instantiate(gameIntroductionPrefab.gameObject, transform).GetComponent<GameIntroductionScreen>();

        if (simulation)
            intro.SetSimulation();
        else if (endless)
            intro.SetEndless();
        else
            intro.SetStereo();

        // The longest intro (stereo) counts 6 s, then plays its 1 s outro.
        yield return Yielders.WaitForSeconds(7f);

        if (intro != null)
            Destroy(intro.gameObject);
    }

    public void ShowResultScreen(bool complete)
    {
        DestroyResultScreen();
        resultScreenInstance = Instantiate(resultScreenPrefab, MonoCamera.transform);
        resultScreenInstance.GetComponentInChildren<ResultScreen>().Init(complete);
    }

    public void DestroyResultScreen()
    {
        if (resultScreenInstance != null)
            Destroy(resultScreenInstance);

        resultScreenInstance = null;
    }

    // Ends the level for the menus: for help (from the time-up popup) or after the result screen.
    public void ShowRemoveGoggle(bool forHelp)
    {
        GameplayManager.Instance.QuitForHelp = forHelp;
        DestroyResultScreen();
        hudSetup.HideScreen();
        Instantiate(removeGogglePrefab, MonoCamera.transform);
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        hudSetup.Init(Manager<GameManager>.Instance.IsStereoSelected);
        StartCoroutine(Ready());
    }

    private IEnumerator Ready()
    {
        while (OnInGameUIready == null)
            yield return null;

        OnInGameUIready();
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
