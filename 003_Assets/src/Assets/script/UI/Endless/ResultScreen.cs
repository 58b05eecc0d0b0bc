/*
 * Builds the end-of-mission screen and drives what follows it. Init picks one of three panels
 * (endless over, mission complete or mission failed), fills in scores and currency, and awards
 * endless high-score bonuses. It also wires the buttons to Restart or Lab, saves player,
 * achievement and gameplay data, and hands remaining health to PlayerManager for conversion.
 * Update then runs two timers: one detaches the parent after timeBeforeSelectable seconds, and the
 * other calls LabForce when the buttons were hidden. The Finished setter and UpdateCurency refresh
 * the currency texts on all three panels.
 */
using System.Collections;
using System.Collections.Generic;
using Audio;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Targetable;
using Managers;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreen : MonoBehaviour {

	[Header("Screens")]
	[Space(5)]
	[SerializeField]
	private GameObject missionComplete = null;
	[SerializeField]
	private GameObject missionFailed = null;
	[SerializeField]
	private GameObject missionOver = null;

	[Space(10)]
	[Header("Mission Complete")]
	[Space(5)]
	[SerializeField]
	private TextMeshProUGUI totalCompleteCurency = null;
	[SerializeField]
	private TextMeshProUGUI completeLevel = null;
	[SerializeField]
	private TargetableButton buttonNext = null;
	[SerializeField]
	private TargetableButton buttonLab = null;
	[SerializeField]
	private TextMeshProUGUI completeCurency = null;

	[Space(10)]
	[Header("Mission Failed")]
	[Space(5)]
	[SerializeField]
	private TextMeshProUGUI totalFailedCurency = null;
	[SerializeField]
	private TextMeshProUGUI failedLevel = null;
	[SerializeField]
	private TargetableButton buttonRestart = null;
	[SerializeField]
	private TargetableButton buttonLabFailed = null;
	[SerializeField]
	private TextMeshProUGUI failedCurency = null;
	[SerializeField]
	private TextMeshProUGUI endLevelFailed = null;

	[Space(10)]
	[Header("Mission Over")]
	[Space(5)]
	[SerializeField]
	private TextMeshProUGUI endLevel = null;
	[SerializeField]
	private TargetableButton buttonRestartEndless = null;
	[SerializeField]
	private TextMeshProUGUI score = null;
	[SerializeField]
	private TextMeshProUGUI highScore = null;
	[SerializeField]
	private TextMeshProUGUI totalOverCurency = null;
	[SerializeField]
	private TargetableButton buttonLabOver = null;
	[SerializeField]
	private TextMeshProUGUI overCurency = null;

	/// <summary>
	/// Indexed by level minus 2 in RemoveGoggleVoices, so entry 0 belongs to level 2; it must be
	/// long enough for the highest shown level other than 10 that reaches that coroutine.
	/// </summary>
	[SerializeField]
	private AssetPath[] opRemoveGogglePath;

	private float waitTimer;
	private bool waitTimerStarted;
	/// <summary>
	/// Seconds until LabForce runs; it stays 0, and so never fires, unless Init hides the buttons
	/// and sets it to 8.
	/// </summary>
	private float timerBeforeEnd;
	private bool finished;
	private string subtitleString;

	[Space(10)]
	[SerializeField]
	private float timeBeforeSelectable = 2f;

	private bool isComplete;

	public bool Finished
	{
		get { return finished; }
		// In the tutorial, setting this first tops currency up to 100: with 60 held, 40 is added.
		// The texts are then refreshed and the player data saved, whatever value is set.
		set
		{
			finished = value;
			if(HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.GameState == GameplayManager.EGameState.Tutorial && Manager<PlayerManager>.Instance.Curency < 100)
			{
				Manager<PlayerManager>.Instance.AddCurency(100 - Manager<PlayerManager>.Instance.Curency);
			}
			UpdateCurency();
			Manager<PlayerManager>.Instance.PlayerInformation.Save();
		}
	}

	public Localization.TextID textlevel = new Localization.TextID();
	public Localization.TextID textNormal = new Localization.TextID();
	public Localization.TextID textMedium = new Localization.TextID();
	public Localization.TextID textHard = new Localization.TextID();
	public Localization.TextID textBuildingDestroyed = new Localization.TextID();
	public Localization.TextID textDefeated = new Localization.TextID();

	public void Init(bool isComplete)
	{
		this.isComplete = isComplete;



		// Endless mode shows only the over panel. If HasRestart is true, both buttons are hidden
		// and LabForce runs after 8 seconds; otherwise they are wired to Restart and Lab.
		if (Manager<GameManager>.Instance.IsEndlessMode)
		{
			endLevel.text = HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.BasesDestroy ? textBuildingDestroyed.ToString() : textDefeated.ToString();
			missionComplete.SetActive (false);
			missionFailed.SetActive (false);
			missionOver.SetActive (true);


			if (HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.HasRestart ()) {
				buttonRestartEndless.gameObject.SetActive (false);
				buttonLabOver.gameObject.SetActive (false);
				timerBeforeEnd = 8f; // If player can't select, Timer End
			}
			else
			{
				buttonRestartEndless.OnDone += new TargetableButton.GenericEventHandler (Restart);
				buttonLabOver.OnDone += new TargetableButton.GenericEventHandler (Lab);
			}

			score.text = HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.Points.ToString();

			// Each threshold bonus is paid only when the new score first crosses it. Example: old
			// high score 4000 and new score 8000 cross 5000 and 7500, for 50 + 100 = 150. A later
			// 8000 gives no bonus, because it is not above the stored 8000.
			int bonusCurency = 0;
			int oldHighscore = Manager<GameManager>.Instance.HighScore;
			int newhighscore = HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.Points;
			if (oldHighscore < newhighscore)
            {
				if (oldHighscore < 3000 && newhighscore >= 3000)
                {
					bonusCurency += 25;
                }
				if (oldHighscore < 5000 && newhighscore >= 5000)
                {
					bonusCurency += 50;
				}
				if (oldHighscore < 7500 && newhighscore >= 7500)
                {
					bonusCurency += 100;
				}
				if (oldHighscore < 10000 && newhighscore >= 10000)
                {
					bonusCurency += 200;
				}
				if (oldHighscore < 25000 && newhighscore >= 25000)
                {
					bonusCurency += 1000;
				}
				// Stored before highScore.text is read below, so the text shows the new value.
				Manager<GameManager>.Instance.HighScore = HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.Points;
            }
			// The base reward from RewardCalcul is added on every run, on top of any bonus; in the
			// example above, 8000 points give 100 + 150.
			Manager<PlayerManager>.Instance.AddCurency(RewardCalcul() + bonusCurency);
			overCurency.text = HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.CurencyWon.ToString();
            
			highScore.text = Manager<GameManager>.Instance.HighScore.ToString ();
			totalOverCurency.text = Manager<PlayerManager>.Instance.Curency.ToString();
		}
		else
		{
			// Outside endless mode, exactly one of the complete and failed panels is active;
			// LevelComplete is stored for RemoveGogglePopup.Start to read.
			missionComplete.SetActive(isComplete);
			missionFailed.SetActive(!isComplete);
            
			Manager<GameManager>.Instance.LevelComplete = isComplete;
			int level = Manager<GameManager>.Instance.CurrentLevel;
			GameManager.Difficulty diff = Manager<GameManager>.Instance.GetDifficulty;

			if (isComplete)
			{
				// Same remap as RemoveGogglePopup.Start: a level-1 completion is reported as level
				// 10 of the lower difficulty, and other completed levels show one below
				// CurrentLevel.
				if (level == 1)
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

				level = level == 1 ? 10 : level - 1;
			}

			switch (diff)
			{
				case GameManager.Difficulty.NORMAL:
					subtitleString = string.Format(textlevel, level, textNormal);
					break;
				case GameManager.Difficulty.MEDIUM:
					subtitleString = string.Format(textlevel, level, textMedium);
					break;
				case GameManager.Difficulty.HARD:
					subtitleString = string.Format(textlevel, level, textHard);
					break;
				default:
					subtitleString = string.Format(textlevel, level, "error");
					break;
			}

			if (isComplete)
			{
				totalCompleteCurency.text = Manager<PlayerManager>.Instance.Curency.ToString();
				completeLevel.text = subtitleString;
				completeCurency.text = HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.CurencyWon.ToString();
				// In the tutorial, both buttons stay usable whatever the level.
				if (HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.GameState == GameplayManager.EGameState.Tutorial)
				{
					buttonNext.OnDone += new TargetableButton.GenericEventHandler(Restart);
					buttonLab.OnDone += new TargetableButton.GenericEventHandler(Lab);
				}
				else if (level == 10 || level == 2 || level == 5 || level == 8 || (level == 9 && Manager<GameManager>.Instance.IsSimulationMode)) //timer to start the removegoogle
				{
					// Reached for shown levels 10, 2, 5 and 8, and for 9 in simulation mode. For
					// CurrentLevel 3, shown as 2, both buttons hide and LabForce ends the screen
					// after 8 seconds.
					buttonNext.gameObject.SetActive(false);
					buttonLab.gameObject.SetActive(false);
					timerBeforeEnd = 8f; // If player can't select, Timer End
				}
				else
				{
					buttonNext.OnDone += new TargetableButton.GenericEventHandler(Restart);
					buttonLab.OnDone += new TargetableButton.GenericEventHandler(Lab);
				}

				// Receives the shown level, which selects the voice line.
				StartCoroutine (RemoveGoggleVoices (level));
			}
			else
			{
                // Failed missions always get Restart and Lab buttons; the headline says whether
                // buildings were destroyed or the player was defeated.
                if (HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.BasesDestroy)
                {
                    endLevelFailed.text = textBuildingDestroyed.ToString();
                }
                else
                {
                    endLevelFailed.text = textDefeated.ToString();
                }
                totalFailedCurency.text = Manager<PlayerManager>.Instance.Curency.ToString();
				failedLevel.text = subtitleString;
				failedCurency.text = HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.CurencyWon.ToString();
				buttonRestart.OnDone += new TargetableButton.GenericEventHandler(Restart);
				buttonLabFailed.OnDone += new TargetableButton.GenericEventHandler (Lab);
			}
		}
		// Both the endless and the mission paths end here: the detach timer restarts, then player,
		// achievement and gameplay data are saved.
		waitTimer = timeBeforeSelectable;
		waitTimerStarted = true;

		Manager<PlayerManager>.Instance.PlayerInformation.Save();
		Manager<AchievementManager>.Instance.SaveAchievement();
		Manager<GameManager>.Instance.SaveGameplayData();

		// The player's remaining health plus the defense points' health is passed for conversion,
		// together with this screen.
		Manager<PlayerManager>.Instance.ConvertToCurency(HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.Player.HealthPoints + Manager<BaseManager>.Instance.GetDefensePointsHealth(), this);
	}

	/// <summary>
	/// Copies the complete panel's two values onto the failed and over panels, so all three show
	/// the same numbers whichever panel is visible.
	/// </summary>
	public void UpdateCurency()
    {
        totalCompleteCurency.text = Manager<PlayerManager>.Instance.Curency.ToString();
        completeCurency.text = HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.CurencyWon.ToString();
        totalFailedCurency.text = totalOverCurency.text = totalCompleteCurency.text;
        failedCurency.text = overCurency.text = completeCurency.text;
	}

	/// <summary>
	/// Returns only the highest tier passed, using strict comparisons: 8000 points give 100 and
	/// exactly 3000 give 0, while the bonus in Init counts 3000 as reached.
	/// </summary>
	private int RewardCalcul()
	{
		if(HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.Points > 25000)
		{
			return 1000;
		}
		if(HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.Points > 10000)
		{
			return 200;
		}
		if(HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.Points > 7500)
		{
			return 100;
		}
		if(HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.Points > 5000)
		{
			return 50;
		}
		if(HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.Points > 3000)
		{
			return 25;
		}

		return 0;
	}

	void Update()
	{
		WaitTimer ();
		// Counts only while positive; it calls LabForce on the frame it reaches zero or below, and
		// then stays non-positive.
		if (timerBeforeEnd > 0) {
			timerBeforeEnd -= Time.deltaTime;
			if (timerBeforeEnd <= 0) {
				LabForce ();
			}
		}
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
		// waitTimerStarted is not cleared here, so once the delay has passed the parent is set to
		// no parent on every frame.
		if (waitTimer <= 0)
		{
			transform.parent.SetParent(null);
		}
	}

	private void Lab()
	{
		InGameUI.instance.ShowRemoveGoggle(false);
		Manager<GameManager>.Instance.PlayTapSound();
	}

	private void LabForce()
	{
		// ForcePause makes RemoveGogglePopup start the between-game countdown and possibly the
		// mandatory break.
		Manager<GameManager>.Instance.ForcePause = true;
		InGameUI.instance.ShowRemoveGoggle(false);
	}

	private void Restart()
	{
		Manager<GameManager>.Instance.PlayTapSound();
		// Clears ForcePause, then removes this screen and resets the game at CurrentLevel.
		Manager<GameManager>.Instance.ForcePause = false;
		InGameUI.instance.DestroyResultScreen();

        HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.ResetGame(Manager<GameManager>.Instance.CurrentLevel);
	}

	private IEnumerator RemoveGoggleVoices (int currentLevel)
	{
		// Levels 1 and 10 and empty paths play nothing. Otherwise the voice plays at highest
		// priority, then the coroutine waits for the length of the first sub-item's clip, looked
		// up in PlayedVoices under the same path.
		if (currentLevel > 1 && currentLevel != 10
			&& !opRemoveGogglePath[currentLevel-2].IsNullOrEmpty())
		{
			yield return StartCoroutine (HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.PlayVoice (opRemoveGogglePath [currentLevel-2], VoicePriority.Highest));
			yield return Yielders.WaitForSeconds (HeroVisionCore.Engine.Manager.AbstractScopedManager<GameplayManager>.Instance.PlayedVoices [opRemoveGogglePath [currentLevel-2]].Asset.subItems [0].audioClip.length);
		}
	}
}
