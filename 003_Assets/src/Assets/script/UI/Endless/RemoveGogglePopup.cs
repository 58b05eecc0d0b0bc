/*
 * Shows the end-of-session message asking the player to take the headset off, and leaves the game
 * on the first tap. Start fills in the level and outcome texts from GameManager. Update reacts to
 * one tap by starting a transition screen. ViewShowed, hooked just before that, picks where to go
 * once the view appears: help, the mandatory break or the update flow.
 */
using Audio;
using Managers;
using UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RemoveGogglePopup : MonoBehaviour
{
	public Localization.TextID textlevel = new Localization.TextID();
	public Localization.TextID textNormal = new Localization.TextID();
	public Localization.TextID textMedium = new Localization.TextID();
	public Localization.TextID textHard = new Localization.TextID();
	public Localization.TextID textComplete = new Localization.TextID();
	public Localization.TextID textFailed = new Localization.TextID();
	public Localization.TextID textOver = new Localization.TextID();

	[SerializeField]
	private TextMeshProUGUI level;
	[SerializeField]
	private TextMeshProUGUI complete;

	/// <summary>
	/// Set on the first tap, so later taps are ignored and ViewShowed is subscribed only once.
	/// </summary>
	private bool isQuitting;

	private void Update () {
		if (isQuitting)
			return;
		if (!Input.GetMouseButtonDown(0))
			return;

		isQuitting = true;

		Manager<GameManager>.Instance.PlayTapSound ();
		// Subscribed before ShowView, so the handler is already in place when the transition view
		// is reported as shown.
		UIManager.OnShowedView += ViewShowed;
		TransitionScreenInfo info = new TransitionScreenInfo ();
		info.goInGame = false;
		UIManager.ShowView<TransitionScreen>(ViewLayers.Main, info);

		Manager<Managers.RadioMusicManager>.Instance.ResetRadio ();
	}

	void Start () {
        if (HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.QuitForHelp)
        {
            // When quitting for help, both texts are blanked and no analytics are sent.
            complete.text = string.Empty;
            level.text = string.Empty;
        }
        else
        {

            int currentLevel = Manager<GameManager>.Instance.CurrentLevel;
            GameManager.Difficulty diff = Manager<GameManager>.Instance.GetDifficulty;

            Manager<GameManager>.Instance.SendGameplayTimePlayedAnalytics();

            if (Manager<GameManager>.Instance.LevelComplete)
            {
                // Level 1 after a completion is shown as level 10 of a lower difficulty. MEDIUM
                // becomes NORMAL; HARD becomes MEDIUM if the previous difficulty was also HARD,
                // and NORMAL otherwise; any other value becomes HARD. ResultScreen.Init applies
                // the same mapping.
                if (currentLevel == 1)
                {
                    switch (diff)
                    {
                        case GameManager.Difficulty.MEDIUM:
                            diff = GameManager.Difficulty.NORMAL;
                            break;
                        case GameManager.Difficulty.HARD:
                            diff = Manager<GameManager>.Instance.PreviousDifficulty == GameManager.Difficulty.HARD ? GameManager.Difficulty.MEDIUM : GameManager.Difficulty.NORMAL;
                            break;
                        default:
                            diff = GameManager.Difficulty.HARD;
                            break;

                    }
                }
                // Completed levels are shown one below CurrentLevel: 4 shows as 3, and 1 shows as
                // 10.
                currentLevel = currentLevel == 1 ? 10 : currentLevel - 1;
            }

            // textlevel is the format, given the level number and the difficulty label; a
            // difficulty that matches no case puts the literal word error into the text.
            switch (diff)
            {
                case GameManager.Difficulty.NORMAL:
                    level.text = string.Format(textlevel, currentLevel, textNormal);
                    break;
                case GameManager.Difficulty.MEDIUM:
                    level.text = string.Format(textlevel, currentLevel, textMedium);
                    break;
                case GameManager.Difficulty.HARD:
                    level.text = string.Format(textlevel, currentLevel, textHard);
                    break;
                default:
                    level.text = string.Format(textlevel, currentLevel, "error");
                    break;
            }

            // Endless mode blanks the level line and always shows textOver, whatever the level
            // outcome.
            if (Manager<GameManager>.Instance.IsEndlessMode)
            {
                complete.text = textOver;
                level.text = string.Empty;
            }
            else if(Manager<GameManager>.Instance.LevelComplete)
            {
                complete.text = textComplete;
            }
            else
            {
                complete.text = textFailed;
            }
        }
		HudScreen.instance.OnRemoveHeadsetDisplayed ();
	}

	private void ViewShowed(IView screen, IViewInfo viewInfo)
	{
		// Unsubscribes first, so only the first view shown after the tap is routed.
		UIManager.OnShowedView -= ViewShowed;

        if (HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.QuitForHelp)
        {
            Manager<GameManager>.Instance.QuitToHelp();
        }
        else
        {
            // ForcePause is set by ResultScreen.LabForce when its end timer runs out; the
            // countdown starts here even when the mandatory break follows.
            if (Manager<GameManager>.Instance.ForcePause)
            {
                Manager<GameManager>.Instance.InitCoundownBetweenGame();
            }
            // The mandatory break is chosen only when ForcePause is set and the player has not
            // seen it yet; every other case goes to QuitToUpdate.
            bool breakNotSeen = !Manager<PlayerManager>.Instance.PlayerInformation.HasSeenMandatoryBreak;
            if (Manager<GameManager>.Instance.ForcePause && breakNotSeen)
            {
                Manager<GameManager>.Instance.QuitForMandatory();
            }
            else
            {
                Manager<GameManager>.Instance.QuitToUpdate();
            }
        }
		
	}
}
