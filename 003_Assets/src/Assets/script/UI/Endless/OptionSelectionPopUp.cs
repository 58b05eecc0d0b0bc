/*
 * Shows the AR option explanation, then hands over to the time-up or result popup. When the wait
 * timer runs out, it detaches its parent from the hierarchy and hooks GotIt to the button. GotIt
 * records HasSeenArOption, so InGameScanMarker goes straight to the time-up popup next time.
 */
using HeroVisionCore.Engine.Targetable;
using Managers;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class OptionSelectionPopUp : MonoBehaviour {

	[SerializeField]
	private TargetableButton buttonGotIt = null;
	[SerializeField]
	private GameObject tryAgain = null;

	/// <summary>
	/// Counts down in seconds. Init sets it to 2, but with these field defaults the button is
	/// hooked 0.2 seconds after the object starts updating.
	/// </summary>
	private float waitTimer = 0.2f;
	private bool waitTimerStarted = true;

	void Update()
	{
		WaitTimer ();
	}

	void OnDestroy()
	{
		StopAllCoroutines ();
	}

	private void WaitTimer()
	{
		if (!waitTimerStarted)
			return;

		waitTimer -= Time.deltaTime;
		if (waitTimer <= 0)
		{
			waitTimerStarted = false;
			this.transform.parent.SetParent(null);
			buttonGotIt.OnDone += GotIt;
			ZapparManager.Instance.gameObject.GetComponent<Utils.Control.CameraControl>().enabled = true;
		}
	}

	public void GotIt()
	{
		// Recorded first, so the choice in InGameScanMarker.ShowTryAgain changes from here on.
		Manager<PlayerManager>.Instance.PlayerInformation.HasSeenArOption = true;
		if (!tryAgain.activeSelf)
			tryAgain.SetActive (true);
		this.gameObject.SetActive (false);

		var timeUp = tryAgain.GetComponent<TimeUpPopUp> ();
		if (timeUp != null)
		{
			if (!tryAgain.activeSelf)
				tryAgain.SetActive (true);

			timeUp.Init ();
		} else {
			// Without a TimeUpPopUp, the result screen found under the parent is initialised as
			// complete unless the game state is GameOver.
			transform.parent.GetComponentInChildren<ResultScreen> ().Init (HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.GameState != GameplayManager.EGameState.GameOver);
		}
	}

	public void Init()
	{
		Manager<GameManager>.Instance.PlayPopUpSound ();

		HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.canDetectBase = false;
		HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.SetReticleActive (true);

		waitTimer = 2;
		waitTimerStarted = true;
	}

	private void SetScreenPosition(RectTransform rectTransform)
	{
		Vector3 pos = rectTransform.localPosition;
		pos.z = 0.15f;
		rectTransform.localPosition = pos;
	}
}
