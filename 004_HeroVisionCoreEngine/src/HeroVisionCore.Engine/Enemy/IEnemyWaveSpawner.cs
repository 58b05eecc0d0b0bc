/*
 * Wave spawner as an enumerator exposing its wave id, current chunk, chunk count and wave-done
 * event.
 */
using System.Collections;

namespace HeroVisionCore.Engine.Enemy
{
	public interface IEnemyWaveSpawner : IEnumerator
	{
		EnemyWaveId Id { get; }

		BaseEnemyWaveChunk CurrentChunk { get; }
		int NumberOfWave { get; }
		event EnemyWaveSpawner.StandarEventHandler OnWaveDone;

		void RemoveAllSpawned();
	}
}
