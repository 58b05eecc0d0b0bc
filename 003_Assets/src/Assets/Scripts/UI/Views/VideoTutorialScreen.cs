/*
 * Plays the tutorial video behind a loading indicator with a timeout. Init stops music and shows
 * loading; after 1.5 s WaitToStart shows the video, hooks the MediaPlayerCtrl callbacks and arms a
 * countdown that Update ticks. The first frame disarms it and hides loading, while a timeout or
 * player error leads to ShowVideoError, which closes the screen through SkipTutorialClicked and
 * shows a popup. At the end Got it appears; from settings it closes, otherwise it asks for camera
 * access and opens the scan flow or a camera prompt.
 */
using System;
using System.Collections;
using UI;
using UnityEngine;
using Audio;
using HeroVisionCore.Engine.Manager;

public class VideoTutorialScreen : View
{
    [SerializeField] private GameObject videoScreen;

    [SerializeField] private MediaPlayerCtrl videoMediaPlayerCtrl;

    [SerializeField] private GameObject buttonGotIt;

    [SerializeField] private GameObject loading;

    [SerializeField] private GameObject buyNow;

    /// <summary>
    /// Seconds allowed between showing the video and its first frame before the error popup.
    /// </summary>
    [SerializeField] private float waitVideoLoadingTime = 15.0f;

    private float videoLoadingWaitTimer;

    private bool inVideoLoadingWait;

    private VideoTutorialScreenInfo info;
    
    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);
        // Buy now is visible only when the asset bundle is loaded.
        buyNow.SetActive(Manager<GameManager>.Instance.IsAssetsBundleLoaded);
        // Null or other info types leave info null, which GotItClicked treats as not coming from
        // settings.
        info = viewInfo as VideoTutorialScreenInfo;
        AudioManager.StopMusic();
        loading.SetActive(true);
        StartCoroutine(WaitToStart());
    }

    /// <summary>
    /// Called when the skip button got clicked.
    /// </summary>
    public void SkipTutorialClicked()
    {
        // Marks the video seen and restores menu music before the close callback and closing.
        VideoOver();

        if (info?.closeScreenCallback != null)
        {
            info.closeScreenCallback();
        }

        UIManager.CloseView(this);
    }

    /// <summary>
    /// Where to buy click
    /// </summary>
    public void WhereToBuyClicked()
    {
        Manager<GameManager>.Instance.AgeGatePopUp();
    }

    /// <summary>
    /// Called when the "got it" button is clicked.
    /// </summary>
    public void GotItClicked()
    {
        if(info != null && info.settingOrigin)
        {
            SkipTutorialClicked();
        }
        else
        {
            CameraAccess();
        }
    }

    /// <summary>
    /// Called when the video end.
    /// </summary>
    public void VideoEnd()
    {
        // Arriving at the end of the video you can't see the loading again.
        if(loading.ActiveInScene())
        {
            loading.SetActive(false);
        }

        buttonGotIt.SetActive(true);
        // Unhooked so a late first-frame or error event cannot hide loading or raise the error
        // popup after the end.
        videoMediaPlayerCtrl.OnVideoFirstFrameReady = null;
        videoMediaPlayerCtrl.OnVideoError           = null;
    }
  
    protected void Update()
    {
        CheckWaitVideoLoading();
    }
    
    private IEnumerator WaitToStart()
    {
        yield return Yielders.WaitForSeconds(1.5f);
        if(AbstractScopedManager<HomeMenuManager>.Instance != null)
        {
            AbstractScopedManager<HomeMenuManager>.Instance.SetCanvasImageActive(false);
        }
        
        videoScreen.SetActive(true);
        videoMediaPlayerCtrl.OnEnd                  = VideoEnd;
        videoMediaPlayerCtrl.OnVideoFirstFrameReady = FirstFrameReady;
        videoMediaPlayerCtrl.OnVideoError           = TutoVideoError;
        // Armed here; Update subtracts frame time until the first frame or the timeout disarms it.
        inVideoLoadingWait                          = true;
        videoLoadingWaitTimer                       = waitVideoLoadingTime;
    }

    private IEnumerator WaitSimulation()
    {
        yield return Yielders.WaitForSeconds(5.0f);
        inVideoLoadingWait = false;
        VideoEnd();
    }

    private void VideoOver()
    {
        inVideoLoadingWait = false;
        Manager<PlayerManager>.Instance.SeenMandatoryVideo();
        Manager<GameManager>.Instance.PlayMenuMusic();
        Manager<GameManager>.Instance.HasSeenVideoTuto = true;
        if(AbstractScopedManager<HomeMenuManager>.Instance != null)
        {
            AbstractScopedManager<HomeMenuManager>.Instance.SetCanvasImageActive(true);
        }
        videoMediaPlayerCtrl.OnVideoError           = null;
        videoMediaPlayerCtrl.OnVideoFirstFrameReady = null;
    }

    private void FirstFrameReady()
    {
        inVideoLoadingWait                          = false;
        videoMediaPlayerCtrl.OnVideoFirstFrameReady = null;
        loading.SetActive(false);
    }
    
    private void TutoVideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorcode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorcodeextra)
    {
        videoMediaPlayerCtrl.OnVideoError = null;
        ShowVideoError();
    }
    
    private void ShowVideoError()
    {
        // Closing first records the video as seen and runs the close callback before the error
        // prompt appears.
        SkipTutorialClicked();
        GenericPopupInfo popUpInfo = new GenericPopupInfo();
        popUpInfo.reason           = REASON_POPUP.VIDEO_ERROR;

        UIManager.ShowView<GenericPopup>(ViewLayers.Prompt, popUpInfo);
    }
    
    private void GoToScanScreen()
    {
        videoMediaPlayerCtrl.OnVideoError           = null;
        videoMediaPlayerCtrl.OnVideoFirstFrameReady = null;
        UIManager.CloseView(this);
        AbstractScopedManager<HomeMenuManager>.Instance.SetCanvasImageActive(false);
        Manager<GameManager>.Instance.ShowScanGauntlet(true);
    }

    private void CheckWaitVideoLoading()
    {
        if (!inVideoLoadingWait)
        {
            return;
        }

        videoLoadingWaitTimer -= Time.deltaTime;

        // E.g. with 15 s and 60 frames a second this fires after about 900 frames; the timer is
        // clamped and disarmed so the error shows once.
        if (videoLoadingWaitTimer <= 0.0f)
        {
            videoLoadingWaitTimer = 0.0f;
            inVideoLoadingWait    = false;
            ShowVideoError();
        }
    }

    private void CameraAccess()
    {
        // This object's name and the method name are handed over, so the answer arrives later as
        // text in ReceivedCamAccess.
        MiscWrapper.HasCameraAccess(this.gameObject.name, "ReceivedCamAccess");
    }
    
    private void ReceivedCamAccess(string response)
    {
        // Boolean.Parse accepts only true or false text, ignoring case and surrounding whitespace,
        // and throws on anything else.
        bool hasAccess = Boolean.Parse(response);

        if(!hasAccess)
        {
            GenericPopupInfo popUpInfo = new GenericPopupInfo();
            popUpInfo.reason = REASON_POPUP.NEED_CAMERA;

            UIManager.ShowView<GenericPopup>(ViewLayers.Prompt, popUpInfo);
        }
        else
        {
            GoToScanScreen();
        }
    }
}
