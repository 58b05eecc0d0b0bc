/*
 * Groups power-up members under one group id and runs each member's cycle of spawning, despawning
 * and effect. PowerUpSpawner fills a group through SetMembers and waits for InitComplete. After
 * that it calls Update every frame and TrySpawn on each check. Each PowerUpInstance loads a hidden
 * representation for its template in a coroutine and shows it on spawn. It hides the
 * representation after DespawnTime, and on activation runs the template's effect for EffectTime
 * seconds before the member may spawn again.
 */
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace HeroVisionCore.Engine.PowerUp
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "PowerUpGroup", menuName = "HeroCore/PowerUp/Group")]
	public class PowerUpGroup : ScriptableObject
	{
		public PowerUpGroupId GroupId { get { return groupId; } }

		/// <summary>
		/// Members starts unset, so SetMembers must run before this, TrySpawn or Update; an empty
		/// member set counts as complete.
		/// </summary>
		public virtual bool InitComplete { get { return members.All(m => m.InitComplete); } }

		public virtual PowerUpInstance[] Members { get { return members; } set { members = value; } }

		[SerializeField]
		private PowerUpGroupId groupId;

		private PowerUpInstance[] members;

		/// <summary>
		/// Wraps each power-up in a new PowerUpInstance, each of which starts loading its
		/// representation at once.
		/// </summary>
		public virtual void SetMembers(IEnumerable<IPowerUp> powerUps)
		{
            Debug.Log( "powerUp = " +powerUps.ToArray().Length + groupId );
            var instances = powerUps.Select(a => new PowerUpInstance(a, false)).ToArray();
            Debug.Log("instances = " + instances.Length + groupId);
            members = instances;
		}

		/// <summary>
		/// Stops at the first member that spawns, so a group spawns at most one power-up per call
		/// and earlier members get the first chance.
		/// </summary>
		public virtual bool TrySpawn(float deltaTime, bool isEndless)
		{
			foreach(PowerUpInstance instance in members)
			{
				if (instance.TrySpawn(deltaTime, isEndless))
					return true;
			}

			return false;
		}

		public virtual void Update()
		{
			foreach(PowerUpInstance instance in members)
			{
				instance.Update();
			}
		}

		public class PowerUpInstance : System.IDisposable
		{
			public IPowerUp Template { get { return template; } }

			public virtual bool InitComplete { get; private set; }

			protected virtual bool IsActive { get; set; }

			protected virtual bool IsSpawned { get; set; }

			protected virtual bool CanSpawn { get { return !IsActive && !IsSpawned; } }

			protected float despawnTime;

			private IAssetRequest<GameObject> assetRequest;
			private System.Collections.IEnumerator initCoroutine;

			protected PowerUpRepresentation instance;
			protected IPowerUp template;
			private bool forceSpawn;

			public PowerUpInstance(IPowerUp template, bool force)
			{
				this.template = template;
				initCoroutine = Init();
				HeroCore.StartCoroutine(initCoroutine);
				forceSpawn = force;
			}

			public virtual void Dispose()
			{
				template = null;
				if (instance != null)
					Object.Destroy(instance.gameObject);

				if(assetRequest != null)
				{
					assetRequest.Unload();
					assetRequest = null;
				}

				if(initCoroutine != null)
				{
					HeroCore.StopCoroutine(initCoroutine);
					initCoroutine = null;
				}
			}

			public virtual bool TrySpawn(float deltaTime, bool isEndless)
			{
				// The template's own TrySpawn, with its cooldown and random roll, runs only while
				// CanSpawn holds, because && skips it otherwise.
				if (CanSpawn && template.TrySpawn(deltaTime, isEndless))
				{
					Spawn();
					return true;
				}
				else
					return false;
			}

			public virtual void Update()
			{
				if (!IsSpawned || Time.realtimeSinceStartup < despawnTime)
					return;

				IsSpawned = false;
				instance.Despawn();
			}

			/// <summary>
			/// For a template that is not activatable this does nothing, which leaves InitComplete
			/// false and instance null. Otherwise it waits for the asset request, instantiates the
			/// prefab hidden and subscribes to its Activated event; forceSpawn is read only after
			/// that wait.
			/// </summary>
			private System.Collections.IEnumerator Init()
			{
				if (template.IsActivatable)
				{
					assetRequest = HeroCore.GetAsset<GameObject>(template.InGameRepresentation);
					yield return assetRequest;

					instance = Object.Instantiate(assetRequest.Asset).GetComponent<PowerUpRepresentation>();
					instance.gameObject.SetActive(false);
					instance.Activated += OnActivated;

					InitComplete = true;
					initCoroutine = null;

                    if (forceSpawn)
                        this.Spawn();

				}
			}

			protected virtual void OnActivated()
			{
				Assert.Critical(!IsActive, "Cannot activate powerup {0}. It's already active.", template.PowerUpId);
				// Clearing IsSpawned first keeps Update from despawning the representation a
				// second time; IsActive then blocks CanSpawn until OnDeactivated runs.
				IsSpawned = false;
				instance.Despawn();
				IsActive = true;
				StartEffect();
			}

			protected virtual void OnDeactivated()
			{
				template.EffectEnd();
				IsActive = false;
			}

			protected virtual void StartEffect()
			{
				BeginEffect();
			}

			protected void BeginEffect()
			{
				template.EffectBegin(instance);
				HeroCore.StartCoroutine(WaitPowerUpEnd());
			}

			protected virtual void Spawn()
			{
				// Example: at 100 s of real time with a DespawnTime of 8, Update hides the
				// representation once real time reaches 108, unless it was activated first.
				despawnTime = Time.realtimeSinceStartup + template.DespawnTime;
				IsSpawned = true;
				instance.transform.position = template.SpawnPosition;
				instance.Spawn();
			}

			public virtual void ForceSpawn()
			{
				Spawn();
            }

			protected virtual System.Collections.IEnumerator WaitPowerUpEnd()
			{
				yield return new WaitForSeconds(template.EffectTime);
				OnDeactivated();
			}
		}
	}
}
