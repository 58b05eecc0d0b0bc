/*
 * Spawns the enemies of one wave chunk in one of three modes: normal mode spawns a shuffled list
 * once, endless mode picks at random among the first maxlevel entries, and portal mode picks among
 * the first three by chance thresholds. A Begin variant must run before Update or IsComplete,
 * since it builds the live list and spawn order. Update is polled and spawns at most one enemy per
 * call; each EnemyInstance loads its prefab in a coroutine and raises Killed, which drops it from
 * the live list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Core;
using UnityEngine.Serialization;


namespace HeroVisionCore.Engine.Enemy
{
	public class EnemyWaveChunk : BaseEnemyWaveChunk
	{
		[SerializeField] private EnemyWaveInfo[] enemiesInfo = new EnemyWaveInfo[0];
		
		private float nextSpawnTime;

		private int activeEnemies;

		/// <summary>
		/// Expanded spawn list, one entry per spawn: (A,2),(B,1) becomes A,A,B. Only Begin shuffles
		/// it, so the other modes' fixed indices follow designer order.
		/// </summary>
		private IList<EnemyId> spawnOrder;

		private int nextSpawnIndex;

		private int maxSpawnIndex;


		private EnemyModule enemyModule;

		private List<EnemyInstance> spawnedInstance;
		
		private int maxlevel;
		
		private int damage;
		private int point;
		private bool speed;
		
		private float chanceEasy;
		private float chanceMedium;
		
		private bool isEndless = false;
		private bool isPortal = false;
		

		public override void Begin()
		{
			enemyModule = (EnemyModule)HeroCore.EnemyModule;
			
			spawnedInstance = new List<EnemyInstance>();
			nextSpawnTime = Time.realtimeSinceStartup + SpawnInterval;
			spawnOrder = Shuffle(enemiesInfo.SelectMany(a => Enumerable.Range(0, a.SpawnCount).Select(b => a.EnemyId)).ToList());
			nextSpawnIndex = 0;
			maxSpawnIndex = spawnOrder.Count;
			isEndless = false;
			isPortal = false;
		}
		
		public override void BeginEndless()
		{
			// Stays 0 until SetMaxLevel; endless picks come from spawnOrder's first maxlevel
			// entries.
			maxlevel = 0;
			enemyModule = (EnemyModule)HeroCore.EnemyModule;
			
			spawnedInstance = new List<EnemyInstance>();
			nextSpawnTime = Time.realtimeSinceStartup + SpawnInterval;
			isEndless = true;
			isPortal = false;
			spawnOrder = enemiesInfo.SelectMany(a => Enumerable.Range(0, a.SpawnCount).Select(b => a.EnemyId)).ToList();
			nextSpawnIndex = 0;
			maxSpawnIndex = spawnOrder.Count;
			// Bonuses restart at zero so the next Damage or Point call applies its full value.
			damage = 0;
			point = 0;
		}
		
		public override void BeginPortal()
		{
			enemyModule = (EnemyModule)HeroCore.EnemyModule;
			
			spawnedInstance = new List<EnemyInstance>();
			nextSpawnTime = Time.realtimeSinceStartup + SpawnInterval;
			isEndless = false;
			isPortal = true;
			spawnOrder = enemiesInfo.SelectMany(a => Enumerable.Range(0, a.SpawnCount).Select(b => a.EnemyId)).ToList();
			nextSpawnIndex = 0;
			maxSpawnIndex = spawnOrder.Count;
		}
		
		public override void BeginPortal(float chanceE, float chanceM)
		{
			enemyModule = (EnemyModule)HeroCore.EnemyModule;
			
			spawnedInstance = new List<EnemyInstance>();
			nextSpawnTime = Time.realtimeSinceStartup + SpawnInterval;
			isEndless = false;
			isPortal = true;
			spawnOrder = enemiesInfo.SelectMany(a => Enumerable.Range(0, a.SpawnCount).Select(b => a.EnemyId)).ToList();
			nextSpawnIndex = 0;
			maxSpawnIndex = spawnOrder.Count;
			
			chanceEasy = chanceE;
			chanceMedium = chanceM;
		}
		
		private static System.Random rng = new System.Random();
		/// <summary>
		/// Complete once every scheduled spawn has happened and none is alive. Only normal mode
		/// advances nextSpawnIndex, so endless and portal chunks never complete while spawnOrder is
		/// non-empty.
		/// </summary>
		public override bool IsComplete => spawnedInstance.Count == 0 && nextSpawnIndex >= maxSpawnIndex;
		
		public override void Update()
		{
			if(IsComplete)
				return;
			
			if(spawnedInstance.Count >= MaxConcurentEnemies)
				return;
			
			if(Time.realtimeSinceStartup < nextSpawnTime)
				return;

			if(nextSpawnIndex >= maxSpawnIndex)
				return;

			if(isPortal)
			{
				// Cumulative thresholds: with chanceEasy 0.5 and chanceMedium 0.3, a roll of 0.6
				// gives index 1 and 0.85 gives index 2; spawnOrder needs at least three entries.
				float rand = UnityEngine.Random.Range(0f, 1f);
				int enemyIndex;
				if(rand < chanceEasy)
					enemyIndex = 0;
				else if(rand < chanceEasy + chanceMedium)
					enemyIndex = 1;
				else
					enemyIndex = 2;
				
				EnemyId enemyId = spawnOrder[enemyIndex];
			
				EnemyTemplate template = enemyModule.GetEnemyTemplate(enemyId);
			
				var instance = new EnemyInstance(template, EnemyLevel);
				instance.Killed += OnEnemyKilled;
			
				spawnedInstance.Add(instance);

				// Next delay is 5 to 10 seconds when SpawnInterval is exactly 5, otherwise 1 to 2
				// seconds.
				if (SpawnInterval == 5)
					nextSpawnTime = Time.realtimeSinceStartup + UnityEngine.Random.Range(5f, 10f);
				else
					nextSpawnTime = Time.realtimeSinceStartup + UnityEngine.Random.Range(1f, 2f);
			}
			else if (isEndless)
			{
				// The int overload excludes the upper bound: maxlevel 3 gives index 0, 1 or 2.
				int enemyIndex = UnityEngine.Random.Range(0, this.maxlevel);
				EnemyId enemyId = spawnOrder[enemyIndex];
			
				EnemyTemplate template = enemyModule.GetEnemyTemplate(enemyId);
			
				var instance = new EnemyInstance(template, EnemyLevel);
				instance.Killed += OnEnemyKilled;
			
				spawnedInstance.Add(instance);
				nextSpawnTime = Time.realtimeSinceStartup + SpawnInterval;
			}
			else
			{
				EnemyId enemyId = spawnOrder[nextSpawnIndex];
			
				EnemyTemplate template = enemyModule.GetEnemyTemplate(enemyId);

				
			
				var instance = new EnemyInstance(template, EnemyLevel);
				instance.Killed += OnEnemyKilled;
			
				spawnedInstance.Add(instance);
				nextSpawnTime = Time.realtimeSinceStartup + SpawnInterval;
			
				nextSpawnIndex++;
			}
		}
		
		public override void ChangeChance(float chanceE, float chanceM)
		{
			chanceEasy = chanceE;
			chanceMedium = chanceM;
		}
		
		/// <summary>
		/// Applies only the change since the last call to the level data of the first three spawn
		/// entries, so repeated calls total the latest value. Example: after Damage(2), Damage(5)
		/// adds 3 and stores 5.
		/// </summary>
		public override void Damage(int value)
		{
			for (int i = 0; i < 3; i++)
			{
				EnemyTemplateLevel level = enemyModule.GetEnemyTemplate(spawnOrder[i]).Levels[EnemyLevel];
				level.AddHitDamage(value-this.damage);
				
			}
			damage = value;
		}
		
		public override void Point(int value)
		{
			for (int i = 0; i < 3; i++)
			{
				EnemyTemplateLevel level = enemyModule.GetEnemyTemplate(spawnOrder[i]).Levels[EnemyLevel];
				level.AddHitPoint(value-this.point);
			}
			point = value;
		}
		
		public override void Speed(bool value)
		{
			for (int i = 0; i < 3; i++)
			{
				EnemyTemplateLevel level = enemyModule.GetEnemyTemplate(spawnOrder[i]).Levels[EnemyLevel];
				level.AddSpeed(value);
			}
			speed = value;
		}

		/// <summary>
		/// Walks backwards because RemoveSpawned raises Killed, whose handler removes that instance
		/// mid-loop while lower indices stay put; Clear drops anything left.
		/// </summary>
		public override void RemoveAllSpawned()
		{
			for (int i = spawnedInstance.Count - 1; i >= 0; i--)
			{
				spawnedInstance[i].RemoveSpawned();
			}
			spawnedInstance.Clear();
		}
		
		/// <summary>
		/// Killed handler. With exactly five alive at the kill, the spawn timer restarts a full
		/// SpawnInterval from now, then the instance leaves the live list.
		/// </summary>
		private void OnEnemyKilled(EnemyInstance instance)
		{
			if(spawnedInstance.Count == 5)
				nextSpawnTime = Time.realtimeSinceStartup + SpawnInterval;
			
			spawnedInstance.Remove(instance);
		}

		/// <summary>
		/// One spawned enemy; raises Killed when its enemy component dies or RemoveSpawned runs,
		/// after releasing its references and unloading its asset.
		/// </summary>
		class EnemyInstance
		{
			public event Action<EnemyInstance> Killed;

			private EnemyTemplate template;
			private EnemyTemplateLevel levelInfo;
			private IAssetRequest<GameObject> assetRequest;
			private BaseEnemy enemyComponent;
			
			public EnemyInstance(EnemyTemplate template, int level)
			{
				this.template = template;
				levelInfo = template.Levels[level];
				
				HeroCore.StartCoroutine(Spawn());
			}
			
			public void RemoveSpawned()
			{
				EnemyComponentOnKilled();
			}
			
			private  IEnumerator Spawn()
			{
				assetRequest = HeroCore.GetAsset<GameObject>(levelInfo.Prefab);
				yield return assetRequest;
				if (assetRequest == null)
					yield break;

				GameObject instance = GameObject.Instantiate(assetRequest.Asset);
				instance.transform.position = template.Positionner.Position;

				enemyComponent = instance.GetComponent<BaseEnemy>();
				enemyComponent.Init(levelInfo);
				enemyComponent.Killed += EnemyComponentOnKilled;
			}
			
			private void EnemyComponentOnKilled()
			{
				enemyComponent = null;
				template = null;
				levelInfo = null;

				assetRequest?.Unload();
				assetRequest = null;

				Killed?.Invoke(this);
			}

			public EnemyTemplateLevel LevelInfo()
			{
				return levelInfo;
			}
			
			public void EndlessLevelUp(int damage, int point, bool speed)
			{
				LevelInfo().AddHitDamage(damage);
				LevelInfo().AddHitPoint(point);
				LevelInfo().AddSpeed(speed);
			}
		}

		


		/// <summary>
		/// In-place Fisher–Yates shuffle using the shared rng: walking n down from the last slot,
		/// each slot swaps with a random slot at or below it. Returns the same list.
		/// </summary>
		public static IList<T> Shuffle<T>(IList<T> list)
		{
			int n = list.Count;
			while (n > 1)
			{
				n--;
				int k = rng.Next(n + 1);
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
			return list;
		}

		public override void SetMaxLevel(int max)
		{
			this.maxlevel = max;
		}
	}
}
