/*
 * Abstract wave-chunk asset holding a spawn interval, a cap on concurrent enemies and an enemy
 * level. Subclasses supply starting, per-frame update, completion and the adjustment methods.
 */
using UnityEngine;

using Torrotor.Framework.AssetBundle;

namespace HeroVisionCore.Engine.Enemy
{
    public abstract class BaseEnemyWaveChunk : ScriptableObject
    {
        public float SpawnInterval { get { return spawnInterval; } }
        public int MaxConcurentEnemies { get { return maxConcurentEnemies; } }
        public int EnemyLevel { get { return enemyLevel; } }

        [SerializeField]
        private float spawnInterval;
        [SerializeField]
        private int maxConcurentEnemies;
        [SerializeField]
        private int enemyLevel;


        public void SetMaxConcurentEnemies(int value)
        {
            // Changes the value on the asset instance itself, so every holder of this chunk sees
            // the new cap.
            maxConcurentEnemies = value;
        }

        public abstract bool IsComplete { get; }

        public abstract void Begin();
        public abstract void Update();
        public abstract void SetMaxLevel(int max);
        public abstract void Damage(int value);
        public abstract void Point(int value);
        public abstract void Speed(bool value);
        public abstract void BeginEndless();
        public abstract void RemoveAllSpawned();
        public abstract void BeginPortal();
        public abstract void BeginPortal(float chanceE, float chanceM);
        public abstract void ChangeChance(float chanceE, float chanceM);
    }
}
