/*
 * Drives one EnemyWave as an IEnumerator: each MoveNext runs the current step, held in a delegate
 * that switches from starting the first chunk to updating the running one. In normal mode chunks
 * play in order and enumeration ends after the last completes; in endless and portal modes chunk 0
 * restarts whenever it completes, so enumeration never ends on its own. OnWaveDone fires on every
 * chunk start outside portal mode, including the first.
 */
using System;
using UnityEngine;

namespace HeroVisionCore.Engine.Enemy
{
    public class EnemyWaveSpawner : IEnemyWaveSpawner
    {
        private EnemyWave enemyWave;

        private int currentChunkIndex;

        private BaseEnemyWaveChunk currentChunk;

        private Func<bool> currentMethod;
        
        private bool isEndless;
        
        private bool isPortal;
        
        private float chanceEasy;
        
        private float chanceMedium;

        public EnemyWaveId Id => enemyWave.WaveId;

        public int NumberOfWave => enemyWave.WaveChunks.Length;

        public event StandarEventHandler OnWaveDone;

        public void RemoveAllSpawned()
        {
            currentChunk.RemoveAllSpawned();
        }

        public EnemyWaveSpawner(EnemyWave enemyWave, bool isEndlessMode, bool isPortalSpawner,float chanceE,float chanceM)
        {
            this.enemyWave = enemyWave;
            // -1 so the first Next moves to chunk 0.
            currentChunkIndex = -1;
            isEndless = isEndlessMode;
            isPortal = isPortalSpawner;
            
            chanceEasy = chanceE;
            chanceMedium = chanceM;

            currentMethod = SpawnFirstChunk;
        }

        private bool Next()
        {
            if(isPortal)
            {
                currentChunkIndex = 0;
                currentChunk = enemyWave.WaveChunks[currentChunkIndex];
                currentChunk.BeginPortal();
            }
            else
            {
                OnWaveDone?.Invoke();
                
                if (!isEndless)
                {
                    currentChunkIndex++;

                    if (currentChunkIndex >= enemyWave.WaveChunks.Length)
                        return false;

                    currentChunk = enemyWave.WaveChunks[currentChunkIndex];
                    currentChunk.Begin();
                }
                else
                {
                    currentChunkIndex = 0;
                    currentChunk = enemyWave.WaveChunks[currentChunkIndex];
                    currentChunk.BeginEndless();
                }
            }

            return true;
        }
        
        /// <summary>
        /// Next already begins the chunk; this begins it again with the mode's overload, which in
        /// portal mode is the call that passes the spawn chances.
        /// </summary>
        private bool SpawnFirstChunk()
        {
            if (!Next())
                return false;

            currentChunk = enemyWave.WaveChunks[currentChunkIndex];
            
            if(isPortal)
                currentChunk.BeginPortal(chanceEasy,chanceMedium);
            else if(isEndless)
                currentChunk.BeginEndless();
            else 
                currentChunk.Begin();

            
            currentMethod = EvaluateWave;
            return true;
        }

        /// <summary>
        /// Example with two chunks in normal mode: when chunk 0 completes, Next fires OnWaveDone
        /// and begins chunk 1; when chunk 1 completes, the index reaches 2 and MoveNext returns
        /// false.
        /// </summary>
        private bool EvaluateWave()
        {
            currentChunk.Update();

            if (currentChunk.IsComplete)
            {
                if (!Next())
                    return false;
            }

            return true;
        }

        public bool MoveNext()
        {
            return currentMethod();
        }

        public void Reset()
        {}

        /// <summary>
        /// Always null; only MoveNext's side effects matter.
        /// </summary>
        public object Current => null;

        public BaseEnemyWaveChunk CurrentChunk => currentChunk;
        
        public delegate void StandarEventHandler();
    }
}
