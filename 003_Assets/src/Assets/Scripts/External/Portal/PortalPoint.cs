/*
 * Runs a portal's enemy wave on levels 8, 9 and 10. On Start it subscribes to the parent Base's
 * OnHit and the gameplay stop-spawn event, takes the next shared portal index, and picks a wave
 * order from the current level and that index. It then points the portal positioners of one of
 * three enemy template trios at its own transform and starts StartPortalWave, which creates and
 * runs the spawner. StopSpawn, reached from the stop-spawn event or OnDestroy, unsubscribes,
 * clears enemies and projectiles, disables the collider and stops both coroutines.
 */
using UnityEngine;
using System.Collections;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Enemy;
using HeroVisionCore.Engine.Manager;

public class PortalPoint : MonoBehaviour 
{
	#region Serialized attributes


	[SerializeField]
	EnemyId portalEasy = default;
	[SerializeField]
	EnemyId portalMedium = default;
	[SerializeField]
	EnemyId portalHard = default;

	[SerializeField]
	EnemyId levelPortalEasy = default;
	[SerializeField]
	EnemyId levelPortalMedium = default;
	[SerializeField]
	EnemyId levelPortalHard = default;

	[SerializeField]
	EnemyId levelPortalEasy2 = default;
	[SerializeField]
	EnemyId levelPortalMedium2 = default;
	[SerializeField]
	EnemyId levelPortalHard2 = default;

	[SerializeField]
	AssetPath opThanosPortalDestroyedPath = null;

	[SerializeField]
	new Collider collider = null;


	#endregion	//Serialized attributes



	IEnemyWaveSpawner enemySpawner;
	EnemyWaveId currentWaveId;
	Coroutine spawningCoroutine = null, levelCoroutine = null;

	/// <summary>
	/// Shared by every PortalPoint: each Start increments it, so after ResetPortalId the first
	/// portal to start gets index 0, the next 1, and so on.
	/// </summary>
	static int portalId = -1;
	int currentId = -1;

	/// <summary>
	/// Counts ChangeChance calls; only values 1 to 3 change the spawner.
	/// </summary>
	int level = 0;


	#region Public Methods
	public static void ResetPortalId() {
		portalId = -1;
	}

	public void ShowCollider(bool value)
	{
		collider.enabled = value;
	}

	public void PlayMegatronPortalDestroyed() {
		if (GameplayManager.Instance != null 
			&& !opThanosPortalDestroyedPath.IsNullOrEmpty())
		{
			StartCoroutine(GameplayManager.Instance.PlayVoice(opThanosPortalDestroyedPath, 5));
		}
	}
		

	/// <summary>
	/// Needs enemySpawner set by StartPortalWave first. Each call lowers the chunk's first chance
	/// by 0.1, from 0.4 on the first call to 0.2 on the third, keeping 0.5 as the second; later
	/// calls only increment level.
	/// </summary>
	public void ChangeChance()
	{
		level++;
		switch(level)
		{
		case 1:
			((EnemyWaveSpawner)enemySpawner).CurrentChunk.ChangeChance(0.4f, 0.5f);
			break;
		case 2:
			((EnemyWaveSpawner)enemySpawner).CurrentChunk.ChangeChance(0.3f, 0.5f);
			break;
		case 3:
			((EnemyWaveSpawner)enemySpawner).CurrentChunk.ChangeChance(0.2f, 0.5f);
			break;
		}
	}
	#endregion
	#region Event Recievers
	void Start() 
	{
		Base theBase = GetComponentInParent<Base>();
		theBase.OnHit +=  new GenericEventHandler(this.Hit);


		// Index in start order: on level 9 indices 0, 1 and 2 pick waves 13, 14 and 15; on level
		// 10 index 0 picks 16 and any other index picks 17.
		++portalId;
		currentId = portalId;




		GameplayManager.Instance.OnStopSpawnEnemies += new GenericEventHandler (this.StopSpawn);

		int waveId = -1;
		if (Manager<GameManager>.Instance.CurrentLevel == 8)
			waveId = 13;

		else if (Manager<GameManager>.Instance.CurrentLevel == 9)
		{

			// An index above 2 leaves waveId at -1, so that portal spawns nothing.
			switch (currentId) {
			case 0:
				waveId = 13;
				break;
			case 1:
				waveId = 14;
				break;
			case 2:
				waveId = 15;
				break;
			}	
		}
		else if (Manager<GameManager>.Instance.CurrentLevel == 10)
			waveId = (currentId == 0 ? 16 : 17);
		
		// Other levels stop here with no positioner set and no wave started, but the subscriptions
		// made above stay in place.
		if (waveId == -1)
			return;

		currentWaveId = HeroCore.EnemyModule.GetEnemyWaveIdByOrder(waveId);


		// Waves 13 and 17 use the first trio, 14 and 16 the second, 15 the third. Example: level 9
		// with index 2 gives wave 15, so the levelPortal...2 templates spawn at this portal.
		if (waveId == 13 || waveId == 17) 
		{
			((EnemyPortalPositionner)HeroCore.EnemyModule.GetEnemyTemplate(portalEasy).Positionner).portalTransform = this.transform;
			((EnemyPortalPositionner)HeroCore.EnemyModule.GetEnemyTemplate(portalMedium).Positionner).portalTransform = this.transform;
			((EnemyPortalPositionner)HeroCore.EnemyModule.GetEnemyTemplate(portalHard).Positionner).portalTransform = this.transform;
		}
		else if (waveId == 14 || waveId == 16)
		{
			((EnemyPortalPositionner)HeroCore.EnemyModule.GetEnemyTemplate(levelPortalEasy).Positionner).portalTransform = this.transform;
			((EnemyPortalPositionner)HeroCore.EnemyModule.GetEnemyTemplate(levelPortalMedium).Positionner).portalTransform = this.transform;
			((EnemyPortalPositionner)HeroCore.EnemyModule.GetEnemyTemplate(levelPortalHard).Positionner).portalTransform = this.transform;
		}
		else
		{
			((EnemyPortalPositionner)HeroCore.EnemyModule.GetEnemyTemplate(levelPortalEasy2).Positionner).portalTransform = this.transform;
			((EnemyPortalPositionner)HeroCore.EnemyModule.GetEnemyTemplate(levelPortalMedium2).Positionner).portalTransform = this.transform;
			((EnemyPortalPositionner)HeroCore.EnemyModule.GetEnemyTemplate(levelPortalHard2).Positionner).portalTransform = this.transform;
		}

		levelCoroutine = StartCoroutine (StartPortalWave ());
	}

	void Hit() {
		collider.enabled = true;
	}

	void OnDestroy()
	{
		if (GameplayManager.Instance != null) {
			// StopSpawn removes this handler again; removing a handler that is no longer
			// subscribed does nothing.
			GameplayManager.Instance.OnStopSpawnEnemies -= new GenericEventHandler (this.StopSpawn);
		}

		StopSpawn ();
	}

	#endregion


	/// <summary>
	/// The null checks let this run during teardown, when managers are gone or the wave never
	/// started.
	/// </summary>
	void StopSpawn() {

		Base theBase = GetComponentInParent<Base>();
		if (theBase != null) {
			theBase.OnHit -=  new GenericEventHandler(this.Hit);
		}

		if (GameplayManager.Instance != null) {
			GameplayManager.Instance.OnStopSpawnEnemies -= new GenericEventHandler (this.StopSpawn);
		}

		if (EnemyManager.Instance != null) {
			EnemyManager.Instance.DestroyAllProjectiles ();
			EnemyManager.Instance.DestroyAllEnemies ();
		}

		// Disables the first Collider found on this object or its children, which may not be the
		// serialized collider field.
		this.GetComponentInChildren<Collider>().enabled = false;

		if (spawningCoroutine != null)
		{
			StopCoroutine(spawningCoroutine);
		}

		if (levelCoroutine != null)
		{
			StopCoroutine(levelCoroutine);
		}

		if (enemySpawner != null) {
			enemySpawner.RemoveAllSpawned ();
		}
	}

	IEnumerator StartPortalWave()
	{
		// With voice-over on, checks every frame until the intro time is set, then waits the story
		// moment time before spawning.
		if (Manager<GameManager>.Instance.IsVoiceOverEnabled) {
			while (!GameplayManager.Instance.IsIntroTimeSet) {
				yield return null;
			}
				
			yield return Yielders.WaitForSeconds(GameplayManager.Instance.StoryMomentTime);
		}

		Targeting.Instance.TimerPlayFridayDestroy(15f, this.GetComponentInParent<Base>().FridayProtectX);

		// Level 10 passes 0.4 as the chance for more than one enemy, other levels 0.35.
		float chanceMoreThanOne = Manager<GameManager>.Instance.CurrentLevel == 10 ? 0.4f : 0.35f;
		enemySpawner = HeroCore.EnemyModule.CreateEnemySpawner (currentWaveId, false, true, 0.5f, chanceMoreThanOne);  

		spawningCoroutine = StartCoroutine(enemySpawner);

		// levelCoroutine waits here until the spawner coroutine ends; StopSpawn stops both of
		// them.
		yield return spawningCoroutine;
	}
}
