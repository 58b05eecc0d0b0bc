using System.Collections;

namespace HeroVisionCore.Engine.Enemy
{
	public interface IEnemyWaveSpawner : IEnumerator
	{
		EnemyWaveId Id { get; }

		void RemoveAllSpawned();
	}
}
