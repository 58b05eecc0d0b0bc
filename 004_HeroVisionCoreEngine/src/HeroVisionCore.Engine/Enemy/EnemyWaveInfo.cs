/*
 * Serializable pair of an enemy id and how many times that enemy spawns in a wave chunk.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace HeroVisionCore.Engine.Enemy
{
	[Serializable]
	public struct EnemyWaveInfo
	{
		[SerializeField]
		private EnemyId enemyId;

		[SerializeField]
		private int spawnCount;

		public EnemyId EnemyId => enemyId;

		public int SpawnCount => spawnCount;
	}
	
	
}
