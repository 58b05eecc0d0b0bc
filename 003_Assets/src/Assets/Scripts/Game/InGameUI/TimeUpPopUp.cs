/*
 * A time-up popup with restart and help buttons. Init plays a sound, stops base detection, shows
 * the reticle, fills the description (the level-10 text with the level number outside endless
 * mode) and restarts a 0.2 s delay. When the delay ends, WaitTimer detaches the popup's parent
 * from its own parent, subscribes the button handlers and enables camera control, so the buttons
 * respond only after it. Restart unsubscribes the handlers, hides the popup, brings back the scan
 * marker and re-enables detection; Help opens the remove-goggle screen and destroys the popup.
 */
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.Targetable;
using Localization;
using TMPro;
using UnityEngine;
using Utils.Control;

public class TimeUpPopUp : MonoBehaviour
{
    [SerializeField]
    TargetableButton buttonRestart;

    [SerializeField]
    TargetableButton buttonHelp;

    [SerializeField]
    GameObject inGameScanMarker;

    [SerializeField]
    TextMeshProUGUI txtDesc;

    public TextID textAim = new TextID();
    public TextID textAimLvl10 = new TextID();

    private float waitTimer = 0.2f;
    /// <summary>
    /// Starting true makes the delay run even when the popup is enabled without Init.
    /// </summary>
    private bool waitTimerStarted = true;

    public void Restart()
    {
        Manager<GameManager>.Instance.PlayTapSound();
        buttonRestart.OnDone -= Restart;
        // Unsubscribing pairs with the subscription in WaitTimer, so a later Init adds no
        // duplicate handlers.
        buttonHelp.OnDone -= Help;
        inGameScanMarker.SetActive(true);
        gameObject.SetActive(false);
        GameplayManager.Instance.SetReticleActive(false);
        inGameScanMarker.GetComponent<InGameScanMarker>().TryAgain();
        GameplayManager.Instance.canDetectBase = true;
    }

    public void Help()
    {
        Manager<GameManager>.Instance.PlayTapSound();
        InGameUI.instance.ShowRemoveGoggle(true);
        Destroy(gameObject);
    }

    private void Update()
    {
        WaitTimer();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private void WaitTimer()
    {
        if (!waitTimerStarted)
            return;

        waitTimer -= Time.deltaTime;

        if (waitTimer <= 0f)
        {
            waitTimerStarted = false;
            transform.parent.SetParent(null);
            buttonRestart.OnDone += Restart;
            buttonHelp.OnDone += Help;
            ZapparManager.Instance.gameObject.GetComponent<CameraControl>().enabled = true;
        }
    }

    public void Init()
    {
        Manager<GameManager>.Instance.PlayPopUpSound();
        GameplayManager.Instance.canDetectBase = false;
        GameplayManager.Instance.SetReticleActive(true);

        if (!Manager<GameManager>.Instance.IsEndlessMode && Manager<GameManager>.Instance.CurrentLevel == 10)
            txtDesc.text = textAimLvl10.ToString().Replace("{0}", Manager<GameManager>.Instance.CurrentLevel.ToString());
        else
            txtDesc.text = textAim;

        waitTimer = 0.2f;
        waitTimerStarted = true;
    }
}
