/*
 * Keeps the scene's live enemies and in-flight projectiles, runs wave spawning through an
 * IEnemyWaveSpawner started as a coroutine, and raises difficulty on timers. Enemies and
 * projectiles report in through EnemySpawned, EnemyDestroyed and ProjectileLaunched, and
 * ProjectileDestroyed returns projectiles to the pool. StartLevelSpawn runs PlayLevel, which picks
 * the wave id, creates the spawner, may hook OnWaveDone for voice lines, waits for the spawner and
 * then raises OnLevelWavesDone, or restarts itself in endless mode. Update raises the level
 * counter in endless mode and on level 10. Reset in endless mode reads the spawner's current
 * chunk, so a spawner must exist before it is called.
 */
using Audio;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Enemy;
using EndlessTimedEnemyWaveChunk = HeroVisionCore.Engine.Enemy.EnemyWaveChunk;
using HeroVisionCore.Engine.Manager;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Managers;

public class EnemyManager : AbstractScopedManager<EnemyManager>
{
	/// <summary>
	/// Wave ids used by Initialize and Reset (ftueWaveId when the level is 0) and by the tutorial
	/// and FTUE spawn methods.
	/// </summary>
	[SerializeField] private EnemyWaveId ftueWaveId;
	[SerializeField] private EnemyWaveId tutorial1WaveId;
	[SerializeField] private EnemyWaveId tutorial2WaveId;
	/// <summary>
	/// SpawnPosition picks from this list, so it needs at least one entry.
	/// </summary>
	[SerializeField] private List<Waypoint> spawnpoints = null;
	[SerializeField] private Waypoint midPoint = null;
	[SerializeField] private Waypoint topPoint = null;
	[SerializeField] private Waypoint playerAttackPoint = null;
	[SerializeField] private float globalDamageMultiplier = 0f;
	[SerializeField] private AudioItem projectileWarningSound;
	[SerializeField] AssetPath opEnemyDestroyedPath = null;
	[SerializeField] AssetPath opNewWavePath = null;
	private readonly List<Enemy> enemies = new List<Enemy>();
	/// <summary>
	/// Projectiles launched with a warning; while this list has entries the warning sound keeps
	/// playing.
	/// </summary>
	private readonly List<Projectile> projectiles = new List<Projectile>();
	/// <summary>
	/// Projectiles launched without a warning, kept only so cleanup can return them to the pool.
	/// </summary>
	private readonly List<Projectile> projectilesBase = new List<Projectile>();
	/// <summary>
	/// One sound handle shared by all warned projectiles; it is non-null while the sound is
	/// playing.
	/// </summary>
	private AudioObject warningSoundPlaying;
	private bool canAttackPlayer;

	private IEnemyWaveSpawner enemySpawner;
	private Coroutine spawningCoroutine;
	private Coroutine playLevelCoroutine;

	private EnemyWaveId currentWaveId;
	private bool simulationFinal;

	/// <summary>
	/// Shader property ids cached in Start, so callers skip the string lookup each time.
	/// </summary>
	private int propertyBlockIsCharging;
	private int propertyBlockIsFiring;

	/// <summary>
	/// currentNumberOfWave counts OnWaveDone calls. PlayLevel captures totalNumberOfWave and
	/// levelNumber when it installs the voice hook.
	/// </summary>
	private int currentLevel, totalNumberOfWave, currentNumberOfWave, levelNumber;
	/// <summary>
	/// True while OnWaveDone is subscribed to the current spawner, so Reset and OnDestroy know to
	/// unsubscribe it.
	/// </summary>
	private bool needToRemoveEvent;
	public event GenericEventHandler OnLevelWavesDone = null;

	/// <summary>
	/// The setter pushes the flag to every live enemy, and EnemySpawned applies a true value to
	/// enemies that arrive later.
	/// </summary>
	public bool IsEnergon
	{
		get => isEnergon;
		set
		{
			foreach (var enemy in enemies)
			{
				enemy.IsEnergon = value;
			}
			isEnergon = value;
		}
	}

	public int EnemysKillThisLevel => enemysKillThisLevel;

	public void addEnemyKill()
	{
		enemysKillThisLevel++;
	}

	public void ResetEnemyKills()
	{
		enemysKillThisLevel = 0;
	}

	public bool IsAllSpark
	{
		get => isAllSpark;
		set
		{
			foreach (var enemy in enemies)
			{
				enemy.IsAllSpark = value;
			}
			isAllSpark = value;
		}
	}
	public int PropertyBlockIsCharging => propertyBlockIsCharging;
	public int PropertyBlockIsFiring => propertyBlockIsFiring;

	/// <summary>
	/// Step counter for escalation. StartLevelSpawn sets it to 0 and Update advances it; endless
	/// mode stops at 13, and level 10 stops when it equals 3.
	/// </summary>
	public int level = 0;
	private int enemysKillThisLevel = 0;
	/// <summary>
	/// The chunk last seen by EnemySpawned; when it changes, the new-wave voice plays.
	/// </summary>
	private BaseEnemyWaveChunk currentChunk;
	
	public bool CanAttackPlayer
	{
		get => this.canAttackPlayer;
		set => this.canAttackPlayer = value;
	}

	public Waypoint MidPoint => midPoint;
	public Waypoint TopPoint => topPoint;
	public Waypoint PlayerAttackPoint => playerAttackPoint;
	public List<Enemy> Enemies => this.enemies;
	
	public float GlobalDamageMultiplier => globalDamageMultiplier;

	private bool isAllSpark;
	private bool isEnergon;
	
	int totalToControl;

	public void RemoveUnlockedTarget(LockInfo target)
	{
		Targeting.Instance.UnlockTarget(target);
	}

	/// <summary>
	/// Empties the target locks first, then destroys each non-null enemy object and empties the
	/// list.
	/// </summary>
	public void DestroyAllEnemies()
	{
		if (Targeting.Instance != null)
		{
			Targeting.Instance.EmptyLockedTarget();
		}

		for (int i = 0; i < enemies.Count; i++)
		{
			if (this.enemies[i] != null)
			{
				Destroy(this.enemies[i].gameObject);
			}

			this.enemies[i] = null;
		}

		this.enemies.Clear();
	}

	/// <summary>
	/// Returns both kinds of projectile to the pool, skipping null entries or a missing pooler,
	/// stops the warning sound and clears both lists.
	/// </summary>
	public void DestroyAllProjectiles()
	{
		if (this.projectiles != null)
		{
			for (int i = 0; i < projectiles.Count; i++)
			{
				if (this.projectiles[i] != null && ObjectPooler.Instance != null)
				{
					ObjectPooler.Instance.ReturnItem(this.projectiles[i].gameObject);
				}
			}
			this.projectiles.Clear();
		}

		if (this.warningSoundPlaying != null)
		{
			this.warningSoundPlaying.Stop();
			this.warningSoundPlaying = null;
		}

		if (this.projectilesBase != null)
		{
			for (int i = 0; i < projectilesBase.Count; i++)
			{
				if (this.projectilesBase[i] != null && ObjectPooler.Instance != null)
				{
					ObjectPooler.Instance.ReturnItem(this.projectilesBase[i].gameObject);
				}
			}
			this.projectilesBase.Clear();
		}
	}

	/// <summary>
	/// In endless mode this puts the chunk back at the baseline that LevelUpEndless raises from: 3
	/// concurrent enemies, max level 1, no point or damage bonus, speed off. The level counter
	/// itself is reset only by StartLevelSpawn.
	/// </summary>
	public void Reset()
	{
		this.canAttackPlayer = false;

		if (Manager<GameManager>.Instance.IsEndlessMode == true)
		{
			var endlessChunk = this.enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk;
			endlessChunk.SetMaxConcurentEnemies(3);
			endlessChunk.SetMaxLevel(1);
			endlessChunk.Point(0);
			endlessChunk.Damage(0);
			endlessChunk.Speed(false);
		}
		else
		{
			this.currentLevel = Manager<GameManager>.Instance.CurrentLevel;

			// Example: level 0 gives the FTUE wave and level 3 gives wave order 4. PlayLevel then
			// passes this id through GetNextWave outside endless mode.
			this.currentWaveId = this.currentLevel == 0 ? ftueWaveId : HeroCore.EnemyModule.GetEnemyWaveIdByOrder(this.currentLevel + 1);

			if (needToRemoveEvent)
				enemySpawner.OnWaveDone -= OnWaveDone;
		}
		ResetEnemyKills();
	}
	
	public void EnemySpawned(Enemy enemy)
	{
		this.enemies.Add(enemy);
		
		if(IsAllSpark) {
			enemy.IsAllSpark = true;
		}
		if(IsEnergon) {
			enemy.IsEnergon = true;
		}

		// Compares chunk references, so only the first spawn of each new chunk plays the new-wave
		// voice.
		if(enemySpawner != null && currentChunk != enemySpawner.CurrentChunk) {
			currentChunk = enemySpawner.CurrentChunk;
			if(!opNewWavePath.IsNullOrEmpty()) {
				StartCoroutine(GameplayManager.Instance.PlayVoice(opNewWavePath, 8));
			}
		}
	}
	   
	public void EnemyDestroyed(Enemy enemy)
	{
		this.enemies.Remove(enemy);
		// An int Random.Range(0, 100) gives 0 to 99, so rnd < 2 plays the voice about 2 times in
		// 100.
		int rnd = Random.Range(0, 100);
		if(rnd < 2 && !opEnemyDestroyedPath.IsNullOrEmpty()) {
			StartCoroutine(GameplayManager.Instance.PlayVoice(opEnemyDestroyedPath, 9));
		}
		// A value of -1 means no count is running; StartCount sets it to 0.
		if (countForToken > -1)
		{
			countForToken++;
		}

	}

	/// <summary>
	/// Every projectile is subscribed so ProjectileDestroyed can pool it. A warned projectile
	/// starts the sound only if none is playing, so overlapping warnings share one sound.
	/// </summary>
	public void ProjectileLaunched(Projectile projectile, bool playWarning)
	{
		projectile.OnProjectileDestroy += ProjectileDestroyed;
		if (playWarning)
		{
			this.projectiles.Add(projectile);

			if (warningSoundPlaying == null)
			{
				this.warningSoundPlaying = HeroAudioManager.Instance.Play(this.projectileWarningSound, true);
			}
		}
		else
		{
			this.projectilesBase.Add(projectile);
		}
	}
	public Vector3 SpawnPosition()
	{
		int i = Random.Range(0, spawnpoints.Count);
		return this.spawnpoints[i].RandomizedPosition;
	}

	public void SpawnTutorial1Wave()
	{
		this.currentWaveId = this.tutorial1WaveId;
		spawningCoroutine = StartCoroutine(PlayTutorialWave());
	}

	public void SpawnTutorial2Wave()
	{
		// Unlike the first tutorial wave, this one lets enemies attack the player.
		this.CanAttackPlayer = true;
		this.currentWaveId = this.tutorial2WaveId;

			this.spawningCoroutine = this.StartCoroutine(PlayTutorialWave());
	}

	/// <summary>
	/// Starts the spawner directly rather than through PlayTutorialWave, so OnLevelWavesDone is not
	/// raised and currentChunk is not set first.
	/// </summary>
	public void SpawnFTUEEnemy()
	{
		this.currentWaveId = this.ftueWaveId;
		this.enemySpawner = HeroCore.EnemyModule.CreateEnemySpawner(this.currentWaveId);
		this.spawningCoroutine = StartCoroutine(this.enemySpawner);
	}

	public void StartLevelSpawn()
	{
		// Setting 0 starts the Update timers, which only count while the value is above -1.
		timeSpentInEndless = 0f;
		level = 0;

		playLevelCoroutine = StartCoroutine(PlayLevel());
	}

	/// <summary>
	/// On level 10 outside endless mode the spawner is left alone, matching PlayLevel, which only
	/// spawns there when simulationFinal is set.
	/// </summary>
	public void StopLevelSpawn()
	{
		GameplayManager.Instance.OnStopSpawnEnemies -= RemoveEnemies;
		
		if (this.playLevelCoroutine != null)
		{
			this.StopCoroutine(this.playLevelCoroutine);
		}

		if (Manager<GameManager>.Instance.IsEndlessMode || Manager<GameManager>.Instance.CurrentLevel != 10)
		{
			enemySpawner.RemoveAllSpawned();
			if (this.spawningCoroutine != null)
			{
				this.StopCoroutine(this.spawningCoroutine);
			}
		}
	}

	public void PauseTween(bool isPaused)
	{
		for (int i = 0; i < this.enemies.Count; i++)
		{
			this.enemies[i].PauseTween(isPaused);
		}
	}


	private void Start()
	{
		this.propertyBlockIsCharging = Shader.PropertyToID("isCharging");
		this.propertyBlockIsFiring = Shader.PropertyToID("isFiring");
	}

	/// <summary>
	/// -1 keeps the timers idle until StartLevelSpawn sets it to 0.
	/// </summary>
	float timeSpentInEndless = -1;
	private void Update()
	{
		// Every 30 seconds, each enemy point with a PortalPoint child gets ChangeChance and adds
		// one to level. For example, two portals add 2 per tick.
		if (Manager<GameManager>.Instance.CurrentLevel == 10 && !Manager<GameManager>.Instance.IsEndlessMode)
		{
			if(timeSpentInEndless > -1)
				timeSpentInEndless += Time.deltaTime;
			if (timeSpentInEndless > 30)
			{
				if (level == 3) return;

				foreach (var item in Manager<BaseManager>.Instance.EnemyPoints)
				{
					var portal = item.GetComponentInChildren<PortalPoint>();
					if (portal != null)
					{
						level++;
						portal.ChangeChance();
					}
				}
				timeSpentInEndless = 0;
			}
		}
		else if(Manager<GameManager>.Instance.IsEndlessMode)
		{
			if (timeSpentInEndless > -1)
				timeSpentInEndless += Time.deltaTime;
			// Every 10 seconds one LevelUpEndless step runs. After twelve steps the next tick
			// makes level 13, which has no case, and later ticks return early.
			if (timeSpentInEndless > 10)
			{
				if (level == 13) return;
				LevelUpEndless();
				timeSpentInEndless = 0;
			}
		}
	}

	/// <summary>
	/// Escalation schedule: more concurrent enemies, then higher max level, then point and damage
	/// bonuses, then speed at step 12. Step 3 changes nothing, and each cast expects the endless
	/// chunk type.
	/// </summary>
	private void LevelUpEndless()
	{
		level++;
		switch (level)
		{
			case 1:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).SetMaxConcurentEnemies(4);
				break;
			case 2:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).SetMaxLevel(2);
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).SetMaxConcurentEnemies(5);
				break;
			case 3:
				break;
			case 4:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).SetMaxConcurentEnemies(6);
				break;
			case 5:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).SetMaxLevel(3);
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).SetMaxConcurentEnemies(7);
				break;
			case 6:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).Point(5);
				break;
			case 7:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).Damage(1);
				break;
			case 8:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).Point(10);
				break;
			case 9:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).Damage(2);
				break;
			case 10:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).Point(15);
				break;
			case 11:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).Damage(3);
				break;
			case 12:
				(enemySpawner.CurrentChunk as EndlessTimedEnemyWaveChunk).Speed(true);
				break;
		}
	}

	/// <summary>
	/// Reused buffer of indices into enemies, so each call does not allocate a new list.
	/// </summary>
	private readonly List<int> possibleTargets = new List<int>();

	/// <summary>
	/// Picks uniformly among all enemies other than the attacker, and returns null when there are
	/// none.
	/// </summary>
	public Enemy GetOtherEnemyTarget(Enemy attacker)
	{
		this.possibleTargets.Clear();
		for (int i = 0; i < this.enemies.Count; i++)
		{
			if (this.enemies[i] != attacker)
			{
				this.possibleTargets.Add(i);
			}
		}

		if (this.possibleTargets.Count == 0)
		{
			return null;
		}

		int randomIndex = Random.Range(0, this.possibleTargets.Count);
		return this.enemies[this.possibleTargets[randomIndex]];
	}

	protected override void Initialize()
	{
		if (Manager<GameManager>.Instance.IsEndlessMode == true)
		{
			this.currentLevel = 10;//entrar con el numero de este nivel.
			// Endless mode always uses wave order 12.
			currentWaveId = HeroCore.EnemyModule.GetEnemyWaveIdByOrder(12);
		}
		else
		{
			this.currentLevel = Manager<GameManager>.Instance.CurrentLevel;
			this.currentWaveId = this.currentLevel == 0 ? ftueWaveId : HeroCore.EnemyModule.GetEnemyWaveIdByOrder(this.currentLevel + 1);
		}
	}

	/// <summary>
	/// Forces level 9, which gives wave order 10. simulationFinal lets PlayLevel spawn even while
	/// CurrentLevel is 10.
	/// </summary>
	public void ChangeWave()
	{
		this.currentLevel = 9;
		simulationFinal = true;
		this.currentWaveId = this.currentLevel == 0 ? ftueWaveId : HeroCore.EnemyModule.GetEnemyWaveIdByOrder(this.currentLevel + 1);
	}

	/// <summary>
	/// Stops the sound and unhooks the spawner before clearing enemies and projectiles.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (this.warningSoundPlaying != null)
		{
			this.warningSoundPlaying.Stop();
		}
		
		if(needToRemoveEvent)
			enemySpawner.OnWaveDone -= OnWaveDone;

		this.DestroyAllEnemies();
		this.DestroyAllProjectiles();
	}

	/// <summary>
	/// Removes the projectile from whichever list holds it. The warning stops once no warned
	/// projectile remains, even if unwarned ones are still flying.
	/// </summary>
	private void ProjectileDestroyed(Projectile projectile)
	{
		projectile.OnProjectileDestroy -= ProjectileDestroyed;
		ObjectPooler.Instance.ReturnItem(projectile.gameObject);

		if (this.projectiles.Contains(projectile))
		{
			this.projectiles.Remove(projectile);
		}
		else if(this.projectilesBase.Contains(projectile))
		{
			this.projectilesBase.Remove(projectile);
		}

		bool removeSound = this.projectiles.Count == 0 && this.warningSoundPlaying != null;
		if (removeSound)
		{
			this.warningSoundPlaying.Stop();
			this.warningSoundPlaying = null;
		}
	}

	private IEnumerator PlayTutorialWave()
	{
		enemySpawner = HeroCore.EnemyModule.CreateEnemySpawner(currentWaveId);
		spawningCoroutine = this.StartCoroutine(this.enemySpawner);
		// Recording the chunk before any spawn means the first tutorial chunk does not trigger the
		// new-wave voice in EnemySpawned.
		currentChunk = enemySpawner.CurrentChunk;
		// Yielding the Coroutine waits until the spawner enumerator finishes.
		yield return spawningCoroutine;

		if (this.OnLevelWavesDone != null)
		{
			this.OnLevelWavesDone();
		}
	}

	IEnumerator PlayLevel()
	{
		canAttackPlayer = true;
		
		GameplayManager.Instance.OnStopSpawnEnemies += RemoveEnemies;

		// Spawning is skipped on level 10 outside endless mode unless ChangeWave set
		// simulationFinal.
		if (Manager<GameManager>.Instance.IsEndlessMode || Manager<GameManager>.Instance.CurrentLevel != 10 || simulationFinal)
		{
			// In endless mode the id from Initialize is used unchanged.
			if (Manager<GameManager>.Instance.IsEndlessMode == false) 
			this.currentWaveId = HeroCore.EnemyModule.GetNextWave(this.currentWaveId);

			this.enemySpawner = HeroCore.EnemyModule.CreateEnemySpawner(this.currentWaveId, Manager<GameManager>.Instance.IsEndlessMode, false);
			// The voice hook is installed only outside endless mode, and only if the level has at
			// least one of the three clips, looked up by CurrentLevel.
			if(!GameplayManager.Instance.beforeWave2VO[Manager<GameManager>.Instance.CurrentLevel].IsNullOrEmpty()
				|| !GameplayManager.Instance.beforeWave3VO[Manager<GameManager>.Instance.CurrentLevel].IsNullOrEmpty() 
				|| !GameplayManager.Instance.tauntBeforeLastWaveSound[Manager<GameManager>.Instance.CurrentLevel].IsNullOrEmpty()) 
			{
				if(!Manager<GameManager>.Instance.IsEndlessMode)
				{
					this.enemySpawner.OnWaveDone += OnWaveDone;
					needToRemoveEvent = true;
					levelNumber = Manager<GameManager>.Instance.CurrentLevel;
					totalNumberOfWave = this.enemySpawner.NumberOfWave;
					currentNumberOfWave = 0;
				}
			}
			this.spawningCoroutine = this.StartCoroutine(this.enemySpawner);
			yield return this.spawningCoroutine;//espera a que termine los waves
			GameplayManager.Instance.OnStopSpawnEnemies -= RemoveEnemies;
			// With no listener nothing follows, even in endless mode, where a listener causes a
			// restart instead.
			if (this.OnLevelWavesDone != null)
			{
				if(Manager<GameManager>.Instance.IsEndlessMode)
				{
					Debug.LogError("Restart play level in endless mode<");
					this.playLevelCoroutine = StartCoroutine(this.PlayLevel());
				}
				else
					this.OnLevelWavesDone();//termina Level
			}
		}
	}
	
	/// <summary>
	/// The wave-2 and wave-3 checks come first. For example, with totalNumberOfWave 3 and a wave-3
	/// clip, that clip plays, the taunt is skipped and the handler stays subscribed. The checks use
	/// CurrentLevel while the clips are indexed by levelNumber.
	/// </summary>
	private void OnWaveDone()
	{
		currentNumberOfWave++;
		if(currentNumberOfWave == 2 && !GameplayManager.Instance.beforeWave2VO[Manager<GameManager>.Instance.CurrentLevel].IsNullOrEmpty()) {
			StartCoroutine(GameplayManager.Instance.PlayVoiceWhenOtherAreFinished(GameplayManager.Instance.beforeWave2VO[levelNumber], VoicePriority.Highest));
		}
		else if (currentNumberOfWave == 3 && !GameplayManager.Instance.beforeWave3VO[Manager<GameManager>.Instance.CurrentLevel].IsNullOrEmpty()) {
			StartCoroutine(GameplayManager.Instance.PlayVoiceWhenOtherAreFinished(GameplayManager.Instance.beforeWave3VO[levelNumber], VoicePriority.Highest));
		}
		else if (currentNumberOfWave == totalNumberOfWave && !GameplayManager.Instance.tauntBeforeLastWaveSound[Manager<GameManager>.Instance.CurrentLevel].IsNullOrEmpty()) {
			StartCoroutine(GameplayManager.Instance.PlayVoiceWhenOtherAreFinished(GameplayManager.Instance.tauntBeforeLastWaveSound[levelNumber], VoicePriority.Highest, () => {
				((BumblebeeHud)HudScreen.instance).ShowGeneral(GameplayManager.Instance.LevelGeneral(Manager<GameManager>.Instance.CurrentLevel));
			}, () => {
				((BumblebeeHud)HudScreen.instance).HideTransformersPanel();
			}));
			// Unsubscribes after the final taunt and clears the flag, so Reset and OnDestroy do
			// not unsubscribe again.
			this.enemySpawner.OnWaveDone -= OnWaveDone;
			needToRemoveEvent = false;
		}
	}

	/// <summary>
	/// Projectiles go first, then spawning stops, so no coroutine adds enemies after the enemy list
	/// is cleared.
	/// </summary>
	public void RemoveEnemies()
	{
		DestroyAllProjectiles();
		StopLevelSpawn();
		DestroyAllEnemies();
	}

	int countForToken = -1;
	public void StartCount()
	{
		countForToken = 0;
	}

	/// <summary>
	/// Returns the destroyed-enemy count since StartCount, or -1 if no count was running, and stops
	/// counting.
	/// </summary>
	public int StopCount()
	{
		int toReturn = countForToken;
		countForToken = -1;
		return toReturn;
	}

	public void ReactivateCollider()
	{
		for (int i = 0; i < this.enemies.Count; i++)
		{
			this.enemies[i].ShowCollider(true);
		}
	}

	/// <summary>
	/// Hides colliders only on tagged enemies, while ReactivateCollider shows them on all enemies.
	/// </summary>
	public void DesactivateCollider()
	{
		for (int i = 0; i < this.enemies.Count; i++)
		{
			if(this.enemies[i].GetLockInfo().isTagged)
				this.enemies[i].ShowCollider(false);
		}
	}
}
