namespace HeroVisionCore.Engine.Enemy
{
	public interface IEnemyModule
	{
		IEnemyWaveSpawner CreateEnemySpawner(EnemyWaveId waveId, bool isEndless, bool isPortal,
		                                     float chanceE, float chanceM);
		
		EnemyTemplate GetEnemyTemplate(EnemyId enemyId);

		EnemyWaveId GetEnemyWaveIdByOrder(int order);

		EnemyWaveId GetNextWave(EnemyWaveId waveId);

		int NbLevel { get; }
	}
}
