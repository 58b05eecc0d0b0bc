/*
 * Acts as the game-wide singleton that drives scene flow, saved progress, music and analytics
 * between the menus and AR gameplay. UI entry points set the screen orientation, wait one frame,
 * then swap scenes: either an Empty base scene with the menu scene layered on top additively, or
 * the game scene loaded on its own. Per-profile state (level, difficulty, endless unlock, high
 * score, weapons, settings) goes through a save handle obtained in OnProgressionSelected, so that
 * call must come before Load, Save or SaveGameplayData. The age-gate and promo flags live in a
 * separate global file that LoadGlobalData reads. Timestamps taken when a session, mode, level or
 * scan starts are later turned into elapsed-seconds analytics events.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.Save;
using HeroVisionCore.Engine.Progression;

using UI;
using Audio;
using UnityEngine.Events;

public class GameManager : Manager<GameManager>
{
	/// <summary>
	/// Preference key whose stored bool, when present, overrides the AudioManager music switch in
	/// PlayMenuMusic.
	/// </summary>
	public const string MUSIC_ENABLED = "MUSIC_ENABLED";
	private const string globalDataFileName = "GlobalData";
	private const string gameplayDataFileName = "GameplayData";
	private const string playerDataFileName = "PlayerData";
	public static string FIRST_LOAD_ASSET_DOWNLOADED = "FirtsLoadAssetDownloaded";

    /// <summary>
    /// Difficulty advances NORMAL, MEDIUM, HARD each time LevelDone passes level 10, and stays at
    /// HARD after that.
    /// </summary>
    public enum Difficulty : int
    {
        NORMAL = 0,
        MEDIUM = 1, //In HardAR Legacy is the Hard mode
        HARD = 2
    }

    public enum HandSide : int
    {
        LEFT = 0,
        RIGHT = 1
    }

    #region Private Inspector Members

    #region Audio

    [SerializeField]
    private AudioItem menuBackgroundMusic;
    [SerializeField]
    private AudioItem labBackgroundMusic;
    [SerializeField]
    private AudioItem storyMusic;
    [SerializeField]
    private AudioItem actionStingerMusic_1;
    [SerializeField]
    private AudioItem inGameBackgroundMusic;
    [SerializeField]
    private AudioItem buttonTapSound;
    [SerializeField]
    private AudioItem closeTapSound;
    [SerializeField]
    private AudioItem popUpSound;

    #endregion

    #region AgeGate

    [SerializeField]
    private GameObject ageGatePopUp;

    #endregion

    #endregion

    #region Private Members

    /// <summary>
    /// Set only by ProfileLoaded and polled by LoadIntro, which yields once per frame until it
    /// turns true.
    /// </summary>
    private bool profileIsLoaded = false;
    private bool hasSeenVideoTuto;

    private IProgressionModule progressionModule = null;

    private Difficulty difficulty = Difficulty.NORMAL;
    /// <summary>
    /// Holds the difficulty that was in force before the last wrap past level 10, so callers can
    /// tell which tier was just finished.
    /// </summary>
    private Difficulty previousDifficulty = Difficulty.NORMAL;

    private HandSide gloveSide = HandSide.RIGHT;

    private ISaveHandle saveHandle;

    private GlobalData globalData;

    private bool isRolePlay = false;

    /// <summary>
    /// Set by QuitToUpdate so that the next Empty scene load skips menu music. WaitToStartMenuMusic
    /// clears it again.
    /// </summary>
    private bool toUpdateScreen = false;

    /// <summary>
    /// Seconds left before the next game may start. Update counts it down, and on the last frame it
    /// can end slightly below zero.
    /// </summary>
    private float countDownBetweenGames;
    /// <summary>
    /// Stays true after the timer runs out. Only SendReturnAfterStopAnalytics clears it.
    /// </summary>
    private bool isCountdownBetweenGames = false;

    private DateTime touchStartedTime;
    private DateTime endlessStartedTime;
    private DateTime storyStartedTime;
    private DateTime storylevelStartedTime;
    private DateTime betweenScansStartedTime;

    /// <summary>
    /// Tracks whether the additive menu scene was requested, so RemoveMenuScene does not unload a
    /// scene that is not there.
    /// </summary>
    private bool isMenuSceneLoaded = false;
    private bool isVoiceOverEnabled = true;

    #endregion

    #region Getters

    public ProgressionId ProgressionId { get; private set; }

    public Difficulty GetDifficulty { get { return difficulty; } }
    public Difficulty PreviousDifficulty { get { return previousDifficulty; } }
    public bool HasSeenVideoTuto { get { return hasSeenVideoTuto; } set { hasSeenVideoTuto = value; } }
    public bool ToUpdateScreen { get { return toUpdateScreen; } }
    public int HighScore { get; set; }

    public int CurrentLevel { get; private set; }
    /// <summary>
    /// True for even levels other than zero: levels 2, 4, 6, 8 and 10 give true, while 1, 3 and 0
    /// give false.
    /// </summary>
    public bool IsOptimusIntroLevel { get { return (CurrentLevel % 2 == 0 && CurrentLevel != 0); } }
    public bool LevelComplete { get; set; }
    public bool ForcePause { get; set; }
    public bool IsRolePlay { get { return isRolePlay; } set { isRolePlay = value; } }

    public HandSide GloveSide { get { return gloveSide; } set { gloveSide = value; } }

    public bool IsStartedFromMain { get; private set; }
    public bool IsStereoSelected { get; private set; }
    public bool EndlessModeUnlocked { get; private set; }
    public bool IsEndlessMode { get; set; }
    public bool IsSimulationMode { get; set; }

    public bool IsAssetsBundleLoaded { get; set; }

    public float CountDownBetweenGames { get { return countDownBetweenGames; } }
    public bool IsCountdownBetweenGames { get { return isCountdownBetweenGames;} }

    public GameplayData GameData { get; private set; }
    public string GameplayDataFileName { get { return gameplayDataFileName; } }
    public string PlayerDataFileName { get { return playerDataFileName; } }

    public bool IsVoiceOverEnabled
    {
        get { return isVoiceOverEnabled; }
        set { isVoiceOverEnabled = value; }
    }
#endregion

    /// <summary>
    /// Sets the defaults for a fresh player. LoadGameplayData overwrites them once a progression
    /// slot is chosen.
    /// </summary>
    public GameManager()
    {
        HighScore = 0;
        IsEndlessMode = false;
        IsSimulationMode = false;
        IsStartedFromMain = false;
        CurrentLevel = 1;
        EndlessModeUnlocked = false;
        IsStereoSelected = false;
    }

    #region Public Methods

    /// <summary>
    /// Requires LoadGlobalData to have run, since it reads globalData. A lock taken 2 hours ago
    /// still shows the TRY_AGAIN popup. A lock taken 7 hours ago is cleared and saved, and then the
    /// age gate opens again.
    /// </summary>
    public void AgeGatePopUp()
    {
        if (globalData.ageGateIsLocked)
        {
            var currentTime = DateTime.Now;
            // lockedTime holds DateTime ticks written by BlockAgeGate, so it rebuilds the moment
            // the lock was set.
            var initTimeLock = new DateTime(globalData.lockedTime);
            var timeSinceLock = currentTime.Subtract(initTimeLock);

            //6 hours
            if (timeSinceLock.TotalHours < 6f)
            {
                GenericPopupInfo info = new GenericPopupInfo();
                info.reason = REASON_POPUP.TRY_AGAIN;
                UIManager.ShowView<GenericPopup>(ViewLayers.Prompt, info);
                return;
            }
            else
            {
                BlockAgeGate(false);
            }
        }
        UIManager.ShowView<AgeGatePopup>(ViewLayers.Prompt, null);
    }

    /// <summary>
    /// Writes the global file at once, so the lock and its timestamp survive a restart. Unlocking
    /// stores 0 ticks.
    /// </summary>
    public void BlockAgeGate(bool isBlocked)
    {
        globalData.ageGateIsLocked = isBlocked;

        globalData.lockedTime = isBlocked ? DateTime.Now.Ticks : 0;

        HeroCore.SaveModule.GetGlobalSaveHandle().SaveTextFile(globalDataFileName, globalData);
    }

	public void PlayTapSound()
	{
		AudioManager.Play(buttonTapSound);
	}

	public void PlayPopUpSound()
	{
		AudioManager.Play(popUpSound);
	}

	public void PlayCloseTapSound()
	{
		AudioManager.Play(closeTapSound);
	}

	/// <summary>
	/// Starts a 60-second wait between games, which Update counts down each frame.
	/// </summary>
	public void InitCoundownBetweenGame()
    {
        isCountdownBetweenGames = true;
        countDownBetweenGames = 60f;
	}

    /// <summary>
    /// Also tells AchievementManager, so the endless-mode achievement stays in step with the flag
    /// that SaveGameplayData saves.
    /// </summary>
    public void UnlockEndless()
    {
        EndlessModeUnlocked = true;
        Manager<AchievementManager>.Instance.UnlockEndless();
    }

    public void LoadHeroSelection()
    {
        Manager<PlayerManager>.Instance.LoadCurrentHero();
        ShowHomeScreen();
    }

    /// <summary>
    /// The stereo choice is cleared again by every Quit method below.
    /// </summary>
    public void ModeSelected(bool isStereoSelected)
    {
		IsStartedFromMain = true;

        IsStereoSelected = isStereoSelected;	
    }

    /// <summary>
    /// Forces landscape before the game scene loads. ToGameScene runs one frame later through
    /// OrientationLoading.
    /// </summary>
    public void LoadGameScene()
    {
        toUpdateScreen = false;
        StartCoroutine(OrientationLoading(ScreenOrientation.LandscapeRight, ToGameScene));
    }
    public void LoadRetailScene()
    {
       ToRetailScene();
    }

    /// <summary>
    /// Returns to portrait and the upgrade screen. Setting toUpdateScreen stops menu music from
    /// starting when the Empty scene reloads.
    /// </summary>
    public void QuitToUpdate()
    {
        IsStereoSelected = false;
        toUpdateScreen = true;

        StartCoroutine(OrientationLoading(ScreenOrientation.Portrait, BackFromGame));
    }

    public void QuitToHelp()
    {
        IsStereoSelected = false;
        toUpdateScreen = false;

        StartCoroutine(OrientationLoading(ScreenOrientation.Portrait, BackFromScan));
    }

    public void QuitForMandatory()
    {
        IsStereoSelected = false;

        StartCoroutine(OrientationLoading(ScreenOrientation.Portrait, BackForMandatory));
    }

    public void QuitToHomeFromRetail()
    {
        IsStereoSelected = false;

        BackFromRetail();
    }

    /// <summary>
    /// A saved preference, if any, is copied into AudioManager first. Music then starts only when
    /// it is enabled and not already playing, so repeated calls do not restart the track.
    /// </summary>
    public void PlayMenuMusic()
    {
        if (menuBackgroundMusic == null)
        {
            return;
        }

        if (Preference.ActiveProfile.HasKey(MUSIC_ENABLED))
        {
            Manager<AudioManager>.Instance.MusicEnabled = Preference.ActiveProfile.GetValue<bool>(MUSIC_ENABLED);
        }

        if (Manager<AudioManager>.Instance.MusicEnabled && !AudioManager.IsPlaying(menuBackgroundMusic))
        {
            AudioManager.PlayMusic(menuBackgroundMusic);
        }
    }

    /// <summary>
    /// With checkIfSceneLoaded, nothing plays unless the Empty base scene is currently loaded.
    /// </summary>
    public void PlayLabMusic(bool checkIfSceneLoaded = false)
    {
        if (labBackgroundMusic == null)
        {
            return;
        }

        if (checkIfSceneLoaded)
        {
            var scene = SceneManager.GetSceneByName("Empty");
            if (!scene.IsValid())
            {
                return;
            }
        }

        if (!AudioManager.IsPlaying(labBackgroundMusic))
        {
            AudioManager.PlayMusic(labBackgroundMusic);
        }
    }

    /// <summary>
    /// Decrements only while positive, so the timer halts near zero instead of running further
    /// negative.
    /// </summary>
    void Update()
    {
        if (countDownBetweenGames > 0)
        {
            countDownBetweenGames -= Time.deltaTime;
        }
    }

    public void SetLevelCheats(int level)
    {
        CurrentLevel = level;
    }

    /// <summary>
    /// Must run before AgeGatePopUp, BlockAgeGate or StartingExperienceSelection, since they
    /// dereference globalData. A missing file yields a fresh default GlobalData, which is not saved
    /// until something changes it.
    /// </summary>
    public void LoadGlobalData()
    {
        progressionModule = HeroCore.ProgressionModule;

        if (HeroCore.SaveModule.GetGlobalSaveHandle().FileExists(globalDataFileName))
        {
            globalData = HeroCore.SaveModule.GetGlobalSaveHandle().LoadTextFile<GlobalData>(globalDataFileName);
        }
        else
        {
            globalData = new GlobalData();
        }
    }

    #endregion

    #region Private Methodes

    /// <summary>
    /// Stops the device screen from dimming during play, and hooks scene loads so the menu scene
    /// can become active and the menu music can start.
    /// </summary>
    private void Start()
    {
        countDownBetweenGames = 0f;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

	/// <summary>
	/// Unsubscribes so the static sceneLoaded event keeps no reference to a destroyed manager.
	/// </summary>
	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	IEnumerator LoadIntro()
    {

        while (!profileIsLoaded)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Adds the menu scene if it is missing, then opens the home view over it.
    /// </summary>
    public void ShowHomeScreen()
    {
        LoadMenuScene();

        //Then, prepare the home screen
        UIManager.ShowView<HomeScreen>(ViewLayers.Main);
    }

    /// <summary>
    /// When the device has any reachability, an AIRPLANE_MODE prompt is shown and nothing else
    /// happens. Only with NotReachable does it close the touch-session timer and open the
    /// transition screen with goInGame and isStereo set.
    /// </summary>
    public void IsAirPlaneMode()
    {
        bool isOnline;

        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                isOnline = false;
                break;
            default:
                isOnline = true;
                break;
        }

        if (isOnline)
        {
            GenericPopupInfo info = new GenericPopupInfo();
            info.reason = REASON_POPUP.AIRPLANE_MODE;
            UIManager.ShowView<GenericPopup>(ViewLayers.Prompt, info);
        }
        else
        {
            SendTouchTimePlayedAnalytics();

            TransitionScreenInfo info = new TransitionScreenInfo();
            info.goInGame = true;
            info.isStereo = true;
            UIManager.ShowView<TransitionScreen>(ViewLayers.Main, info);
        }
    }

    public void IsMute()
    {
        GenericPopupInfo info = new GenericPopupInfo();
        info.reason = REASON_POPUP.MUTE;
        UIManager.ShowView<GenericPopup>(ViewLayers.Prompt, info);
    }

    /// <summary>
    /// With goBack the menu scene replaces every loaded scene. Otherwise it is added alongside the
    /// current ones.
    /// </summary>
    public void ShowStartScreen(bool goBack = false)
    {
        isMenuSceneLoaded = true;
        SceneManager.LoadScene("BumblebeeMenuScene", goBack ? LoadSceneMode.Single : LoadSceneMode.Additive);

        UIManager.ShowView<StartingScreen>(ViewLayers.Main);
    }

    public void StartingRetailSelection()
    {
        LoadEmptyScene();
    }

    /// <summary>
    /// The promo screen appears only once per install. The flag is saved before the view opens, so
    /// quitting during the promo does not show it again.
    /// </summary>
    public void StartingExperienceSelection()
    {
        LoadEmptyScene();

        if (globalData.hasSeenPromoScreen)
            UIManager.ShowView<ExperienceSelection>(ViewLayers.Main);
        else
        {
            globalData.hasSeenPromoScreen = true;

            HeroCore.SaveModule.GetGlobalSaveHandle().SaveTextFile(globalDataFileName, globalData);

            UIManager.ShowView<PromoScreen>(ViewLayers.Main);
        }
    }

    /// <summary>
    /// Optionally unloads the menu first, then layers the scan scene on top of whatever remains.
    /// </summary>
    public void ShowScanGauntlet(bool removeMenuScene = false)
    {
        if (removeMenuScene)
            RemoveMenuScene();

        SceneManager.LoadScene("ScanGauntletScene", LoadSceneMode.Additive);
    }

    public void RemoveMenuScene()
    {
        if (isMenuSceneLoaded)
        {
            isMenuSceneLoaded = false;
            SceneManager.UnloadSceneAsync("BumblebeeMenuScene");
        }
    }

    public void ShowScanRolePlayItem()
    {
        SceneManager.LoadScene("ScanRolePlayItem", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Order matters here. The save handle must be set before LoadHeroSelection, achievement and
    /// gameplay loading, and LoadSettingData, because Load reads through it. A slot with no
    /// "progression" entry gets a blank ProgressionInstance written and one slot-saved analytics
    /// event.
    /// </summary>
    public void OnProgressionSelected(ProgressionId aProgressionId, int slotNumber)
    {
		touchStartedTime = DateTime.UtcNow;

        ProgressionId = aProgressionId;
        var isNewSave = !progressionModule.ProgressionDataExists(ProgressionId, "progression");

        if (isNewSave)
        {
            Manager<AnalyticManager>.Instance.AnalyticEvent("slot-saved", "slots-number", slotNumber.ToString());
            var initialProgression = new ProgressionInstance();
            progressionModule.SetProgressionData(ProgressionId, "progression", initialProgression);
        }
        saveHandle = progressionModule.GetProgressionSaveHandle(ProgressionId);

        LoadHeroSelection();

        Manager<AchievementManager>.Instance.LoadAchievement();
        LoadGameplayData();

        LoadSettingData();
    }

    public void LevelUp()
    {
        CurrentLevel++;
    }

    /// <summary>
    /// Returns early without recording anything when the level is 10 and GameplayManager found no
    /// markers. Level 0 skips the first three achievements but still sends analytics and advances.
    /// </summary>
    public void LevelDone()
    {

        if (GameplayManager.Instance.NbMarkerFound == 0 && CurrentLevel == 10) {
            return;
        }

        //BETA achievement branchement
        if (CurrentLevel != 0)
        {
            // Each of the first three achievements gains one step. When several complete at once,
            // NewAchievement ends up holding the highest index.
            if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[0].AddProgression(1))
            {
                Manager<AchievementManager>.Instance.NewAchievement = 0;
            }

            if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[1].AddProgression(1))
            {
                Manager<AchievementManager>.Instance.NewAchievement = 1;
            }

            if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[2].AddProgression(1))
            {
                Manager<AchievementManager>.Instance.NewAchievement = 2;
            }
        }

        SendLevelTimePlayedAnalytics(CurrentLevel);
        Manager<AnalyticManager>.Instance.AnalyticEvent("level", "level-reached", CurrentLevel + difficulty.ToString());

        // Example: finishing level 10 on NORMAL makes it 11, which resets to level 1 on MEDIUM and
        // unlocks endless if it was still locked. Finishing level 4 only moves on to 5 and
        // returns.
        CurrentLevel++;
        if (CurrentLevel <= 10)
            return;

        CurrentLevel = 1;

        previousDifficulty = difficulty;

        switch (difficulty)
        {
            case Difficulty.NORMAL:
                difficulty = Difficulty.MEDIUM;
                break;
            case Difficulty.MEDIUM:
                difficulty = Difficulty.HARD;
                break;
            case Difficulty.HARD:
                difficulty = Difficulty.HARD;
                break;
            // Reached only by an enum value outside the three named ones. It pins the level at 10
            // and leaves the difficulty as it was.
            default:
                CurrentLevel = 10;
                break;
        }

        if (!EndlessModeUnlocked)
        {
            UnlockEndless();
        }
    }

    /// <summary>
    /// Requires the save handle from OnProgressionSelected. Otherwise saveHandle is unset.
    /// </summary>
    public void Save(string fileName, object data)
    {
        saveHandle.SaveTextFile(fileName, data);
    }

    /// <summary>
    /// A missing file gives default(T), which is null for class types, so callers such as
    /// LoadSettingData supply their own fallback.
    /// </summary>
    public T Load<T>(string fileName) where T : new()
    {
        return saveHandle.FileExists(fileName) ? saveHandle.LoadTextFile<T>(fileName) : default(T);
    }

    /// <summary>
    /// Creates the container on first save when no file was loaded, then copies the live level,
    /// difficulty, unlock, weapons and high score into it before writing.
    /// </summary>
    public void SaveGameplayData()
    {
        if (GameData == null)
        {
            GameData = new GameplayData();
        }

        GameData.currentLevel = CurrentLevel;
        GameData.difficulty = difficulty;
        GameData.endlessModeUnlocked = EndlessModeUnlocked;
        GameData.WeaponActivated = WeaponManager.Instance.WeaponActivated;
        GameData.highScore = HighScore;

        Save(gameplayDataFileName, GameData);
    }

    /// <summary>
    /// Only the start time for the current mode is updated. SendGameplayTimePlayedAnalytics later
    /// picks the matching timestamp using the same IsEndlessMode check.
    /// </summary>
    public void GameStarting()
    {
        if (IsEndlessMode)
        {
            endlessStartedTime = DateTime.UtcNow;
        }
        else
        {
            storyStartedTime = DateTime.UtcNow;
        }

        ModePlayedAnalytics();
    }

    public void SendGameplayTimePlayedAnalytics()
    {
        if (IsEndlessMode)
        {
            SendTimePlayedAnalytics("ar-endless-time-played", "time-played", endlessStartedTime);
        }
        else
        {
            SendTimePlayedAnalytics("ar-story-time-played", "time-played", storyStartedTime);
        }
    }

    public void SendTouchTimePlayedAnalytics()
    {
        SendTimePlayedAnalytics("touch-time-played", "time-played", touchStartedTime);
    }

    public void InitBetweenScansStartingTime()
    {
        betweenScansStartedTime = DateTime.UtcNow;
    }

    public void SendTimeBetweenScansAnalytics()
    {
        SendTimePlayedAnalytics("ar-time-between-scans", "time-between-gauntlet-and-calibration", betweenScansStartedTime);
    }

    public void InitStoryLevelStartingTime()
    {
        storylevelStartedTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Always sends ten attributes, level1 to level10. Only the one matching playedLevel carries
    /// elapsed seconds, and the rest read "NULL". For playedLevel 3 only level3 gets a number, and
    /// a level outside 1 to 10 leaves all ten at "NULL".
    /// </summary>
    public void SendLevelTimePlayedAnalytics(int playedLevel)
    {
        DateTime endDate = DateTime.UtcNow;
        TimeSpan timeLevelPlayedInSeconds = endDate - storylevelStartedTime;
        Dictionary<string, string> storyLevelAttributes = new Dictionary<string, string>();
        for (int i = 0; i < 10; i++)
        {
            storyLevelAttributes.Add(string.Format("level{0}", i+1), playedLevel == i+1 ? timeLevelPlayedInSeconds.TotalSeconds.ToString() : "NULL");
        }
        Manager<AnalyticManager>.Instance.tagEventWithAttributes("ar-story-level-time-played", storyLevelAttributes);
    }

    /// <summary>
    /// Also ends the between-games countdown flag, which marks the player as returned.
    /// </summary>
    public void SendReturnAfterStopAnalytics()
    {
        isCountdownBetweenGames = false;
        Dictionary<string, string> returnAfterStopAttributes = new Dictionary<string, string>();
        returnAfterStopAttributes.Add("return-after-stop", "return-after-stop");
        Manager<AnalyticManager>.Instance.tagEventWithAttributes("ar-return-rate", returnAfterStopAttributes);
    }

    /// <summary>
    /// Elapsed time is UtcNow minus the stored UTC start, and it is sent as total seconds in text
    /// form.
    /// </summary>
    private void SendTimePlayedAnalytics(string eventName, string attributeName, DateTime startingTime)
    {
        DateTime endDate = DateTime.UtcNow;
        TimeSpan timePlayedInSeconds = endDate - startingTime;
        SendTimePlayedAnalytics(eventName, attributeName, timePlayedInSeconds.TotalSeconds.ToString());
    }

    private void SendTimePlayedAnalytics(string eventName, string attributeName, string timeInSeconds)
    {
        Dictionary<string, string> timePlayedAttributes = new Dictionary<string, string>();
        timePlayedAttributes.Add(attributeName, timeInSeconds);
        Manager<AnalyticManager>.Instance.tagEventWithAttributes(eventName, timePlayedAttributes);
    }

    private void ModePlayedAnalytics()
    {
        Dictionary<string, string> modePlayedAttributes = new Dictionary<string, string>();
        modePlayedAttributes.Add("type", IsEndlessMode ? "endless" : "story");
        Manager<AnalyticManager>.Instance.tagEventWithAttributes("playing-mode", modePlayedAttributes);
    }

    /// <summary>
    /// The Empty base scene triggers menu music once an audio listener exists. The additively
    /// loaded menu scene is made active, so objects created from then on belong to it.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Empty")
        {
            StartCoroutine(WaitToStartMenuMusic());
        }
        else if (scene.name == "BumblebeeMenuScene")
        {
            SceneManager.SetActiveScene(scene);
        }
    }

    /// <summary>
    /// Loads in single mode, which replaces all loaded scenes, but only if Empty is not already
    /// present.
    /// </summary>
    private void LoadEmptyScene()
    {
        var scene = SceneManager.GetSceneByName("Empty");
        if (!scene.IsValid())
        {
            SceneManager.LoadScene("Empty");
        }
    }

    /// <summary>
    /// Sets the flag before loading, so RemoveMenuScene can later unload this additive scene.
    /// </summary>
    private void LoadMenuScene()
    {
        var scene = SceneManager.GetSceneByName("BumblebeeMenuScene");
        if (!scene.IsValid())
        {
            isMenuSceneLoaded = true;

            SceneManager.LoadScene("BumblebeeMenuScene", LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// Waits frame by frame until an audio listener exists, since music started earlier would have
    /// no listener. The toUpdateScreen skip applies to this one load only and is then cleared.
    /// </summary>
    private IEnumerator WaitToStartMenuMusic()
    {
        while (AudioManager.GetCurrentAudioListener() == null)
        {
            yield return null;
        }

        if (!toUpdateScreen)
        {
            PlayMenuMusic();
        }

        toUpdateScreen = false;
    }

    /// <summary>
    /// A missing settings file falls back to defaults. The stored voiceOverOff flag is inverted
    /// into IsVoiceOverEnabled.
    /// </summary>
    private void LoadSettingData()
    {
        var settingsData = Load<SettingsData>("SettingsData") ?? new SettingsData();
        IsVoiceOverEnabled = !settingsData.voiceOverOff;
        GloveSide = settingsData.handSide;
    }

    /// <summary>
    /// Without a saved file, every progress value returns to its starting value and each weapon
    /// slot is zeroed in place, so a new slot does not inherit the previous slot's state.
    /// </summary>
    private void LoadGameplayData()
    {
        GameData = Load<GameplayData>(gameplayDataFileName);

        if (GameData != null)
        {
            CurrentLevel = GameData.currentLevel;
            difficulty = GameData.difficulty;
            EndlessModeUnlocked = GameData.endlessModeUnlocked;
            HighScore = GameData.highScore;
            WeaponManager.Instance.WeaponActivated = GameData.WeaponActivated;
        }
        else
        {
            CurrentLevel = 1;
            difficulty = Difficulty.NORMAL;
            EndlessModeUnlocked = false;
            HighScore = 0;
            for (int i = 0; i < WeaponManager.Instance.WeaponActivated.Count; i++)
                WeaponManager.Instance.WeaponActivated[i] = 0;
        }
    }

    #region OrientationAndLoading
    /// <summary>
    /// Sets the orientation and yields one frame before running the callback, so the orientation
    /// change is requested before the scene work begins.
    /// </summary>
    private static IEnumerator OrientationLoading(ScreenOrientation orientionToGo, Action orientionDone)
    {
        Screen.orientation = orientionToGo;
        yield return null;
        if (orientionDone != null)
            orientionDone();
    }

    private void ToGameScene()
    {
        StartCoroutine(OpenGameScene());
    }

    private void ToRetailScene()
    {
    }

    /// <summary>
    /// The half-second delay comes before the transition and mask views close. Loading the game
    /// scene in single mode drops the menu scene, which is why the flag is cleared.
    /// </summary>
    private IEnumerator OpenGameScene()
    {
        yield return Yielders.WaitForSeconds(0.5f); //To wait a little, add for the Retina screen.

        UIManager.CloseAllViewOfType<TransitionScreen>();

        UIManager.CloseAllViewOfType<MaskSetupScreen>();

        isMenuSceneLoaded = false;
        SceneManager.LoadScene("BumblebeeGameScene");
    }

    /// <summary>
    /// When the game scene is active, the Empty base is requested first and the menu layered on
    /// top. From menus only the menu scene is added if it is missing. Both paths end on the help
    /// screen opened from settings.
    /// </summary>
    private void BackFromScan()
    {
        if (SceneManager.GetActiveScene().name == SceneManager.GetSceneByName("BumblebeeGameScene").name)
        {
            LoadEmptyScene();
            LoadMenuScene();
        }
        else
        {
            LoadMenuScene();
        }

        HelpInfoScreenViewInfo info = new HelpInfoScreenViewInfo();
        info.screenOrigin = HelpScreen.Origins.SETTINGS;
        UIManager.ShowView<HelpScreen>(ViewLayers.Main, info);
    }

	private void BackFromGame()
    {
        LoadEmptyScene();
        LoadMenuScene();

        UIManager.ShowView<UpgradeScreen>(ViewLayers.Main);
    }

    /// <summary>
    /// Same scene rebuild as BackFromGame, but the upgrade screen is told that the break is
    /// mandatory.
    /// </summary>
    private void BackForMandatory()
    {
        LoadEmptyScene();
        LoadMenuScene();

        UpgradeScreenInfo info = new UpgradeScreenInfo();
        info.mandatoryBreak = true;

        UIManager.ShowView<UpgradeScreen>(ViewLayers.Main, info);
    }

    /// <summary>
    /// Only the Empty base is ensured, with no menu scene, before returning to experience
    /// selection.
    /// </summary>
    private void BackFromRetail()
    {
        LoadEmptyScene();

        UIManager.ShowView<ExperienceSelection>(ViewLayers.Main);
    }

    #endregion
    private void LoadCurrentProfile()
    {
        Preference.OnProfileLoaded += ProfileLoaded;
        Preference.Load("USER_1");
    }

    void ProfileLoaded()
    {
        profileIsLoaded = true;
        Preference.OnProfileLoaded -= ProfileLoaded;
    }
    #endregion

}
