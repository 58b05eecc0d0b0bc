/*
 * Runs one play session of a level by chaining Unity coroutines. The session covers the startup
 * scans, the level-1 tutorial script, the story and endless starts, and the win and loss endings.
 * Each step hands off to the next when a voice finishes, a delay passes, or another component sets
 * a flag or raises an event. Voice clips are fetched through the asset bundle manager into the
 * playedVoices cache, which every playback path reads, and PlayNewVoice lets one voice sound at a
 * time, deciding by numeric priority. The gameState field gates several steps: game over fires
 * only while Running, RunningGame starts spawning only once, and a finished level goes through
 * LevelDone, which canLevelDone lets run once per start. Update drives the endless countdown, the
 * tutorial reminder timers and the level-10 targeting timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Audio;
using Torrotor.Framework.AssetBundle;
using Gameplay;
using Gameplay.Powerup;
using HeroVisionCore.Engine.Manager;
using Localization;
using UnityEngine;
using Utils.Control;

public class GameplayManager : AbstractScopedManager<GameplayManager>
{
    #region Sounds

    /// <summary>
    /// Voice-over asset paths set in the Inspector; a voice can be played only after LoadVoice or
    /// PreloadVoice has put its request into playedVoices.
    /// </summary>
    [Space(10)]
    [Header("Voices Over")]
    [SerializeField]
    private AssetPath opTokenNearbyPath;

    [SerializeField]
    private AssetPath opStoneNearbyPath;

    [SerializeField]
    private AssetPath opDefenseRepairActivatedPath;

    [SerializeField]
    private AssetPath opDoubleDamageActivatedPath;
    
    [SerializeField]
    private AssetPath opAutobotTransform;

    [SerializeField]
    private AssetPath opTutorialHidingJunkyard;

    [SerializeField]
    private AssetPath opTutorialHaveBeenDetected;

    [SerializeField]
    private AssetPath opTutorialOptimusPrimeMonologue;

    [SerializeField]
    private AssetPath opTutorialLockOnPath;

    [SerializeField]
    private AssetPath opTutorialTargetAcquiredPath;

    [SerializeField]
    private AssetPath opTutorialRaiseGauntletPath;

    [SerializeField]
    private AssetPath opTutorialLowerArmPath;

    [SerializeField]
    private AssetPath opTutorialEnemyInboundPath;

    [SerializeField]
    private AssetPath opTutorialMissilesIncomingPath;

    [SerializeField]
    private AssetPath opTutorialActivateShielPath;

    [SerializeField]
    private AssetPath opTutorialDestroyEnemiesPath;

    [SerializeField]
    private AssetPath opTutorialEndMonologue;

    [SerializeField]
    private AssetPath opTutorialReadyEnd;

    [SerializeField]
    private AssetPath opTutorialRepairsArmorPath;

    [SerializeField]
    private AssetPath opTutorialRememberActivatingShieldsPath;
    
    [SerializeField]
    private AssetPath opAllSystemsOnlinePath;
    
    [SerializeField]
    private AssetPath opTutorialDroneDestroyedPath;

    [SerializeField]
    private AssetPath opDestroyMegatron;

    /// <summary>
    /// opStoryMomentPaths and decepticonStoryMomentPaths are indexed by (level - 2) / 2, so levels
    /// 2 and 3 both use entry 0 and level 4 uses entry 1; optimusStoryMomentPaths below is indexed
    /// by level - 2.
    /// </summary>
    [SerializeField]
    private AssetPath[] opStoryMomentPaths;


    [SerializeField]
    private AssetPath[] decepticonStoryMomentPaths;

    [SerializeField]
    private AssetPath[] optimusStoryMomentPaths;

    /// <summary>
    /// Indexed by level - 2 for the level-end voice of levels 2 to 9; level 10 instead plays
    /// entries 8, 9, 10 and 11 in turn, so the array needs at least 12 entries.
    /// </summary>
    [SerializeField]
    private AssetPath[] opLevelProgressionFinishingPaths;

    /// <summary>
    /// The taunt and the wave 2 and wave 3 arrays here, and the mission complete and failed arrays
    /// below, are indexed directly by the level number, so level 10 needs index 10; empty entries
    /// are skipped by the loaders and players.
    /// </summary>
    [SerializeField]
    public AssetPath[] tauntBeforeLastWaveSound;

    [SerializeField]
    public AssetPath[] beforeWave2VO;

    [SerializeField]
    public AssetPath[] beforeWave3VO;


    /// <summary>
    /// Played after a loss on levels above 4; on level 10 opFailureLevel10Path replaces it when
    /// that path is set.
    /// </summary>
    [SerializeField]
    private AssetPath opFailurePath;

    [SerializeField]
    private AssetPath opFailureLevel10Path;

    [Space(10)]
    [SerializeField]
    private AudioItem missionComplete;

    [SerializeField]
    public AssetPath[] onMissionCompleteVoiceOver;

    [SerializeField]
    private AudioItem missionFailed;

    [SerializeField]
    public AssetPath[] onMissionFailedVoiceOver;

    /// <summary>
    /// Cache of finished asset requests keyed by path. Every playback reads the clip from here, so
    /// a lookup right after PlayVoice relies on LoadVoice having completed for that path.
    /// DestroyVoices unloads each entry.
    /// </summary>
    private Dictionary<AssetPath, IAssetRequest<AudioItem>> playedVoices = new Dictionary<AssetPath, IAssetRequest<AudioItem>>();
    /// <summary>
    /// Paths whose preload has begun; LoadVoice uses it to wait for that in-flight request instead
    /// of requesting the same asset again.
    /// </summary>
    private List<AssetPath> preloadedVoices = new List<AssetPath>();

    #endregion

    public GameplayManager()
    {
        BeamActivated = false;
        curencyWon = 0;
        NbMarkerFound = 0;
        hasRestart = false;
        powerBeam = false;
    }

    #region EventHandlers

    /// <summary>
    /// OnGameOver is raised from TriggerGameOver, OnResetScan from RestartScan and
    /// OnStopSpawnEnemies from RemoveEnemies, each only when it has subscribers.
    /// </summary>
    public event Action GameStarted;

    public event GenericEventHandler OnGameOver;

    public event GenericEventHandler OnResetScan;

    public event GenericEventHandler OnStopSpawnEnemies;

    public event GenericEventHandler OnStartNewLevel;

    #endregion

    #region Tutorial Texts

    /// <summary>
    /// Localized text IDs that PlayQuote shows on the HUD for as long as the matching clip lasts.
    /// </summary>
    [Space(10)]
    [Header("Tutorial Texts")]
    [SerializeField]
    private TextID lookEnemiesToLockOn;

    [SerializeField]
    private TextID lookGauntletFire;

    [SerializeField]
    private TextID lowerArmAndLookMoreEnemies;

    [SerializeField]
    private TextID lookAtPalmForShield;

    [SerializeField]
    private TextID shieldRepairYourArmor;

    [SerializeField]
    private TextID defendBases;

    [SerializeField]
    private TextID lookAtPowerUpToActivate;

    public TextID destroyEnemyShip;

    [SerializeField]
    private TextID destroyMegatron;

    [SerializeField]
    private TextID endlessModeUnlocked;

    [SerializeField]
    private TextID mediumUnlocked;

    [SerializeField]
    private TextID hardUnlocked;
    #endregion

    /// <summary>
    /// Seconds between repeats of the raise-gauntlet and activate-shield reminders that Update
    /// plays while the tutorial waits for those actions.
    /// </summary>
    public float needToRaiseWeaponTime = 5f;
    public float needToActivateShieldTime = 5f;

    private int curencyWon;

    /// <summary>
    /// Set by DelayWelcome and EndTuto and cleared by LevelDone, so a level cannot finish before
    /// its start sequence has reached play, and finishes once per start.
    /// </summary>
    private bool canLevelDone;

    private bool basesDestroy;

    /// <summary>
    /// True when DelayWelcome found no markers; DecepticonIntroQuote then skips showing the bases.
    /// </summary>
    private bool simulation;

    private bool hasRestart;

    public bool canDetectBase = true;

    private bool powerBeam;

    private bool needToRaiseWeapon;

    private bool needToActivateShield;

    /// <summary>
    /// Accumulator shared by both tutorial reminders. Each phase resets it to 0 when it raises its
    /// flag, and the script clears needToRaiseWeapon before it sets needToActivateShield.
    /// </summary>
    private float time;

    /// <summary>
    /// The voice last started by PlayNewVoice. The wait loops poll it to learn when speech has
    /// ended.
    /// </summary>
    private AudioObject currentAudioItem;
    public AudioObject CurrentAudioItem
    {
        get { return currentAudioItem; }
    }

    private AssetPath selectedRadioMusic;

    /// <summary>
    /// Advanced from 3 to 8 by the level-1 tutorial coroutines as the script progresses.
    /// </summary>
    public int CurrentTutorialStep { get; private set; }

    private bool destroyMegatronHeard;

    /// <summary>
    /// On level 10, seconds after the story voice before the destroy quote plays on its own if the
    /// player has not targeted yet.
    /// </summary>
    [Space(10)]
    [SerializeField]
    private float timeMegatronNotTargeted = 10f;

    private float megatronNotTargetedTimer;

    /// <summary>
    /// Priority passed with currentAudioItem; while that voice plays, a new one with a larger
    /// number is refused, so smaller numbers win.
    /// </summary>
    private int currentPriority;

    private int itemCollected;

    public int ItemCollected
    {
        get { return itemCollected; }
        set { itemCollected = value; }
    }

    public void AddItemCollected(int value)
    {
        itemCollected += value;
    }

    private bool quitForHelp;

    public bool QuitForHelp
    {
        get { return quitForHelp; }
        set { quitForHelp = value; }
    }

    /// <summary>
	/// Returns true if the player has learnt how to restart mission
	/// </summary>
	/// <returns>true if the player has learnt how to restart mission</returns>
	public bool HasRestart()
    {
        return hasRestart;
    }

    /// <summary>
    /// Adds the currency to the currency the player won during the game.
    /// </summary>
    /// <param name="currencyToAdd">The currency to add.</param>
    public void AddCurrency(int currencyToAdd)
    {
        this.curencyWon += currencyToAdd;
    }

    /// <summary>
    /// Gets the currency won during the current game.
    /// This is the sum of killed enemies, bases and tokens.
    /// </summary>
    public int CurencyWon
    {
        get
        {
            return curencyWon;
        }
    }

    /// <summary>
    /// Counts markers found outside simulation mode; a count of zero when DelayWelcome runs makes
    /// the session a simulation.
    /// </summary>
    public int NbMarkerFound { get; private set; }

    public bool hasCompletedFTUE;

    /// <summary>
    /// These two flags are set from outside this class; StartTutorialLevel1Step4 and Step5 poll
    /// them every frame to advance the tutorial.
    /// </summary>
    public bool hasDestroyedFTUEEnemy;

    public bool hasLockedOntoFTUEEnemy;

    [SerializeField]
    private Player player;

    public Player Player
    {
        get
        {
            return this.player;
        }
    }

    public bool BasesDestroy
    {
        get { return this.basesDestroy; }
    }

    [SerializeField]
    private GameObject reticle;

    private int points;

    private EGameState gameState;

    public EGameState GameState
    {
        get
        {
            return this.gameState;
        }
        set
        {
            this.gameState = value;
        }
    }

    /// <summary>
    /// The state advances roughly NotStarted, ScanSetupGauntlet, GauntletFound, ScanSetupMarker,
    /// then ScanDone or Tutorial, then Running and GameOver; ResetGame sets NoTarget before it
    /// starts again.
    /// </summary>
    public enum EGameState
    {
        NotStarted,
        ScanSetupGauntlet,
        GauntletFound,
        ScanSetupMarker,
        ScanDone,
        NoTarget,
        Tutorial,
        Running,
        GameOver
    }

    public enum EGenerals
    {
        BERSERKER,
        BARRICADE,
        LOCKDOWN,
        SOUNDWAVE,
        STARSCREAM,
        OPTIMUS_PRIME,
        MEGATRON
    }

    public Dictionary<AssetPath, IAssetRequest<AudioItem>> PlayedVoices
    {
        get
        {
            return playedVoices;
        }
    }

    /// <summary>
    /// Each call adds a growing volley bonus. From points 0 and sameVolley 10, AddPoints(5) gives
    /// 10 + 0 + 5 = 15 and raises the bonus to 20; a second AddPoints(5) gives 20 + 15 + 5 = 40.
    /// </summary>
    public void AddPoints(int value)
    {
        this.points = sameVolley + points + value;
        sameVolley += 10;
    }
    /// <summary>
    /// Puts the bonus back to its starting 10, so the next AddPoints adds only 10 on top of its
    /// value.
    /// </summary>
    public void ResetVolley()
    {
        sameVolley = 10;
    }

    public bool IsSuperActivated { get; set; }

    public bool InScanGauntletState
    {
        get { return this.gameState == EGameState.ScanSetupGauntlet; }
    }

    /// <summary>
    /// True for every state from ScanSetupMarker onward, including Running and GameOver.
    /// </summary>
    public bool CanScanMarkers
    {
        get
        {
            return this.gameState != GameplayManager.EGameState.NotStarted
                        && this.gameState != GameplayManager.EGameState.ScanSetupGauntlet
                        && this.gameState != GameplayManager.EGameState.GauntletFound;
        }
    }

    public bool IsGameRunning
    {
        get { return this.gameState == EGameState.Running; }
    }

    public int Points
    {
        get
        {
            return this.points;
        }
        private set
        {
            this.points = value;
        }
    }

    /// <summary>
    /// Only levels 8 to 10 can report true. The level's optimusStoryMomentPaths entry (index 6 to
    /// 8) must be in playedVoices, and an AudioObject playing that same AudioItem must be among the
    /// audio manager's playing objects.
    /// </summary>
    public bool IsIntroTimeSet
    {
        get
        {
            if (Manager<GameManager>.Instance.CurrentLevel >= 8 && Manager<GameManager>.Instance.CurrentLevel <= 10 && playedVoices.ContainsKey(optimusStoryMomentPaths[Manager<GameManager>.Instance.CurrentLevel - 2]))
            {
                var audioItem = playedVoices[optimusStoryMomentPaths[Manager<GameManager>.Instance.CurrentLevel - 2]].Asset;
                var playingAudioObjects = AudioManager.GetPlayingAudioObjects().ToList();
                AudioObject currentAudio = playingAudioObjects.Find(x => x.AudioItem == audioItem);
                if (currentAudio != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Length in seconds of the first sub-item clip of this level's story voice, or 0 until that
    /// voice is cached; the index CurrentLevel - 2 requires level 2 or above.
    /// </summary>
    public float StoryMomentTime
    {
        get
        {
            if (playedVoices.ContainsKey(optimusStoryMomentPaths[Manager<GameManager>.Instance.CurrentLevel - 2]))
            {
                return playedVoices[optimusStoryMomentPaths[Manager<GameManager>.Instance.CurrentLevel - 2]].Asset.subItems[0].audioClip.length;
            }
            return 0;
        }
    }

    /// <summary>
    /// Through PlayQuote, the power-up text still appears for the clip's length when voice-over is
    /// off.
    /// </summary>
    public void TokenNerbyVoice()
    {
        StartCoroutine(PlayQuote(opTokenNearbyPath, lookAtPowerUpToActivate, VoicePriority.Mediumer));
    }

    public void StoneNerbyVoice()
    {
        StartCoroutine(PlayVoice(opStoneNearbyPath, VoicePriority.Mediumer));
    }

    public void PlayAutobotsTransformVoice()
    {
        StartCoroutine(PlayVoice(opAutobotTransform, VoicePriority.VeryHigh));
    }

    /// <summary>
    /// These power-up voices pass a literal priority of 3 instead of a VoicePriority value.
    /// </summary>
    public void DefenseRepairActivatedVoice()
    {
        StartCoroutine(PlayVoice(opDefenseRepairActivatedPath, 3));
    }

    public bool IsDefenseRepairActivatedPlaying()
    {
        // Needs both a current AudioObject and a cached repair voice, because it dereferences them
        // without checks.
        return CurrentAudioItem.AudioItem == PlayedVoices[opDefenseRepairActivatedPath].Asset;
    }

    public void DoubleDamageActivatedVoice()
    {
        StartCoroutine(PlayVoice(opDoubleDamageActivatedPath, 3));
    }

    /// <summary>
	/// Plays the new voice
	/// </summary>
	/// <returns><c>true</c>, Play the new voice, <c>false</c>, Don't play because priority passed is lower than current playing voice.</returns>
	/// <param name="newItem">New item.</param>
	/// <param name="priority">Priority.</param>
	public bool PlayNewVoice(AudioItem newItem, int priority)
    {
        // If the same clip, matched by name, is still playing, it returns false and that clip
        // keeps playing rather than restarting. A playing voice with a smaller priority number
        // also blocks the new one. Otherwise the current voice is stopped, even when nothing new
        // follows because newItem is null or voice-over is off. Example: current voice at priority
        // 2 still playing, new at 3 gives false; new at 2 or 1 stops it and plays.
        if (currentAudioItem != null)
        {
            if (newItem != null && newItem.name == currentAudioItem.AudioItem.name && currentAudioItem.IsPlaying)
            {
                return false;
            }
            if (currentAudioItem.IsPlaying && priority > currentPriority) { return false; }
            currentAudioItem.Stop();
        }
        // The return value means "now playing", so callers such as PlayQuote treat false as
        // refused.
        if (newItem != null && Manager<GameManager>.Instance.IsVoiceOverEnabled)
        {
            currentAudioItem = AudioManager.Play(newItem);
            currentPriority = priority;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="GameplayManager"/> beam activated.
    /// </summary>
    /// <value><c>true</c> if beam activated; otherwise, <c>false</c>.</value>
    public bool BeamActivated { get; set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="GameplayManager"/> auto activated.
    /// </summary>
    /// <value><c>true</c> if auto activated; otherwise, <c>false</c>.</value>
    public bool AutoActivated { get; set; }

    /// <summary>
    /// Gets a value indicating whether this <see cref="GameplayManager"/> seeking activated.
    /// </summary>
    /// <value><c>true</c> if seeking activated; otherwise, <c>false</c>.</value>
    public bool SeekingActivated { get; set; }

    /// <summary>
    /// Sets the reticle state.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetReticleActive(bool value)
    {
        this.reticle.SetActive(value);
    }

    /// <summary>
    /// Plays the destroy quote once per manager. Setting destroyMegatronHeard and zeroing the timer
    /// stops MegatronTargetTimer from firing it again.
    /// </summary>
    public void MegatronFirstTimeTarget()
    {
        if (!destroyMegatronHeard)
        {
            destroyMegatronHeard = true;
            megatronNotTargetedTimer = 0f;
            StartCoroutine(PlayQuote(opDestroyMegatron, destroyMegatron, VoicePriority.Highest));
        }
    }

    /// <summary>
    /// Determines whether the player can currently lock on a target.
    /// </summary>
    /// <returns><c>true</c> if the player can lock on a target; otherwise, <c>false</c>.</returns>
    public bool CanLockOn()
    {
        return HandMapTargetListener.instance.canLockOn;
    }

    /// <summary>
    /// Called when the Gauntlet is found.
    /// </summary>
    public void GauntletFound()
    {
        // The two-second wait in GauntletFoundWait keeps the state at GauntletFound, which blocks
        // CanScanMarkers until the marker scan opens.
        InGameUI.instance.GauntletFound();
        this.GameState = EGameState.GauntletFound;
        StartCoroutine(this.GauntletFoundWait());
    }

    /// <summary>
    /// Level-1 story entry, reached from DetectionDone. Setting the Tutorial state before StartGame
    /// sends StartGame down the tutorial branch rather than into DelayWelcome.
    /// </summary>
    private IEnumerator TutoStart()
    {
        Manager<TutorialManager>.Instance.StartTutorial(ETutorial.BUMBLEBEE_LEVEL1, false);
        InGameUI.instance.ShowHud();
        this.GameState = EGameState.Tutorial;
        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
        {
            ((BumblebeeHud)HudScreen.instance).ShowGeneral(EGenerals.OPTIMUS_PRIME);
            yield return StartCoroutine(PlayVoice(opTutorialOptimusPrimeMonologue, VoicePriority.Highest));
            // PlayVoice finishes as soon as playback starts, so the clip length is waited here to
            // keep the next step from talking over it; this pattern recurs throughout.
            yield return Yielders.WaitForSeconds(playedVoices[opTutorialOptimusPrimeMonologue].Asset.subItems[0].audioClip.length);
        }
        StartGame();
    }

    private IEnumerator GauntletFoundTutoWait()
    {
        this.GameState = EGameState.Tutorial;

        StartGame();
        yield return Yielders.WaitForSeconds(2f);
    }

    public void FoundMarker()
    {
        // In simulation mode markers are not counted, so NbMarkerFound stays 0 and DelayWelcome
        // treats the run as a simulation.
        if (!Manager<GameManager>.Instance.IsSimulationMode)
        {
            NbMarkerFound++;
            InGameUI.instance.MarkerFound();
        }
    }

    /// <summary>
    /// Only a level-1 story run enters the tutorial; other levels and endless mode go to ScanDone
    /// and reset the camera in DelayStart first.
    /// </summary>
    public void DetectionDone()
    {
        // If you are not on the first level or in endless mode
        if (Manager<GameManager>.Instance.CurrentLevel != 1 || Manager<GameManager>.Instance.IsEndlessMode)
        {
            this.GameState = EGameState.ScanDone;
            StartCoroutine(DelayStart());
        }
        else
        {
            StartCoroutine(TutoStart());
        }
    }

    /// <summary>
    /// Clears the marker count before returning to the gauntlet scan, so markers from the abandoned
    /// scan don't count.
    /// </summary>
    public void RestartScan()
    {
        this.reticle.SetActive(false);
        this.NbMarkerFound = 0;
        if (this.OnResetScan != null)
        {
            this.OnResetScan();
        }
        this.StartScanGauntlet();
    }

    public void SetSelectedRadioMusic(AssetPath radioMusic)
    {
        selectedRadioMusic = radioMusic;
    }

    /// <summary>
    /// Shared by the tutorial, the post-scan start and ResetGame; the state at call time chooses
    /// between the tutorial script and DelayWelcome.
    /// </summary>
    private void StartGame()
    {
        if (!this.reticle.activeSelf)
        {
            this.reticle.SetActive(true);
        }

        if (!Manager<GameManager>.Instance.IsEndlessMode)
        {
            Manager<GameManager>.Instance.InitStoryLevelStartingTime();
        }
            
        Manager<Managers.RadioMusicManager>.Instance.ResetCount();

        // Only levels 9 and 10 reset the portal ids.
        if(Manager<GameManager>.Instance.CurrentLevel > 8)
        {
            PortalPoint.ResetPortalId();
        }

        if (this.GameState == EGameState.Tutorial)
        {
            HudScreen.instance.SetLevel(Manager<GameManager>.Instance.CurrentLevel);

            StartCoroutine(StartTutorialLevel1Step3());
        }
        else
        {
            StartGamePlay();
        }
        
    }

    /// <summary>
    /// Tutorial steps 3 to 8 run as a chain; each step starts the next one, so they never overlap.
    /// </summary>
    IEnumerator StartTutorialLevel1Step3()
    {
        yield return Yielders.WaitForSeconds(0.5f);
        this.CurrentTutorialStep = 3;
        yield return Yielders.WaitForSeconds(0.5f);
        // The first tutorial drone is spawned here; steps 4 and 5 wait for the player to lock onto
        // it and destroy it.
        EnemyManager.Instance.SpawnFTUEEnemy();
        yield return Yielders.WaitForSeconds(0.5f);
        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
        {
            yield return StartCoroutine(PlayVoice(opTutorialHaveBeenDetected, VoicePriority.Highest));
            yield return Yielders.WaitForSeconds(playedVoices[opTutorialHaveBeenDetected].Asset.subItems[0].audioClip.length);
            ((BumblebeeHud)HudScreen.instance).HideTransformersPanel();
        }

        StartCoroutine(this.StartTutorialLevel1Step4());
    }

    IEnumerator StartTutorialLevel1Step4()
    {
        this.CurrentTutorialStep = 4;
        yield return Yielders.WaitForSeconds(1.5f);
        HandMapTargetListener.instance.canLockOn = true;

        // Kept in a field so the repeating lock-on prompt can be stopped once the player locks on.
        lockOnCoroutine = StartCoroutine(LoopLockOnVoice());

        while (!hasLockedOntoFTUEEnemy)
        {
            yield return null;
        }

        ((BumblebeeHud)HudScreen.instance).HideTransformersPanel();

        if (lockOnCoroutine != null)
            StopCoroutine(lockOnCoroutine);

        // The lock-on clip length is passed as the wait, so step 5's instructions do not start
        // over the final lock-on prompt unless the drone is already destroyed.
        StartCoroutine(StartTutorialLevel1Step5(playedVoices[opTutorialLockOnPath].Asset.subItems[0].audioClip.length));
    }

    Coroutine lockOnCoroutine;
    /// <summary>
    /// Each pass plays the quote, waits its length inside PlayQuote, pauses 1.5 s and repeats. The
    /// flag is read only between passes, so Step4 also stops the coroutine directly.
    /// </summary>
    IEnumerator LoopLockOnVoice()
    {
        yield return PlayQuote(opTutorialLockOnPath, lookEnemiesToLockOn, VoicePriority.Highest);

        while (!hasLockedOntoFTUEEnemy)
        {
            yield return Yielders.WaitForSeconds(1.5f);
            yield return PlayQuote(opTutorialLockOnPath, lookEnemiesToLockOn, VoicePriority.Highest);
        }
    }

    /// <summary>
    /// The wait argument counts down by frame time and ends early if the drone is destroyed, e.g. a
    /// 2 s clip ends the loop after about 2 s.
    /// </summary>
    IEnumerator StartTutorialLevel1Step5(float wait = 0f)
    {
        this.CurrentTutorialStep = 5;
        while (wait > 0 && !hasDestroyedFTUEEnemy)
        {
            wait -= Time.deltaTime;
            yield return null;
        }
        wait = 0f;

        // Wait for user to lock on drone
        if (!hasDestroyedFTUEEnemy)
        {
            // Skipped when the drone was already destroyed during the wait, so the fire
            // instruction is not given needlessly.
            yield return Yielders.WaitForSeconds(2.25f);
            HandMapTargetListener.instance.canUseHand = true;
            yield return PlayQuote(opTutorialTargetAcquiredPath, lookGauntletFire, VoicePriority.Highest);
        }

        // Stops any leftover quote before the reminder timer starts, so the first reminder is not
        // refused by priority.
        if(currentAudioItem != null)
        {
            currentAudioItem.Stop();
        }
        // While this flag is set, Update replays the raise-gauntlet quote every
        // needToRaiseWeaponTime seconds until the drone is destroyed.
        needToRaiseWeapon = true;
        time = 0;

        // Wait for user to destroy drone
        while (!this.hasDestroyedFTUEEnemy)
        {
            yield return null;
        }

        needToRaiseWeapon = false;

        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
        {
            yield return StartCoroutine(PlayVoice(opTutorialDroneDestroyedPath, VoicePriority.Highest));
            yield return Yielders.WaitForSeconds(playedVoices[opTutorialDroneDestroyedPath].Asset.subItems[0].audioClip.length);
            yield return PlayQuote(opTutorialLowerArmPath, lowerArmAndLookMoreEnemies, VoicePriority.Highest);
        }

        StartCoroutine(this.StartTutorialLevel1Step6());
    }

    IEnumerator StartTutorialLevel1Step6()
    {
        this.CurrentTutorialStep = 6;
        yield return Yielders.WaitForSeconds(1f);
        // Lock-on is turned off for the incoming wave; CompleteTutorialLevel1Step7 turns it back
        // on once the shield is used.
        HandMapTargetListener.instance.canLockOn = false;

        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
        {
            yield return StartCoroutine(PlayVoice(opTutorialEnemyInboundPath, VoicePriority.Highest));
            yield return Yielders.WaitForSeconds(playedVoices[opTutorialEnemyInboundPath].Asset.subItems[0].audioClip.length);
        }

        // The handler is attached before the wave spawns, and OnTutorialWave1Done removes itself,
        // so it runs once for this wave.
        EnemyManager.Instance.OnLevelWavesDone += OnTutorialWave1Done;
        EnemyManager.Instance.SpawnTutorial1Wave();

        StartCoroutine(this.StartTutorialLevel1Step7());
    }

    IEnumerator StartTutorialLevel1Step7()
    {
        this.CurrentTutorialStep = 7;

        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
        {
            yield return StartCoroutine(PlayVoice(opTutorialMissilesIncomingPath, VoicePriority.Highest));
            yield return Yielders.WaitForSeconds(playedVoices[opTutorialMissilesIncomingPath].Asset.subItems[0].audioClip.length);
        }

        // The shield is enabled only after the missile warning; the loop below keeps prompting
        // until the player uses it.
        PalmMapTargetListener.instance.canUseShield = true;
        InGameUI.instance.ShowShield();
        needToActivateShield = true;
        time = 0;

        // Wait for user to activate the shield
        while (needToActivateShield)
        {
            // Replays the shield quote back to back until CompleteTutorialLevel1Step7 clears the
            // flag. Update also replays the bare voice every needToActivateShieldTime seconds,
            // which PlayNewVoice refuses while that clip is still playing.
            yield return PlayQuote(opTutorialActivateShielPath, lookAtPalmForShield, VoicePriority.Highest);
            yield return null;
        }
    }

    public void CompleteTutorialLevel1Step7()
    {
        // The flag check makes later calls do nothing, so the repair and destroy-enemies voices
        // play once.
        if (needToActivateShield)
        {
            needToActivateShield = false;
            HandMapTargetListener.instance.canLockOn = true;
            InGameUI.instance.DestroyShieldPopup();
            StartCoroutine(ShieldShowed());
        }
    }

    /// <summary>
    /// Fetches every voice the level may need before it is played, one request at a time. Endless
    /// mode loads nothing here, so its voices load on demand through LoadVoice.
    /// </summary>
    private IEnumerator LoadLevelVoices(int level)
    {
        if (Manager<GameManager>.Instance.IsEndlessMode)
            yield break;
        // All the voices on the first level (otherwise they are loaded by the new level anyway)
        if (level == 1)
        {
            yield return StartCoroutine(PreloadVoice(opTutorialOptimusPrimeMonologue));
            yield return StartCoroutine(PreloadVoice(opTutorialHidingJunkyard));
            yield return StartCoroutine(PreloadVoice(opTutorialHaveBeenDetected));
            yield return StartCoroutine(PreloadVoice(opTutorialLockOnPath));
            yield return StartCoroutine(PreloadVoice(opTutorialTargetAcquiredPath));
            yield return StartCoroutine(PreloadVoice(opTutorialRaiseGauntletPath));
            yield return StartCoroutine(PreloadVoice(opTutorialDroneDestroyedPath));
            yield return StartCoroutine(PreloadVoice(opTutorialLowerArmPath));
            yield return StartCoroutine(PreloadVoice(opTutorialEnemyInboundPath));
            yield return StartCoroutine(PreloadVoice(opTutorialMissilesIncomingPath));
            yield return StartCoroutine(PreloadVoice(opTutorialActivateShielPath));
            yield return StartCoroutine(PreloadVoice(opTutorialRepairsArmorPath));
            yield return StartCoroutine(PreloadVoice(opTutorialDestroyEnemiesPath));
            yield return StartCoroutine(PreloadVoice(opTutorialEndMonologue));
        }

        yield return StartCoroutine(PreloadVoice(opAllSystemsOnlinePath));

        if (Manager<GameManager>.Instance.IsOptimusIntroLevel)
        {
            // Example: level 4 gives (4 - 2) / 2 = 1 and level 2 gives 0, matching the index
            // OptimusIntroQuotes and DecepticonIntroQuote use.
            int idIntroStoryMoment = (level - 2) / 2;
            yield return StartCoroutine(PreloadVoice(opStoryMomentPaths[idIntroStoryMoment]));
            yield return StartCoroutine(PreloadVoice(decepticonStoryMomentPaths[idIntroStoryMoment]));
        }

        // Level start voice
        if (level > 1)
        {
            yield return StartCoroutine(PreloadVoice(optimusStoryMomentPaths[level - 2]));
        }

        // before Wave2
        if (!beforeWave2VO[level].IsNullOrEmpty())
        {
            yield return StartCoroutine(PreloadVoice(beforeWave2VO[level]));
        }

        // before Wave3
        if (!beforeWave3VO[level].IsNullOrEmpty())
        {
            yield return StartCoroutine(PreloadVoice(beforeWave3VO[level]));
        }

        // taunt before last wave
        if (!tauntBeforeLastWaveSound[level].IsNullOrEmpty())
        {
            yield return StartCoroutine(PreloadVoice(tauntBeforeLastWaveSound[level]));
        }

        // Level 10 preloads the four closing voices that FinishingLevelVoices plays in turn.
        if (level == 10)
        {
            yield return StartCoroutine(PreloadVoice(opLevelProgressionFinishingPaths[8]));
            yield return StartCoroutine(PreloadVoice(opLevelProgressionFinishingPaths[9]));
            yield return StartCoroutine(PreloadVoice(opLevelProgressionFinishingPaths[10]));
            yield return StartCoroutine(PreloadVoice(opLevelProgressionFinishingPaths[11]));
        }
        else if (level > 1)
        {
            yield return StartCoroutine(PreloadVoice(opLevelProgressionFinishingPaths[Manager<GameManager>.Instance.CurrentLevel - 2]));
        }

        // Level complete voice
        if (!onMissionCompleteVoiceOver[level].IsNullOrEmpty())
        {
            yield return StartCoroutine(PreloadVoice(onMissionCompleteVoiceOver[level]));
        }

        if (!onMissionFailedVoiceOver[level].IsNullOrEmpty())
        {
            yield return StartCoroutine(PreloadVoice(onMissionFailedVoiceOver[level]));
        }

        // Token nearby sound
        yield return StartCoroutine(PreloadVoice(opTokenNearbyPath));

        // Stone nearby sound
        yield return StartCoroutine(PreloadVoice(opStoneNearbyPath));

        // Defense Repair Activated sound
        yield return StartCoroutine(PreloadVoice(opDefenseRepairActivatedPath));

        // Double Damage Activated sound
        yield return StartCoroutine(PreloadVoice(opDoubleDamageActivatedPath));

        // Autobot transform sound
        yield return StartCoroutine(PreloadVoice(opAutobotTransform));
    }

    private IEnumerator PreloadVoice(AssetPath voicePath)
    {
        // Empty paths and paths already cached return at once, so repeated level loads don't
        // refetch the same voice.
        if (voicePath.IsNullOrEmpty())
            yield break;

        if (playedVoices.ContainsKey(voicePath))
            yield break;

        // Recorded before the request yields, so a LoadVoice started meanwhile waits for this
        // request instead of making its own.
        preloadedVoices.Add(voicePath);

        IAssetRequest<AudioItem> voice = Managers.AssetBundleManager.Instance.GetAsset<AudioItem>(voicePath);
        yield return voice;
        playedVoices.Add(voicePath, voice);
    }

    /// <summary>
    /// Returns once the path is in playedVoices: at once if cached, by polling every 0.1 s if a
    /// preload is in flight, or by requesting the asset itself.
    /// </summary>
    public IEnumerator LoadVoice(AssetPath voicePath)
    {
        if (playedVoices.ContainsKey(voicePath))
            yield break;

        if (preloadedVoices.Contains(voicePath))
        {
            while(!playedVoices.ContainsKey(voicePath))
            {
                yield return Yielders.WaitForSeconds(0.1f);
            }
        }
        else
        {
            IAssetRequest<AudioItem> voice = Managers.AssetBundleManager.Instance.GetAsset<AudioItem>(voicePath);
            yield return voice;
            // A preload may have finished while this request was loading; the duplicate is then
            // unloaded and the cached one kept, so each path holds one request.
            if (playedVoices.ContainsKey(voicePath))
                voice.Unload();
            else
                playedVoices.Add(voicePath, voice);
        }
    }

    /// <summary>
    /// Returns after playback starts, or after a refusal by PlayNewVoice, not when the clip ends;
    /// empty paths do nothing.
    /// </summary>
    public IEnumerator PlayVoice(AssetPath voicePath, int priority)
    {
        if (voicePath.IsNullOrEmpty())
            yield break;
        
        yield return StartCoroutine(LoadVoice(voicePath));
        PlayNewVoice(playedVoices[voicePath].Asset, priority);
    }
    
    /// <summary>
    /// Loads the clip if needed, then hands it to the AudioItem overload.
    /// </summary>
    public IEnumerator PlayQuote(AssetPath quoteAssetPath, string quote, int priority)
    {
        yield return LoadVoice(quoteAssetPath);
        yield return PlayQuote(playedVoices[quoteAssetPath].Asset, quote, priority);
    }

    /// <summary>
    /// When voice-over is off, the text still shows for the clip's length; when the voice is
    /// refused by priority, nothing is shown and the coroutine ends at once.
    /// </summary>
    public IEnumerator PlayQuote(AudioItem quoteAudioItem, string quote, int priority)
    {
        bool canPlay = PlayNewVoice(quoteAudioItem, priority);
        if (canPlay || !Manager<GameManager>.Instance.IsVoiceOverEnabled)
        {
            ((BumblebeeHud)HudScreen.instance).ShowQuote(quote);
            yield return Yielders.WaitForSeconds(quoteAudioItem.subItems[0].audioClip.length);
            ((BumblebeeHud)HudScreen.instance).HideTransformersPanel();
        }
    }

    /// <summary>
    /// Polls each frame until the current voice stops, then plays this one at Highest priority. The
    /// callbacks run only when voice-over is enabled.
    /// </summary>
    public IEnumerator PlayVoiceWhenOtherAreFinished(AssetPath voicePath, int priority, Action startFunc = null, Action endFunc = null)
    {
        bool checkPlaying = true;
        while (checkPlaying)
        {
            if (currentAudioItem != null)
            {
                checkPlaying = currentAudioItem.audio.isPlaying;
            }
            else
            {
                checkPlaying = false;
            }
            yield return null;
        }

        if (startFunc != null && Manager<GameManager>.Instance.IsVoiceOverEnabled)
            startFunc();

        yield return PlayVoice(voicePath, VoicePriority.Highest);
        yield return Yielders.WaitForSeconds(playedVoices[voicePath].Asset.subItems[0].audioClip.length);

        // In Sequence pick mode the voice is replayed once per remaining sub-item, waiting that
        // sub-item's clip length each time; with three sub-items it plays three times in all.
        if (playedVoices[voicePath].Asset.pickMode == AudioPickSubItemMode.Sequence)
        {
            int subItemIndex = 1;
            while (subItemIndex < playedVoices[voicePath].Asset.subItems.Length)
            {
                yield return PlayVoice(voicePath, VoicePriority.Highest);
                yield return Yielders.WaitForSeconds(playedVoices[voicePath].Asset.subItems[subItemIndex].audioClip.length);
                subItemIndex++;
            }
        }

        if (endFunc != null && Manager<GameManager>.Instance.IsVoiceOverEnabled)
            endFunc();
    }

    /// <summary>
    /// Follows a shield use in the tutorial: the armor-repair line, then the destroy-enemies line,
    /// each awaited to its end.
    /// </summary>
    IEnumerator ShieldShowed()
    {
        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
        {
            yield return StartCoroutine(PlayVoice(opTutorialRepairsArmorPath, VoicePriority.Highest));
            yield return Yielders.WaitForSeconds(playedVoices[opTutorialRepairsArmorPath].Asset.subItems[0].audioClip.length);
            yield return StartCoroutine(PlayVoice(opTutorialDestroyEnemiesPath, VoicePriority.Highest));
            yield return Yielders.WaitForSeconds(playedVoices[opTutorialDestroyEnemiesPath].Asset.subItems[0].audioClip.length);
        }
    }

    private void OnTutorialWave1Done()
    {
        EnemyManager.Instance.OnLevelWavesDone -= OnTutorialWave1Done;
        StartCoroutine(StartTutorialLevel1Step8());
    }

    /// <summary>
    /// The hiding line is not awaited to its end; wave 2 spawns 1.5 s after it starts.
    /// </summary>
    IEnumerator StartTutorialLevel1Step8()
    {
        this.CurrentTutorialStep = 8;

        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
        {
            yield return StartCoroutine(PlayVoice(opTutorialHidingJunkyard, VoicePriority.Highest));
        }

        yield return Yielders.WaitForSeconds(1.5f);
        EnemyManager.Instance.OnLevelWavesDone += OnTutorialWave2Done;
        EnemyManager.Instance.SpawnTutorial2Wave();
        yield return Yielders.WaitForSeconds(1f);
    }

    private void OnTutorialWave2Done()
    {
        EnemyManager.Instance.OnLevelWavesDone -= OnTutorialWave2Done;
        StartCoroutine(this.EndTuto());
    }

    /// <summary>
    /// The tutorial path never passes through DelayWelcome, so canLevelDone is set here before
    /// LevelDone, which would otherwise return at once.
    /// </summary>
    IEnumerator EndTuto()
    {
        if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
        {
            yield return PlayVoice(opTutorialEndMonologue, VoicePriority.Highest);
            yield return Yielders.WaitForSeconds(playedVoices[opTutorialEndMonologue].Asset.subItems[0].audioClip.length);
        }

        if (!Manager<TutorialManager>.Instance.IsTutorialCompleted(ETutorial.BUMBLEBEE_LEVEL1))
        {
            Manager<TutorialManager>.Instance.StopTutorial();
        }

        this.canLevelDone = true;
        LevelDone();
    }

    IEnumerator DelayStart()
    {
        yield return Yielders.WaitForSeconds(0.5f);
        // Resets the camera rotation and control, as EnterSimulation does, before play begins.
        ZapparManager.Instance.transform.rotation = Quaternion.identity;
        ZapparManager.Instance.gameObject.GetComponent<CameraControl>().enabled = true;
        ZapparManager.Instance.gameObject.GetComponent<CameraControl>().ResetValue();
        StartGame();
    }

    /// <summary>
    /// Non-tutorial start. It shows the HUD, plays the all-systems line (not in a level-1 story
    /// run), enables level completion, hand and shield, then starts endless or story play.
    /// </summary>
    IEnumerator DelayWelcome()
    {
        InGameUI.instance.ShowHud();
        yield return Yielders.WaitForSeconds(0.5f);
        if (!opAllSystemsOnlinePath.IsNullOrEmpty())
        {
            if (Manager<GameManager>.Instance.CurrentLevel != 1 || Manager<GameManager>.Instance.IsEndlessMode)
            {
                if (Manager<GameManager>.Instance.IsVoiceOverEnabled)
                {
                    yield return StartCoroutine(PlayVoice(opAllSystemsOnlinePath, VoicePriority.Highest));
                    yield return Yielders.WaitForSeconds(playedVoices[opAllSystemsOnlinePath].Asset.subItems[0].audioClip.length);
                }
            }
        }
        this.canLevelDone = true;
        HandMapTargetListener.instance.canUseHand = true;
        PalmMapTargetListener.instance.canUseShield = true;

        if (this.IsGameRunning)
        {
            // If play is already Running, the rest is skipped, so the death handler is not
            // subscribed twice and spawning is not restarted.
            yield break;
        }
        
        bool endless = false;
        // No markers found means the level runs as a simulation; this flag feeds the intro screen
        // and DecepticonIntroQuote.
        this.simulation = (NbMarkerFound == 0);
        if (Manager<GameManager>.Instance.IsEndlessMode)
        {
            endless = true;
        }
        
        // The game was not running what we are going to do
        if (endless || simulation)
        {
            StartCoroutine(InGameUI.instance.LoadGameIntroductionGame(this.simulation, endless));
        }

        if (this.player != null)
        {
            this.player.Died += OnPlayerDeath;
        }
        
        if (Manager<GameManager>.Instance.IsEndlessMode)
        {
            // Endless play starts from zero points and begins spawning only after the countdown in
            // Update reaches its end.
            Points = 0;
            StartCountDown();
        }
        else
        {
            if (NbMarkerFound == 0 && Manager<GameManager>.Instance.CurrentLevel == 10)
            {
                // On level 10 with no markers, the wave is advanced and the HUD shows level 9.
                EnemyManager.Instance.ChangeWave();
                HudScreen.instance.SetLevel(9);
            }
            else
            {
                HudScreen.instance.SetLevel(Manager<GameManager>.Instance.CurrentLevel);
            }
            StartingGame();
            
        }
    }

    private void StartGamePlay()
    {
        StartCoroutine(DelayWelcome());
    }

    /// <summary>
    /// Reached from DelayWelcome for story play and from Update when the endless countdown ends.
    /// </summary>
    private void StartingGame()
    {
        if (Manager<GameManager>.Instance.IsEndlessMode)
        {
            RunningGame();
        }
        else
        {
            if (Manager<GameManager>.Instance.IsOptimusIntroLevel)
            {
                StartCoroutine(OptimusLevelIntro());
            }
            else
            {
                StartCoroutine(StoryMomentVoice(Manager<GameManager>.Instance.CurrentLevel));
            }
            // Levels 2 and 6 begin spawning while the intro voices still play; the later
            // RunningGame call from StoryMomentVoice then does nothing because of its state check.
            if (Manager<GameManager>.Instance.CurrentLevel == 2
            || Manager<GameManager>.Instance.CurrentLevel == 6)
            {
                RunningGame();
            }
        }
    }

    private void RunningGame()
    {
        // The state check makes this idempotent, so the wave handler is attached and spawning
        // started once per run.
        if (this.GameState != EGameState.Running)
        {
            this.GameState = EGameState.Running;
            if (!Manager<GameManager>.Instance.IsSimulationMode && !Manager<GameManager>.Instance.IsEndlessMode)
            {
                // Story levels 8 and 9 end through EndLevelWithPortals instead of LevelDone
                // directly.
                if (Manager<GameManager>.Instance.CurrentLevel == 9 || Manager<GameManager>.Instance.CurrentLevel == 8)
                {
                    EnemyManager.Instance.OnLevelWavesDone += new GenericEventHandler(EndLevelWithPortals);
                }
                else
                {
                    EnemyManager.Instance.OnLevelWavesDone += new GenericEventHandler(LevelDone);
                }
            }
            else
            {
                EnemyManager.Instance.OnLevelWavesDone += new GenericEventHandler(LevelDone);
            }
            
            HandMapTargetListener.instance.canLockOn = true;
            EnemyManager.Instance.StartLevelSpawn();
            PowerupManager.Instance.StartPowerUpSpawn();
        }

    }

    IEnumerator OptimusLevelIntro()
    {
        yield return Yielders.WaitForSeconds(0.5f);
        yield return OptimusIntroQuotes(Manager<GameManager>.Instance.CurrentLevel);
    }

    /// <summary>
    /// Example: level 6 uses index (6 - 2) / 2 = 2. Levels above 3 with even numbers add a 1 s
    /// pause before the enemy general speaks.
    /// </summary>
    IEnumerator OptimusIntroQuotes(int level)
    {
        var idStoryMoment = (level - 2) / 2;
        if (Manager<GameManager>.Instance.IsVoiceOverEnabled && !opStoryMomentPaths[idStoryMoment].IsNullOrEmpty())
        {
            ((BumblebeeHud)HudScreen.instance).ShowGeneral(EGenerals.OPTIMUS_PRIME);
            yield return this.PlayVoice(opStoryMomentPaths[idStoryMoment], VoicePriority.Highest);
            yield return Yielders.WaitForSeconds(playedVoices[opStoryMomentPaths[idStoryMoment]].Asset.subItems[0].audioClip.length);
            ((BumblebeeHud)HudScreen.instance).HideTransformersPanel();
        }
        if(level > 3 && level % 2 == 0)
        {
            yield return Yielders.WaitForSeconds(1f);
        }
        StartCoroutine(DecepticonIntroQuote(Manager<GameManager>.Instance.CurrentLevel));
    }

    /// <summary>
    /// After the general's quote, the bases are shown unless this is a simulation, then the level's
    /// story voice leads into RunningGame.
    /// </summary>
    IEnumerator DecepticonIntroQuote(int level)
    {
        int idStoryMoment = (level - 2) / 2;
        if (Manager<GameManager>.Instance.IsVoiceOverEnabled && !decepticonStoryMomentPaths[idStoryMoment].IsNullOrEmpty())
        {
            ((BumblebeeHud)HudScreen.instance).ShowGeneral(LevelGeneral(level));
            yield return PlayVoice(decepticonStoryMomentPaths[idStoryMoment], VoicePriority.Highest);
            yield return Yielders.WaitForSeconds(playedVoices[decepticonStoryMomentPaths[idStoryMoment]].Asset.subItems[0].audioClip.length);
            ((BumblebeeHud)HudScreen.instance).HideTransformersPanel();
        }
        if (level > 3 && level % 2 == 0)
        {
            yield return Yielders.WaitForSeconds(1f);
        }
        if (!simulation)
        {
            Manager<BaseManager>.Instance.ShowBases();
        }
        StartCoroutine(StoryMomentVoice(Manager<GameManager>.Instance.CurrentLevel));
    }

    /// <summary>
    /// Levels 4, 6, 8 and 10 map to LOCKDOWN, SOUNDWAVE, STARSCREAM and MEGATRON; every other level
    /// gets BARRICADE.
    /// </summary>
    public EGenerals LevelGeneral(int level)
    {
        EGenerals general = EGenerals.BARRICADE;
        if (level == 4)
        {
            general = EGenerals.LOCKDOWN;
        }
        else if (level == 6)
        {
            general = EGenerals.SOUNDWAVE;
        }
        else if (level == 8)
        {
            general = EGenerals.STARSCREAM;
        }
        else if (level == 10)
        {
            general = EGenerals.MEGATRON;
        }
        return general;
    }

    /// <summary>
    /// Plays the level's story voice at index level - 2 (level 5 uses entry 3) and then starts
    /// play. Level 10 also arms the timer that triggers the destroy quote.
    /// </summary>
    IEnumerator StoryMomentVoice(int level)
    {
        yield return Yielders.WaitForSeconds(1f);

        int idStoryMoment = level - 2;

        if(Manager<GameManager>.Instance.IsVoiceOverEnabled && !optimusStoryMomentPaths[idStoryMoment].IsNullOrEmpty())
        {
            yield return this.PlayVoice(optimusStoryMomentPaths[idStoryMoment], VoicePriority.Highest);
            yield return Yielders.WaitForSeconds(playedVoices[optimusStoryMomentPaths[idStoryMoment]].Asset.subItems[0].audioClip.length);
            
        }
        if(level == 10)
        {
            megatronNotTargetedTimer = timeMegatronNotTargeted;
        }

        this.RunningGame();
    }

    public void GameWon()
    {
        // Removes LevelDone from the wave event first, so a later wave-done event doesn't call it
        // again.
        EnemyManager.Instance.OnLevelWavesDone -= new GenericEventHandler(LevelDone);
        LevelDone();
    }

    public void BaseDestroyGameOver()
    {
        this.basesDestroy = true;
        TriggerGameOver();
    }

    private void TriggerGameOver()
    {
        // Only a running game can end this way, so a second death or base loss after game over is
        // ignored.
        if (this.gameState != EGameState.Running)
        {
            return;
        }

        HandMapTargetListener.instance.canLockOn = false;
        HandMapTargetListener.instance.canUseHand = false;
        PalmMapTargetListener.instance.canUseShield = false;
        // Detaching LevelDone stops a later wave-done event from turning the loss into a win.
        EnemyManager.Instance.OnLevelWavesDone -= new GenericEventHandler(LevelDone);

        this.gameState = EGameState.GameOver;
        if (this.OnGameOver != null)
        {
            this.OnGameOver();
        }

        if (this.player != null)
        {
            this.player.Died -= OnPlayerDeath;
        }

        RemoveEnemies();
        StartCoroutine(MissionFailVoice(Manager<GameManager>.Instance.CurrentLevel));

        InGameUI.instance.ShowResultScreen(false);
        HudScreen.instance.Reset();
        player.Reset();
        EnemyManager.Instance.ResetEnemyKills();
        PowerupManager.Instance.StopPowerUpSpawn();
    }

    /// <summary>
    /// One second after the loss, it plays the level's failure voice and waits its length, or plays
    /// the generic missionFailed sound when there is none. Levels above 4 then start the extra
    /// failure line.
    /// </summary>
    private IEnumerator MissionFailVoice(int level)
    {
        yield return Yielders.WaitForSeconds(1f);
        if (!onMissionFailedVoiceOver[level].IsNullOrEmpty())
        {
            yield return StartCoroutine(PlayVoice(onMissionFailedVoiceOver[level], VoicePriority.Highest));
            yield return Yielders.WaitForSeconds(playedVoices[onMissionFailedVoiceOver[level]].Asset.subItems[0].audioClip.length);
        }
        else if (missionFailed != null)
        {
            AudioManager.Play(missionFailed);
        }
        if (level > 4)
        {
            if (level == 10 && !opFailureLevel10Path.IsNullOrEmpty())
            {
                StartCoroutine(PlayVoice(opFailureLevel10Path, VoicePriority.Highest));
            }
            else if (!opFailurePath.IsNullOrEmpty())
            {
                StartCoroutine(PlayVoice(opFailurePath, VoicePriority.Highest));
            }
        }
    }

    /// <summary>
    /// Resets enemies, HUD, player energy and health, power-ups, targeting and bases, then restarts
    /// at NoTarget, which StartGame routes through DelayWelcome.
    /// </summary>
    public void ResetGame(int levelToCharge)
    {
        EnemyManager.Instance.Reset();
        HudScreen.instance.Reset();
        Manager<PlayerManager>.Instance.RemoveEnergy(Manager<PlayerManager>.Instance.PlayerInformation.Energy);
        this.Player.SetHealth(Manager<PlayerManager>.Instance.PlayerInformation.Armor);
        PowerupManager.Instance.StopPowerUpSpawn();
        Targeting.Instance.ResetTarget();
        Manager<BaseManager>.Instance.Reset();
        hasRestart = true;
        curencyWon = 0;
        basesDestroy = false;
        gameState = EGameState.NoTarget;
        StartGame();

    }

    private void Reset()
    {
        EnemyManager.Instance.Reset();
        PowerupManager.Instance.StopPowerUpSpawn();
        HudScreen.instance.SetLevel(1);

        gameState = EGameState.NoTarget;
    }

    private void RemoveEnemies()
    {
        if (this.OnStopSpawnEnemies != null)
        {
            this.OnStopSpawnEnemies();
        }
    }

    /// <summary>
    /// Gets the currency target world position.
    /// </summary>
    /// <returns>The curency hud world position.</returns>
    public Vector3 GetCurencyTargetPosition()
    {
        return HudScreen.instance.CurencyHudTransform.position;
    }

    protected override void Initialize()
    {

    }

    /// <summary>
    /// The state starts at NotStarted, and voice loading for the current level begins alongside the
    /// UI wait.
    /// </summary>
    void Start()
    {
        this.gameState = EGameState.NotStarted;
        StartCoroutine(WaitInit());

        StartCoroutine(LoadLevelVoices(Manager<GameManager>.Instance.CurrentLevel));

        this.curencyWon = 0;
        this.hasRestart = false;
    }

    /// <summary>
    /// Coroutines are stopped before the voices are unloaded, so none reads an unloaded cache
    /// entry.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.StopAllCoroutines();
        DestroyVoices();
    }

    private void DestroyVoices()
    {
        // Keys are copied first because the loop writes back into the dictionary while it runs.
        List<AssetPath> voiceList = new List<AssetPath>(this.playedVoices.Keys);
        for (int i = 0; i < voiceList.Count; i++)
        {
            this.playedVoices[voiceList[i]].Unload();
            this.playedVoices[voiceList[i]] = null;
        }
        this.playedVoices.Clear();

        preloadedVoices.Clear();
    }

    /// <summary>
    /// Volley bonus added by AddPoints; it grows by 10 per call until ResetVolley.
    /// </summary>
    int sameVolley = 10;

    /// <summary>
    /// Minus 10 means idle. StartCountDown sets 4, and Update counts it down.
    /// </summary>
    float countDownTimer = -10;

    public void StartCountDown()
    {
        countDownTimer = 4;
    }

    public void UpdateCountDown()
    {
        countDownTimer -= Time.deltaTime;
    }

    // Update is called once per frame
    void Update()
    {
        // Runs in this order each frame: cheat key, endless countdown, tutorial reminders,
        // level-10 targeting timer.
        CheatsCheck();

        // Counting from 4 to just below -1 takes about 5 s; the next frame sets the idle value,
        // hides the level banner and starts play once.
        if (countDownTimer > -1)
        {
            UpdateCountDown();
        }
        else if (countDownTimer > -10)
        {
            countDownTimer = -10;
            HudScreen.instance.levelContainer.SetActive(false);
            StartingGame();
        }

        if (needToRaiseWeapon)
        {
            time += Time.deltaTime;
            // Until the reminder interval passes, this return ends Update for the frame, so the
            // shield check and MegatronTargetTimer don't run in that frame.
            if (time < needToRaiseWeaponTime)
            {
                return;
            }
            time = 0;
            StartCoroutine(PlayQuote(opTutorialRaiseGauntletPath, lookGauntletFire, VoicePriority.Highest));
        }
        if (needToActivateShield)
        {
            time += Time.deltaTime;
            if (time < needToActivateShieldTime)
            {
                return;
            }
            time = 0;
            StartCoroutine(PlayVoice(opTutorialActivateShielPath, VoicePriority.Highest));
        }

        MegatronTargetTimer();
        
    }

    private void CheatsCheck()
    {

        // The R key ends the level at once with the success screen, skipping LevelDone and its
        // voices.
        if (Input.GetKeyDown(KeyCode.R))
        {
            this.RemoveEnemies();
            PowerupManager.Instance.StopPowerUpSpawn();
            InGameUI.instance.ShowResultScreen(true);
        }
    }

    private void MegatronTargetTimer()
    {
        if (this.gameState != EGameState.GameOver)
        {
            // Counts down only while the destroy quote is unheard and the timer is armed; reaching
            // zero plays it as if the player had targeted.
            if (!destroyMegatronHeard && megatronNotTargetedTimer > 0)
            {
                megatronNotTargetedTimer -= Time.deltaTime;
                if (megatronNotTargetedTimer <= 0)
                {
                    megatronNotTargetedTimer = 0;
                    MegatronFirstTimeTarget();
                }
            }
        }
    }

    /// <summary>
    /// Opens the gauntlet scan and enables the hand listener; used at first start and by
    /// RestartScan.
    /// </summary>
    private void StartScanGauntlet()
    {
        InGameUI.instance.ShowScanGauntlet();
        this.GameState = EGameState.ScanSetupGauntlet;
        HandMapTargetListener.instance.canUseHand = true;
    }

    /// <summary>
    /// Waits for the in-game UI to exist before subscribing to its ready event; in stereo mode it
    /// also starts the intro screen.
    /// </summary>
    IEnumerator WaitInit()
    {
        while (InGameUI.instance == null)
        {
            yield return null;
        }
        InGameUI.instance.OnInGameUIready += this.GameUIready;
        if (Manager<GameManager>.Instance.IsStereoSelected)
        {
            StartCoroutine(InGameUI.instance.LoadGameIntroductionGame(false, false));
            yield return Yielders.WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Unsubscribes itself so the startup sequence runs once, and hides the reticle until StartGame
    /// shows it.
    /// </summary>
    private void GameUIready()
    {
        if (this.reticle.activeSelf)
        {
            this.reticle.SetActive(false);
        }
        InGameUI.instance.OnInGameUIready -= this.GameUIready;
        StartCoroutine(this.WaitToStart());
    }

    /// <summary>
    /// Waits for the setup HUD before telling the game manager the session is starting and opening
    /// the gauntlet scan.
    /// </summary>
    private IEnumerator WaitToStart()
    {
        while (!InGameUI.instance.IsSetupHudReady)
        {
            yield return null;
        }

        Manager<GameManager>.Instance.GameStarting();
        this.StartScanGauntlet();
    }

    /// <summary>
    /// After 2 s the marker scan opens, or simulation mode skips it and starts directly.
    /// </summary>
    private IEnumerator GauntletFoundWait()
    {
        Manager<GameManager>.Instance.SendTimeBetweenScansAnalytics();
        yield return Yielders.WaitForSeconds(2f);
        this.GameState = EGameState.ScanSetupMarker;
        if (Manager<GameManager>.Instance.IsSimulationMode)
        {
            EnterSimulation();
        }
        else
        {
            InGameUI.instance.ShowScanMarker();
        }
    }

    /// <summary>
    /// Sets simulation mode, so FoundMarker stops counting and GauntletFoundWait takes this path.
    /// </summary>
    public void EnterSimulation()
    {

        Manager<GameManager>.Instance.IsSimulationMode = true;
        ZapparManager.Instance.transform.rotation = Quaternion.identity;
        ZapparManager.Instance.gameObject.GetComponent<CameraControl>().enabled = true;
        ZapparManager.Instance.gameObject.GetComponent<CameraControl>().ResetValue();

        StartCoroutine(WaitSimulation());
    }

    /// <summary>
    /// Hides the bases about 1 s in, then calls DetectionDone 1 s later, as a real scan would.
    /// </summary>
    private IEnumerator WaitSimulation()
    {
        yield return Yielders.WaitForSeconds(1f);

        if (Manager<GameManager>.Instance.IsSimulationMode)
        {
            var bases = FindObjectsOfType<BaseMapTargetListener>();
            foreach (BaseMapTargetListener @base in bases)
            {
                @base.InvisibleBase();
            }
        }

        yield return Yielders.WaitForSeconds(1f);

        DetectionDone();

    }

    private void OnPlayerDeath()
    {
        TriggerGameOver();
    }

    /// <summary>
    /// Plays the level-end voices in turn, each after the previous voice finishes, then shows the
    /// result screen and the missionComplete sound.
    /// </summary>
    private IEnumerator FinishingLevelVoices(int level)
    {
        yield return Yielders.WaitForSeconds(1f);

        if (!onMissionCompleteVoiceOver[level].IsNullOrEmpty())
        {
            yield return StartCoroutine(PlayVoiceWhenOtherAreFinished(onMissionCompleteVoiceOver[level], VoicePriority.Highest));
        }

        if (level == 10)
        {
            if (!opLevelProgressionFinishingPaths[8].IsNullOrEmpty() && Manager<GameManager>.Instance.IsVoiceOverEnabled)
            {
                yield return StartCoroutine(PlayVoiceWhenOtherAreFinished(opLevelProgressionFinishingPaths[8], VoicePriority.Highest));
            }

            if (!opLevelProgressionFinishingPaths[9].IsNullOrEmpty() && Manager<GameManager>.Instance.IsVoiceOverEnabled)
            {
                yield return StartCoroutine(PlayVoiceWhenOtherAreFinished(opLevelProgressionFinishingPaths[9], VoicePriority.Highest));
            }

            if (!opLevelProgressionFinishingPaths[10].IsNullOrEmpty())
            {
                yield return StartCoroutine(PlayQuote(opLevelProgressionFinishingPaths[10], endlessModeUnlocked, VoicePriority.Highest));
            }

            if (!opLevelProgressionFinishingPaths[11].IsNullOrEmpty())
            {
                var textCongratulation = Manager<GameManager>.Instance.GetDifficulty == GameManager.Difficulty.MEDIUM ? mediumUnlocked : hardUnlocked;
                yield return StartCoroutine(PlayQuote(opLevelProgressionFinishingPaths[11], textCongratulation, VoicePriority.Highest));
            }

            // Waits until the last closing voice ends before showing the results.
            bool checkPlaying = true;
            while (checkPlaying)
            {
                if (currentAudioItem != null)
                {
                    checkPlaying = currentAudioItem.audio.isPlaying;
                }
                else
                {
                    checkPlaying = false;
                }
                yield return null;
            }
        }
        else if (level >= 2)
        {
            var idStoryMoment = level - 2;
            if (!opLevelProgressionFinishingPaths[idStoryMoment].IsNullOrEmpty() && Manager<GameManager>.Instance.IsVoiceOverEnabled)
            {
                yield return StartCoroutine(PlayVoice(opLevelProgressionFinishingPaths[idStoryMoment], VoicePriority.Highest));
                yield return Yielders.WaitForSeconds(playedVoices[opLevelProgressionFinishingPaths[idStoryMoment]].Asset.subItems[0].audioClip.length);
            }
        }

        StartCoroutine(ShowResultScreen(true));


        if (missionComplete != null)
        {
            AudioManager.Play(missionComplete);
        }
    }

    void EndLevelWithPortals()
    {
        EndLevelWithPortals(false);
    }

    /// <summary>
    /// A call with byPortal true completes level 9 once no enemy points remain, or level 8 after
    /// its waves are done. The wave-done call (false) completes level 8 at once when no enemy
    /// points remain, or else sets lastWaveDone.
    /// </summary>
    public void EndLevelWithPortals(bool byPortal)
    {
        if (byPortal)
        {
            if (Manager<GameManager>.Instance.CurrentLevel == 9
                && Manager<BaseManager>.Instance.ActiveEnemyPoints.Count == 0)
            {
                GameWon();
            }
            else if (lastWaveDone
                        && Manager<BaseManager>.Instance.ActiveEnemyPoints.Count == 0)
            {
                GameWon();
            }
        }
        else
        {
            if (Manager<GameManager>.Instance.CurrentLevel == 8)
            {
                if (Manager<BaseManager>.Instance.ActiveEnemyPoints.Count == 0)
                {
                    GameWon();
                }
                else
                {
                    lastWaveDone = true;
                }
            }
        }



    }

    /// <summary>
    /// canLevelDone makes this run once per start. The current level is read before
    /// GameManager.LevelDone for the closing voices, and after it for the voices loaded next.
    /// </summary>
    void LevelDone()
    {
        if (!canLevelDone)
            return;

        canLevelDone = false;
        HandMapTargetListener.instance.canLockOn = false;

        StartCoroutine(FinishingLevelVoices(Manager<GameManager>.Instance.CurrentLevel));

        RemoveEnemies();
        PowerupManager.Instance.StopPowerUpSpawn();
        FixArmorPowerUp.TotalSpawn = 0;
        HudScreen.instance.LevelDone();
        EnemyManager.Instance.ResetEnemyKills();
        Manager<GameManager>.Instance.LevelDone();
        StartCoroutine(LoadLevelVoices(Manager<GameManager>.Instance.CurrentLevel));
    }

    bool portalDestroy;
    /// <summary>
    /// Set when level 8's waves finish while enemy points remain; a later portal call then
    /// completes the level.
    /// </summary>
    bool lastWaveDone;

    /// <summary>
    /// Delays the result screen by 1 s after the closing voices.
    /// </summary>
    private IEnumerator ShowResultScreen(bool isComplete)
    {
        yield return Yielders.WaitForSeconds(1f);
        InGameUI.instance.ShowResultScreen(isComplete);
    }
}
