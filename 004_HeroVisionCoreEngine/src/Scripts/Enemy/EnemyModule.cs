/*
 * Loads enemy waves and templates from the config into dictionaries keyed by id. It gives out
 * waves by position and by succession, and builds a wave spawner for a chosen wave.
 */
using System.Collections.Generic;
using System.Linq;


namespace HeroVisionCore.Engine.Enemy
{
    internal class EnemyModule : IEnemyModule
    {
        public int NbLevel
        {
            get
            {
                if (wavesById == null)
                    return 0;
                return wavesById.Count;
            }
        }

        private EnemyModuleConfig config;

        private Dictionary<EnemyWaveId, EnemyWave> wavesById;
        private Dictionary<EnemyId, EnemyTemplate> enemyTemplates;

        private EnemyWaveId[] waveOrder;

        public EnemyModule(EnemyModuleConfig config)
        {
            this.config = config;
            wavesById = config.Wave.ToDictionary(a => a.WaveId, a => a);
            // Wave order follows the dictionary's key order; a duplicate wave or enemy id makes
            // ToDictionary throw.
            waveOrder = wavesById.Keys.ToArray();

            enemyTemplates = config.Enemies.ToDictionary(a => a.EnemyId, a => a);
        }

        public EnemyWaveId GetEnemyWaveIdByOrder(int order)
        {
            return waveOrder[order];
        }

        public EnemyWaveId GetNextWave(EnemyWaveId waveId)
        {
            Assert.Critical(waveOrder.Length != 0, "Cannot return next wave. No wave data was loaded");

            // An invalid id starts at the first wave.
            if (!waveId.IsValid)
                return waveOrder[0];

            // The loop stops before the last wave, so the last wave or an unknown id gives
            // Invalid. Example: with the order A, B, C, B gives C and C gives Invalid.
            for (int i = 0; i < waveOrder.Length - 1; i++)
            {
                if (waveOrder[i] == waveId)
                    return waveOrder[i + 1];
            }
            return EnemyWaveId.Invalid;
        }

        public IEnemyWaveSpawner CreateEnemySpawner(EnemyWaveId waveId, bool isEndless, bool isPortal, float chanceE, float chanceM)
        {
            // Returns null for an invalid id; a valid id that is not in the config throws.
            if (!waveId.IsValid)
                return null;

            return new EnemyWaveSpawner(wavesById[waveId], isEndless, isPortal, chanceE, chanceM);
        }

        public EnemyTemplate GetEnemyTemplate(EnemyId enemyId)
        {
            return enemyTemplates[enemyId];
        }
    }
}
