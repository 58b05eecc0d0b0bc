/*
 * Restarts the current level through GameplayManager.ResetGame, using GameManager's CurrentLevel,
 * when the yes button reports done.
 */
using Audio;
using HeroVisionCore.Engine.Targetable;
using Managers;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class RestartScreen : MonoBehaviour
{
	[SerializeField]
	private TargetableButton btnYes = null;

	void Start ()
	{
		btnYes.OnDone += new TargetableButton.GenericEventHandler (this.RestartGame);
	}

	private void RestartGame()
	{
        HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.ResetGame (Manager<GameManager>.Instance.CurrentLevel);
	}

	void OnDestroy()
	{
        // Removing a new delegate built from the same method and target detaches the one added in
        // Start.
        btnYes.OnDone -= new TargetableButton.GenericEventHandler (this.RestartGame);
	}
}
