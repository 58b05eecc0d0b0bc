/*
 * Confirms a detected role-play item while a voice line plays. The buttons share the waitMash
 * cooldown, so only one press acts per second; Confirm and Back also stop the voice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Localization;
using Audio;
using Torrotor.Framework.AssetBundle;

public class RolePlayDetectedScreen : UI.View
{

	[SerializeField] private AssetPath opGauntletScanPath;

	private AudioObject gauntletScanAudio;
	private IAssetRequest<AudioItem> opGauntletVoice;
	/// <summary>
	/// Cooldown in seconds. The 0.3 start ignores taps during the first 0.3 s of non-transition
	/// time, and every accepted press resets it to 1.0.
	/// </summary>
	private float waitMash = 0.3f;
	
	public override void Init(UI.IViewInfo viewInfo)
	{
		base.Init(viewInfo);
		StartCoroutine(PlayGauntletVoice());
	}
	
	//buttons
	public void ConfirmPressed()
	{
		if(waitMash > 0)
			return;

		waitMash = 1.0f;

		if(gauntletScanAudio != null)
		{
			gauntletScanAudio.Stop();
		}
		Manager<GameManager>.Instance.PlayTapSound();

		// After the tutorial video, this opens music selection when music is on and otherwise
		// calls IsAirPlaneMode. Before the video, it shows an important generic popup whose
		// callback opens mask setup.
		if (Manager<GameManager>.Instance.HasSeenVideoTuto)
		{
			if (Manager<AudioManager>.Instance.MusicEnabled)
				UI.UIManager.ShowView<MusicSelectionScreen>(UI.ViewLayers.Main);
			else
				Manager<GameManager>.Instance.IsAirPlaneMode();
		}
		else
		{
			GenericPopupInfo viewInfo = new GenericPopupInfo
			{
				reason = REASON_POPUP.IMPORTANT,
				callback = delegate
				{
					UI.UIManager.ShowView<MaskSetupScreen>(UI.ViewLayers.Main);
				}
			};
			UI.UIManager.ShowView<GenericPopup>(UI.ViewLayers.Prompt, viewInfo);
		}
	}

	public void BackPressed()
	{
		if (waitMash > 0)
			return;

		waitMash = 1.0f;

		if (gauntletScanAudio != null)
		{
			gauntletScanAudio.Stop();
		}
		Manager<GameManager>.Instance.PlayCloseTapSound();
		Manager<GameManager>.Instance.IsRolePlay = false;
		UI.UIManager.ShowView<GauntletDetectedScreen>(UI.ViewLayers.Main);	
	}

	public void RescanPressed()
	{
		if(waitMash > 0)
			return;

		waitMash = 1.0f;
		
		Manager<GameManager>.Instance.PlayTapSound();
		Manager<GameManager>.Instance.IsRolePlay = false;
		Manager<GameManager>.Instance.ShowScanRolePlayItem();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// This will ensure, child yields are also stopped
		StopAllCoroutines();
		gauntletScanAudio = null;
	}

	private void Update()
	{
		if (UI.UIManager.Transitioning)
			return;
		
		// Counting pauses during view transitions, so the cooldown only runs while the screen is
		// settled.
		if(waitMash > 0)
			waitMash -= Time.deltaTime;
	}


	// YIELDS

	private IEnumerator PlayGauntletVoice()
	{
		// Sounds
		if (HomeMenuManager.Instance.IsPreloadedAudio(opGauntletScanPath))
		{
			// Polls every 0.1 s until the preloaded clip finishes loading; audio that is not
			// preloaded is skipped entirely.
			while (!HomeMenuManager.Instance.IsAudioLoaded(opGauntletScanPath)) {
				yield return Yielders.WaitForSeconds(0.1f);
			}
			
			opGauntletVoice = HomeMenuManager.Instance.GetPreloadedAudio(opGauntletScanPath);
	
			if(Manager<GameManager>.Instance.IsVoiceOverEnabled)
			{
				gauntletScanAudio = AudioManager.Play(opGauntletVoice.Asset);
			}
			// Waits one second less than the first sub-item's clip length, which needs at least
			// one sub-item.
			yield return Yielders.WaitForSeconds(opGauntletVoice.Asset.subItems[0].audioClip.length - 1);
		}
	}
}
