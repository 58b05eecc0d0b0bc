/*
 * Waits for a scan marker to be detected and decides what happens if that takes longer than
 * detectionTime seconds. Update drives UpdateTimer, which counts up until FoundMarker sets
 * isStarted. On timeout it enters simulation, runs the ShowTryAgain coroutine to show the time-up
 * or option-selection popup, or plays a tutorial voice on level 1. TryAgain re-anchors the parent
 * under ZapparManager and restarts the count. The two voice requests are loaded once, on demand,
 * and released in OnDestroy.
 */
using System.Collections;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Targetable;
using Managers;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class InGameScanMarker : MonoBehaviour {

	/// <summary>
	/// Seconds of searching before UpdateTimer gives up; with the default 20, the timeout branch
	/// runs on the first frame where the summed deltaTime reaches 20.
	/// </summary>
	[SerializeField]
	private float detectionTime = 20;
	private BaseMapTargetListener[] bases;

	[SerializeField]
	private TargetableButton buttonHelp = null;
	[SerializeField]
	private GameObject tryAgain = null;
	[SerializeField]
	private GameObject optionSelection = null;
	[SerializeField]
	private AssetPath opIssueMarkersPath;
	[SerializeField]
	private AssetPath opTutorialNotCalibratedPath;

	private bool timerStarted;
	private bool isStarted;
	private float leftTimer;
	private string minutes;
	private string seconds;
	/// <summary>
	/// Set only by TryAgain; it makes the next timeout enter simulation instead of showing a popup
	/// again, except on level 10 outside endless mode.
	/// </summary>
	private bool hasTryAgain;
	private Transform parent;
	private bool markerFound;

	private IAssetRequest<Audio.AudioItem> opIssueMarkers;
	private IAssetRequest<Audio.AudioItem> opTutorialNotCalibrated;

	public event GenericEventHandler OnDetectionDone;

	public bool MarkerFound
	{
		get { return markerFound; }
		set { markerFound = value; }
	}

	/// <summary>
	/// Raises OnDetectionDone at most once, because isStarted is never cleared here; the same flag
	/// also stops UpdateTimer from counting.
	/// </summary>
	public void FoundMarker()
	{
		if (isStarted)
			return;

		isStarted = true;
		if (OnDetectionDone != null) {
			OnDetectionDone();
		}
	}

	public void Reset()
	{
		tryAgain.SetActive (false);
	}

	void Start()
	{
		leftTimer = 0;
		Reset ();
		timerStarted = true;
		hasTryAgain = false;
		ZapparManager.Instance.gameObject.GetComponent<Utils.Control.CameraControl>().enabled = true;
	}

	void OnDestroy()
	{
		StopAllCoroutines ();

		if (opIssueMarkers != null)
		{
			opIssueMarkers.Unload ();
			opIssueMarkers = null;
		}

		if (opTutorialNotCalibrated != null)
		{
			opTutorialNotCalibrated.Unload ();
			opTutorialNotCalibrated = null;
		}
	}

	void Update () {
		UpdateTimer ();
	}

	public void TryAgain()
	{
		ZapparManager.Instance.gameObject.GetComponent<Utils.Control.CameraControl>().ResetValue();
		ZapparManager.Instance.transform.rotation = Quaternion.identity;
		ZapparManager.Instance.gameObject.GetComponent<Utils.Control.CameraControl>().enabled = true;
		// Moves the parent back under ZapparManager and zeroes its local position and rotation, so
		// the marker UI is attached to that transform again.
		this.transform.parent.SetParent (ZapparManager.Instance.transform);
		transform.parent.localPosition = Vector3.zero;
		transform.parent.ResetLocalRotation ();
		// Restarting from zero gives the new attempt a full detectionTime.
		leftTimer = 0;
		timerStarted = true;
		hasTryAgain = true;
	}

	void Help()
	{
		Manager<GameManager>.Instance.QuitToHelp ();
		Destroy(this.gameObject);
	}

	void UpdateTimer()
	{
		if (!timerStarted)
			return;
		if (isStarted)
			return;
		leftTimer += Time.deltaTime;

		// The timer is cleared and paused before a branch is chosen, so the timeout branch runs
		// once; ShowTryAgain turns it back on after its one-second wait.
		if (leftTimer >= detectionTime)
		{
			leftTimer = 0;
			timerStarted = false;

			// Example: after one TryAgain on level 4, the next timeout enters simulation. On level
			// 10 outside endless mode it falls to the else branch instead, and because the level
			// is not 1 it shows the popup again.
			if (hasTryAgain && (Manager<GameManager>.Instance.IsEndlessMode || Manager<GameManager>.Instance.CurrentLevel != 10)) {
				HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.EnterSimulation ();
			}
			else
			{
				if (Manager<GameManager>.Instance.IsEndlessMode || Manager<GameManager>.Instance.CurrentLevel != 1)
					StartCoroutine (ShowTryAgain ());
				else
					StartCoroutine (PlayTutorialNotCalibratedVoice ());
			}
		}
	}

    private IEnumerator PlayTutorialNotCalibratedVoice ()
    {
        if (opTutorialNotCalibratedPath.IsNullOrEmpty())
            yield break;

        // The request is created on first use and kept, so a later run reuses it; it is yielded
        // before its Asset is read.
        if (opTutorialNotCalibrated == null) {
            opTutorialNotCalibrated = AssetBundleManager.Instance.GetAsset<Audio.AudioItem> (opTutorialNotCalibratedPath);
            yield return opTutorialNotCalibrated;
        }

        if (Manager<GameManager>.Instance.IsVoiceOverEnabled){
            Audio.AudioManager.Play (opTutorialNotCalibrated.Asset);
        }
    }

	private IEnumerator ShowTryAgain () {

		// When MarkerFound was set from outside, no popup is shown and the timer stays stopped.
		if (MarkerFound) {
			yield break;
		}

		if (!tryAgain.activeSelf)
			tryAgain.SetActive (true);

		if (opIssueMarkers == null) {
			opIssueMarkers = AssetBundleManager.Instance.GetAsset<Audio.AudioItem> (opIssueMarkersPath);
			yield return opIssueMarkers;
		}

		if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
            HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.PlayNewVoice (opIssueMarkers.Asset,9);

		this.gameObject.SetActive (false);
		// HasSeenArOption is set by OptionSelectionPopUp.GotIt; once it is set, the time-up popup
		// is shown directly instead of the option explanation.
		if (Manager<PlayerManager>.Instance.PlayerInformation.HasSeenArOption)
		{
			if (!tryAgain.activeSelf)
				tryAgain.SetActive (true);
			var timeUpPopUp = tryAgain.GetComponent<TimeUpPopUp> ();
			transform.parent.localRotation = Quaternion.identity;
			SetScreenPosition(transform.parent.GetComponent<RectTransform>());
			timeUpPopUp.Init ();
		} else {
			if (!optionSelection.activeSelf)
				optionSelection.SetActive (true);
			var optionSelectionPopUp = optionSelection.GetComponent<OptionSelectionPopUp> ();
			transform.parent.localRotation = Quaternion.identity;
			SetScreenPosition(transform.parent.GetComponent<RectTransform>());
			optionSelectionPopUp.Init ();
		}
		yield return Yielders.WaitForSeconds (1);
		timerStarted = true;
	}

	/// <summary>
	/// Keeps x and y and sets only the local z to 0.15, placing the popup parent at a fixed depth.
	/// </summary>
	private void SetScreenPosition(RectTransform rectTransform)
	{
		Vector3 pos = rectTransform.localPosition;
		pos.z = 0.15f;
		rectTransform.localPosition = pos;
	}
}
