/*
 * Shows a single popup whose title, description and buttons depend on a REASON_POPUP value passed
 * in through GenericPopupInfo. Init stores the reason and the optional callback, plays the popup
 * sound and fills the texts from localized TextID fields. For the internet cases it also switches
 * between the got-it and retry buttons. When the popup is dismissed through GotItPresses, some
 * reasons trigger a follow-up such as another view or an update check; the callback then runs once
 * and the popup closes. Retry instead restarts the update check on the AppLauncher attached to the
 * same object, then closes.
 */
using TMPro;
using UI;
using UnityEngine;

public class GenericPopupInfo : IViewInfo
{
	/// <summary>
	/// Chooses which texts Init shows and which follow-up GotItPresses runs.
	/// </summary>
	public REASON_POPUP reason;
	/// <summary>
	/// Optional. It is invoked once when the player presses the got-it button, and not on Retry.
	/// </summary>
	public System.Action callback;
}

public class GenericPopup : View
 {
    [SerializeField]
    private UButton gotIt;

    [SerializeField]
    private UButton btnRetry;

    [SerializeField]
    private TextMeshProUGUI title;

    [SerializeField]
    private TextMeshProUGUI description;

    private REASON_POPUP reason;

    private System.Action callback;


    /// <summary>
    /// Localized title and description pairs, one pair per reason. They are assigned straight to
    /// text fields through TextID's conversion to string.
    /// </summary>
    public Localization.TextID mandatoryTitle = new Localization.TextID();
    public Localization.TextID mandatoryDesc = new Localization.TextID();

    public Localization.TextID muteTitle = new Localization.TextID();
    public Localization.TextID muteDesc = new Localization.TextID();

    public Localization.TextID importantTitle = new Localization.TextID();
    public Localization.TextID importantDesc = new Localization.TextID();

    public Localization.TextID airPlaneTitle = new Localization.TextID();
    public Localization.TextID airPlaneDesc = new Localization.TextID();

    public Localization.TextID batteryTitle = new Localization.TextID();
    public Localization.TextID batteryDesc = new Localization.TextID();

    public Localization.TextID updateTitle = new Localization.TextID();
    public Localization.TextID updateDesc = new Localization.TextID();

    public Localization.TextID internetTitle = new Localization.TextID();
    public Localization.TextID internetDesc = new Localization.TextID();

    public Localization.TextID serverErrorTitle = new Localization.TextID();
    public Localization.TextID serverErrorDesc = new Localization.TextID();

    public Localization.TextID serverInterruptedTitle = new Localization.TextID();
    public Localization.TextID serverInterruptedDesc = new Localization.TextID();

    public Localization.TextID bundleErrorTitle = new Localization.TextID();
    public Localization.TextID bundleErrorDesc = new Localization.TextID();

    public Localization.TextID simulationTitle = new Localization.TextID();
    public Localization.TextID simulationDesc = new Localization.TextID();

    public Localization.TextID cameraRequiredTitle = new Localization.TextID();
    public Localization.TextID cameraRequiredDesc = new Localization.TextID();

    public Localization.TextID videoErrorTitle = new Localization.TextID();
    public Localization.TextID videoErrorDesc = new Localization.TextID();

    public Localization.TextID tryAgainDesc = new Localization.TextID();

    /// <summary>
    /// Number substituted for the "[X]" token in the server error description.
    /// </summary>
    private int secondsToRetry = 10;
    public void GotItPresses()
    {
        Manager<GameManager>.Instance.PlayTapSound();

        // The reason-specific follow-up runs before the callback; reasons with an empty case only
        // run the callback and close.
        switch (reason)
        {
            case REASON_POPUP.MANDATORY_BREAK:
                break;
            case REASON_POPUP.MUTE:
                UIManager.ShowView<MarkerInfoScreen>();
                break;
            case REASON_POPUP.IMPORTANT:
                break;
            case REASON_POPUP.AIRPLANE_MODE:
                Manager<GameManager>.Instance.SendTouchTimePlayedAnalytics();
                // The airplane-mode popup sends play-time analytics, then goes into the game in
                // stereo mode through the transition screen.
                TransitionScreenInfo viewInfo = new TransitionScreenInfo()
                {
                    goInGame = true,
                    isStereo = true
                };
                UIManager.ShowView<TransitionScreen>(ViewLayers.Main, viewInfo);
                break;
            case REASON_POPUP.BATTERY:
                break;
            case REASON_POPUP.UPDATE:
                // Relies on an AppLauncher component on this same GameObject to provide the update
                // check coroutine.
                StartCoroutine(this.GetComponent<AppLauncher>().CheckUpdate());
                break;
            case REASON_POPUP.INTERNET:
                break;
            case REASON_POPUP.INTERNET_VIDEO:
                // Closes before the callback runs; the close at the end still follows.
                UIManager.CloseView(this);
                break;
            case REASON_POPUP.SERVER_ERROR:
                break;
            case REASON_POPUP.SERVER_INTERRUPTED:
                break;
            case REASON_POPUP.BUNDLE_ERROR:
                break;
            case REASON_POPUP.SIMULATION:
                break;
            case REASON_POPUP.NEED_CAMERA:
                break;
            case REASON_POPUP.VIDEO_ERROR:
                break;
            case REASON_POPUP.TRY_AGAIN:
                break;
            default:
                break;
        }

        if (callback != null)
            callback();

        // Cleared so that a later dismissal of the same instance cannot run the callback again.
        callback = null;

        UIManager.CloseView(this);
    }

    public void Retry() 
    {
        Manager<GameManager>.Instance.PlayTapSound();
        StartCoroutine(this.GetComponent<AppLauncher>().CheckUpdate());
        UIManager.CloseView(this);
    }

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);

        // With a null viewInfo, the reason and callback from any earlier Init stay in place. Any
        // other IViewInfo type makes the cast throw.
        if (viewInfo != null)
        {
            reason = ((GenericPopupInfo)viewInfo).reason;
            callback = ((GenericPopupInfo)viewInfo).callback;
        }

        Manager<GameManager>.Instance.PlayPopUpSound();

        switch (reason)
        {
            case REASON_POPUP.MANDATORY_BREAK:
                title.text = mandatoryTitle;
                description.text = mandatoryDesc;
                // Showing this popup records that the player has seen the mandatory break.
                Manager<PlayerManager>.Instance.PlayerInformation.HasSeenMandatoryBreak = true;
                break;
            case REASON_POPUP.MUTE:
                title.text = muteTitle;
                description.text = muteDesc;
                break;
            case REASON_POPUP.IMPORTANT:
                title.text = importantTitle;
                description.text = importantDesc;
                break;
            case REASON_POPUP.AIRPLANE_MODE:
                title.text = airPlaneTitle;
                description.text = airPlaneDesc;
                break;
            case REASON_POPUP.BATTERY:
                title.text = batteryTitle;
                description.text = batteryDesc;
                break;
            case REASON_POPUP.UPDATE:
                title.text = updateTitle;
                description.text = updateDesc;
                break;
            case REASON_POPUP.INTERNET:
                title.text = internetTitle;
                description.text = internetDesc;
                // Only the two internet reasons set button visibility; other reasons keep whatever
                // state the buttons already had.
                gotIt.gameObject.SetActive(false);
                btnRetry.gameObject.SetActive(true);
                break;
            case REASON_POPUP.INTERNET_VIDEO:
                title.text = internetTitle;
                description.text = internetDesc;
                gotIt.gameObject.SetActive(true);
                btnRetry.gameObject.SetActive(false);
                break;
            case REASON_POPUP.SERVER_ERROR:
                title.text = serverErrorTitle;
                // A description containing "[X]" shows 10 in its place.
                description.text = serverErrorDesc.ToString().Replace("[X]", secondsToRetry.ToString());
                break;
            case REASON_POPUP.SERVER_INTERRUPTED:
                title.text = serverInterruptedTitle;
                description.text = serverInterruptedDesc;
                break;
            case REASON_POPUP.BUNDLE_ERROR:
                title.text = bundleErrorTitle;
                description.text = bundleErrorDesc;
                break;
            case REASON_POPUP.SIMULATION:
                title.text = simulationTitle;
                // The current level fills the {0} placeholder of the localized text.
                description.text = string.Format((string)simulationDesc, Manager<GameManager>.Instance.CurrentLevel);
                break;
            case REASON_POPUP.NEED_CAMERA:
                // Unlike the other cases, these texts are fixed strings and are not localized.
                title.text = "Camera Required";
                description.text = "The Bee Vision Experience can't be played without a Camera.";
                break;
            case REASON_POPUP.VIDEO_ERROR:
                title.text = videoErrorTitle;
                description.text = videoErrorDesc;
                break;
            case REASON_POPUP.TRY_AGAIN:
                // This reason shows no title, only the description.
                title.text = string.Empty;
                description.text = tryAgainDesc;
                break;
            default:
                break;
        }
    }
}
