/*
 * Drives the main menu. It handles play, mode selection, settings, lab, achievements and back
 * navigation, and gates play behind a between-games countdown. Init prepares the view: it locks
 * play during a countdown and dims the lab until the first tutorial is done. It also fills
 * currency, the difficulty label and notification badges, and checks achievements after a
 * one-second delay. Every tap handler except the mode-panel ones shares the waitMash debounce,
 * which Update counts down only outside view transitions. Mode choices go through
 * GameModeSelected, which sets the endless or simulation flags on GameManager before starting a
 * new game.
 */
using Audio;
using Torrotor.Framework.AssetBundle;
using DG.Tweening;
using Localization;
using Managers;
using System.Collections;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HomeScreen : View
{
    public enum Mode
    {
        Story,
        Endless,
        Simulation
    }

    [SerializeField] private TextMeshProUGUI curency;
    [SerializeField] private GameObject gameModePanel;
    [SerializeField] private GameObject gameModePanel2;
    [SerializeField] private GameObject helpPanel;
    [SerializeField] private GameObject helpPanel2;
    [SerializeField] private UButton simulationPanel;
    [SerializeField] private UButton simulationPanel2;
    [SerializeField] private GameObject achievementNotif;
    [SerializeField] private TextMeshProUGUI achievementClaimable;
    [SerializeField] private TextMeshProUGUI storyMode;
    [SerializeField] private GameObject labNotif;
    [SerializeField] private UpgradeWeaponList weapon;
    [SerializeField] private UpgradeWeaponList armor;
    [SerializeField] private UpgradesList token1;
    [SerializeField] private UpgradesList token2;
    [SerializeField] private UButton playButton;
    [SerializeField] private UButton labButton;
    [SerializeField] private Image labImage;
    [SerializeField] private TextMeshProUGUI labText;
    /// <summary>
    /// Format string with one placeholder, which SetDificultyText fills with the current
    /// difficulty's name.
    /// </summary>
    public TextID textlevel = new TextID();
    public TextID textNormal = new TextID();
    public TextID textMedium = new TextID();
    public TextID textHard = new TextID();
    public TextID txtPlay = new TextID();
    [SerializeField] private AudioItem playSound;
    [SerializeField] private AssetPath testAudioPath;
    [SerializeField] private AssetPath testRes;

	
	/// <summary>
	/// Shared debounce timer. A press is accepted only when it is at or below zero, and an accepted
	/// press sets it to 1 s.
	/// </summary>
	private float waitMash = 0.3f;
    private IAssetRequest<AudioItem> testVoice;
    private IAssetRequest<GameObject> tempRes;
    /// <summary>
    /// Array index equals the digit, which SelectLevelCheat relies on to map a key to a level.
    /// </summary>
    private KeyCode[] keyCodes =
    {
	    KeyCode.Alpha0, 
	    KeyCode.Alpha1, 
	    KeyCode.Alpha2, 
	    KeyCode.Alpha3, 
	    KeyCode.Alpha4, 
	    KeyCode.Alpha5, 
	    KeyCode.Alpha6, 
	    KeyCode.Alpha7, 
	    KeyCode.Alpha8, 
	    KeyCode.Alpha9};

    /// <summary>
    /// One-shot flags, so each touch-triggered test load starts at most once per screen instance.
    /// </summary>
    private bool canPlayVoice = true, canLoadRes = true;
    public void PlayPressed()
    {
        // Debounce shared with the other tap handlers.
        if (waitMash > 0f) return;
        waitMash = 1f;
		Manager<GameManager>.Instance.ForcePause = false;
		Manager<GameManager>.Instance.HasSeenVideoTuto = false;
		if (Manager<GameManager>.Instance.IsCountdownBetweenGames)
		{
			Manager<GameManager>.Instance.SendReturnAfterStopAnalytics();
		}
		AudioManager.Play(playSound);
        // Three outcomes: with endless unlocked, show the first mode panel; with the first-level
        // tutorial completed, show the second mode panel; otherwise start story mode at once.
        if (Manager<GameManager>.Instance.EndlessModeUnlocked)
        {
	        playButton.gameObject.SetActive(false);
	        // On level 10 or level 1 the simulation choice is disabled and the help entry is shown
	        // instead.
	        if (Manager<GameManager>.Instance.CurrentLevel == 10 ||
	            Manager<GameManager>.Instance.CurrentLevel == 1)
	        {
		        simulationPanel.Interactable = false;
		        helpPanel.SetActive(true);
	        }
            gameModePanel.SetActive(true); 
            // Returning keeps the panel open; the game starts only when a mode button is chosen.
            return;
		}else if (Manager<TutorialManager>.Instance.IsTutorialCompleted(ETutorial.BUMBLEBEE_LEVEL1))
        {
	        playButton.gameObject.SetActive(false);
	        if (Manager<GameManager>.Instance.CurrentLevel == 10 ||
	            Manager<GameManager>.Instance.CurrentLevel == 1)
	        {
		        simulationPanel2.Interactable = false;
		        helpPanel2.SetActive(true);
	        }
	        gameModePanel2.SetActive(true); 
            return; 
		}
        
		GameModeSelected(Mode.Story);
	}

	public void BackPressed()
	{
		if (waitMash > 0f) return;
		waitMash = 1f;
		UIManager.ShowView<ExperienceSelection>(ViewLayers.Main);
		Manager<GameManager>.Instance.PlayCloseTapSound();
	}

	public void SettingsPressed()
	{
		if (waitMash > 0f) return;
		waitMash = 1f;
		UIManager.ShowView<SettingsScreen>(ViewLayers.Main);
		Manager<GameManager>.Instance.PlayTapSound();
	}
	
	public void LabPressed()
	{
		if (waitMash > 0f) return;
		waitMash = 1f;
		UIManager.ShowView<UpgradeScreen>(ViewLayers.Main);
		Manager<GameManager>.Instance.PlayTapSound();
	}

	public void AchievementsPressed()
	{
		if (waitMash > 0f) return;
		waitMash = 1f;
		UIManager.ShowView<AchievementScreen>(ViewLayers.Main);
		Manager<GameManager>.Instance.PlayTapSound();
	}

	public void CancelPressed()
	{
		if (waitMash > 0f) return;
		waitMash = 1f;
		// Hiding the panels waits 0.3 s in WaitToCancel, while the close sound plays right away.
		StartCoroutine(WaitToCancel());
		Manager<GameManager>.Instance.PlayCloseTapSound();
	}

	/// <summary>
	/// The mode buttons have no debounce of their own. They start the game, then hide both panels,
	/// since either one could be open.
	/// </summary>
	public void NormalSelected()
	{
		GameModeSelected(Mode.Story);
		gameModePanel.SetActive(false);
		gameModePanel2.SetActive(false);
		Manager<GameManager>.Instance.PlayTapSound();
	}

	public void SimulationSelected()
	{
		GameModeSelected(Mode.Simulation);
		gameModePanel.SetActive(false);
		gameModePanel2.SetActive(false);
		Manager<GameManager>.Instance.PlayTapSound();
	}

	public void EndlessSelected()
	{
		GameModeSelected(Mode.Endless);
		gameModePanel.SetActive(false);
		gameModePanel2.SetActive(false);
		Manager<GameManager>.Instance.PlayTapSound();
	}

	/// <summary>
	/// Closes both mode panels and restores the play button before showing the simulation
	/// explanation popup on the prompt layer.
	/// </summary>
	public void HelpSelected()
	{
		gameModePanel.SetActive(false);
		gameModePanel2.SetActive(false);
		playButton.gameObject.SetActive(true);
		GenericPopupInfo genericPopupInfo = new GenericPopupInfo();
		genericPopupInfo.reason = REASON_POPUP.SIMULATION;
		UIManager.ShowView<GenericPopup>(ViewLayers.Prompt, genericPopupInfo);
		Manager<GameManager>.Instance.PlayTapSound();
	}

	public override void Init(IViewInfo viewInfo)
	{
		base.Init(viewInfo);
        Manager<GameManager>.Instance.IsAssetsBundleLoaded = true;
		// Play stays disabled while a between-games countdown runs; Update re-enables it once the
		// countdown reaches zero.
		if (Manager<GameManager>.Instance.CountDownBetweenGames > 0f)
		{
			playButton.interactable = false;
		}

		// The lab stays locked and is drawn at 40% alpha until the first-level tutorial is done.
		if (!Manager<TutorialManager>.Instance.IsTutorialCompleted(ETutorial.BUMBLEBEE_LEVEL1))
		{
			labButton.Interactable = false;
			Color color = labImage.color;
			color.a = 0.4f;
			labImage.color = color;
			// The text gets the image's full color with the lowered alpha, not just the alpha.
			labText.color = color;
		}
		curency.text = Manager<PlayerManager>.Instance.Curency.ToString();
		StartCoroutine (CheckAchievement ());
		SetDificultyText ();
		SetLabNotification();
        Manager<PlayerManager>.Instance.SaveCurrentHero();
		FindObjectOfType<ChangeFigures>().ChangeToIronMan();
    }

	/// <summary>
	/// Waits one second, then counts claimable achievements for the badge. For example, three
	/// claimable achievements show the badge with "3", and zero hides it.
	/// </summary>
	private IEnumerator CheckAchievement()
	{
		yield return Yielders.WaitForSeconds(1f);
		int claimableCont = 0;
		for (int i = 0; i < Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements.Length; i++)
		{
			if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[i].Claimable())
			{
				claimableCont++;
			}
		}
		if (claimableCont > 0)
		{
			achievementNotif.SetActive(true);
			achievementClaimable.text = claimableCont.ToString();
		}
		else
		{
			achievementNotif.SetActive(false);
		}
		// A pending achievement (index 0 or above) pops up only if the player has seen the
		// mandatory break or no forced pause is pending.
		if (Manager<AchievementManager>.Instance.NewAchievement >= 0 && (Manager<PlayerManager>.Instance.PlayerInformation.HasSeenMandatoryBreak ||
		                                                                !Manager<GameManager>.Instance.ForcePause))
		{
			AchievementPopupInfo achievementPopupInfo = new AchievementPopupInfo();
			achievementPopupInfo.id = Manager<AchievementManager>.Instance.NewAchievement;
			// Reset to -1 before the popup is shown, so the same achievement isn't announced again
			// on the next visit.
			Manager<AchievementManager>.Instance.NewAchievement = -1;
			UIManager.ShowView<AchievementPopup>(ViewLayers.Prompt, achievementPopupInfo);
		}
		Manager<AchievementManager>.Instance.SaveAchievement();
	}

	void SetDificultyText(){
		// A difficulty outside these three cases leaves the label unchanged.
		switch (Manager<GameManager>.Instance.GetDifficulty) {
		case GameManager.Difficulty.NORMAL:
			storyMode.text = string.Format (textlevel, textNormal);
				break;
		case GameManager.Difficulty.MEDIUM:
			storyMode.text = string.Format (textlevel, textMedium);
				break;
		case GameManager.Difficulty.HARD:
			storyMode.text = string.Format (textlevel, textHard);
				break;
		}
	}

	/// <summary>
	/// Shows the lab badge if any of the four upgrade slots (0 to 3) is below level 5 and the cost
	/// of its next tier is within the player's currency. For example, weapon level 2 with
	/// ListUpgrades[2].Cost 300 and currency 500 turns the badge on.
	/// </summary>
	void SetLabNotification ()
	{
		var playerInformation = PlayerManager.Instance.PlayerInformation;
		labNotif.SetActive (false);
		// The level < 5 test runs first, and && short-circuits, so a maxed slot never indexes its
		// upgrade list.
		if (playerInformation.LevelUpgrade (0) < 5 && weapon.ListUpgrades [playerInformation.LevelUpgrade (0)].Cost <= playerInformation.Currency) {
			labNotif.SetActive (true);
		}
		if (playerInformation.LevelUpgrade (1) < 5 && armor.ListUpgrades [playerInformation.LevelUpgrade (1)].Cost <= playerInformation.Currency) {
			labNotif.SetActive (true);
		}
		if (playerInformation.LevelUpgrade (2) < 5 && token1.ListUpgrades [playerInformation.LevelUpgrade (2)].Cost <= playerInformation.Currency) {
			labNotif.SetActive (true);
		}
		if (playerInformation.LevelUpgrade (3) < 5 && token2.ListUpgrades [playerInformation.LevelUpgrade (3)].Cost <= playerInformation.Currency) {
			labNotif.SetActive (true);
		}
	}

	private void GameModeSelected(Mode gameMode)
	{
		// Both flags are cleared first, so Story ends up with neither set and the other modes with
		// exactly one.
		Manager<GameManager>.Instance.IsEndlessMode = false;
		Manager<GameManager>.Instance.IsSimulationMode = false;
		switch (gameMode)
		{
		case Mode.Endless:
			Manager<GameManager>.Instance.IsEndlessMode = true;
			break;
		case Mode.Simulation:
			Manager<GameManager>.Instance.IsSimulationMode = true;
			break;
		}
		Manager<GameManager>.Instance.IsMute();
		Manager<BaseManager>.Instance.NewGame();
	}

	private IEnumerator WaitToCancel()
	{
		yield return Yielders.WaitForSeconds(0.3f);
		gameModePanel.SetActive(false);
		gameModePanel2.SetActive(false);
		playButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows the remaining whole seconds on the play button, truncated; for example, 4.8 shows "4".
	/// </summary>
	public void CoolDown(float cd)
	{
        playButton.GetComponentInChildren<TextMeshProUGUI>().text = ((int)cd).ToString();
	}

	private void Update()
	{
		// Nothing here runs during a view transition, including the countdown display and the
		// debounce timer.
		if (UIManager.Transitioning) return;
		SelectLevelCheat();
		if(waitMash > 0f) waitMash -= Time.deltaTime;
		if (Manager<GameManager>.Instance.CountDownBetweenGames > 0f)
		{
			CoolDown(Manager<GameManager>.Instance.CountDownBetweenGames);
		}
		else if (!playButton.interactable)
		{
			playButton.interactable = true;
			playButton.GetComponentInChildren<TextMeshProUGUI>().text = txtPlay;
		}
	}

	private void SelectLevelCheat()
	{
		// Alpha0 maps to level 10 and Alpha1 to Alpha9 map to levels 1 to 9; each key press sets
		// the level on GameManager.
		for (int i = 0; i < keyCodes.Length; i++)
		{
			if (Input.GetKeyDown(keyCodes[i]))
			{
				Manager<GameManager>.Instance.SetLevelCheats(i == 0 ? 10 : i);
			}
		}
	}
	/// <summary>
	/// Two simultaneous touches start the test resource load, and three start the test voice; the
	/// first match returns, so one call triggers only one.
	/// </summary>
	void TempTest()
	{
		if (canLoadRes && Input.touches.Length == 2) {
			canLoadRes = false;
			StartCoroutine(LoadResTest());
			return;
		}

		if (canPlayVoice && Input.touches.Length == 3) {
			canPlayVoice = false;
			StartCoroutine(PlayTestVoice());
			return;
		}
	}

	/// <summary>
	/// Waits for the asset request, calls OnLoad on the loaded audio item, and plays it one frame
	/// later.
	/// </summary>
	private IEnumerator PlayTestVoice()
	{
		testVoice = Managers.AssetBundleManager.Instance.GetAsset<AudioItem>(testAudioPath);
		yield return testVoice;
		testVoice.Asset.OnLoad();
		yield return Yielders.WaitForEndOfFrame;
		AudioManager.Play(testVoice.Asset);
	}

	private IEnumerator LoadResTest()
	{
		tempRes = Managers.AssetBundleManager.Instance.GetAsset<GameObject>(testRes);
		yield return tempRes;
	}
	
	/// <summary>
	/// Unloads whichever test requests were started, so their assets are released along with the
	/// screen.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		if (testVoice != null)
		{
			testVoice.Unload();
		}
		if (tempRes != null)
		{
			tempRes.Unload();
		}
	}
}
