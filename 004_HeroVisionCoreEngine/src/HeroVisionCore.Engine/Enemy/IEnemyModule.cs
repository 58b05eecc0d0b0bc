/*
 * Contract for enemy lookups and for building wave spawners, where the optional flags and chances
 * select endless or portal spawning.
 */
namespace HeroVisionCore.Engine.Enemy
{
	public interface IEnemyModule
	{
		IEnemyWaveSpawner CreateEnemySpawner(EnemyWaveId waveId, bool isEndless = false, bool isPortal = false,
		                                     float chanceE = 0f, float chanceM = 0f);
		
		EnemyTemplate GetEnemyTemplate(EnemyId enemyId);

		EnemyWaveId GetEnemyWaveIdByOrder(int order);

		EnemyWaveId GetNextWave(EnemyWaveId waveId);

		int NbLevel { get; }
	}
}
