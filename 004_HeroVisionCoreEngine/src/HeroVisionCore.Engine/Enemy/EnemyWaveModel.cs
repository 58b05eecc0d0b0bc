/*
 * Defines the identifier of an enemy wave and the wave asset itself. EnemyWaveId compares and
 * hashes only by a stable hash of its text, and here both text and hash are serialized. An
 * EnemyWave asset pairs one such id with the ordered list of chunks that a wave spawner plays
 * through.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace HeroVisionCore.Engine.Enemy
{
    [Serializable]
    public struct EnemyWaveId:IEquatable<EnemyWaveId>
    {
        [SerializeField]
        private string id;
        
        [SerializeField, HideInInspector]
        private int hash;
        
        public EnemyWaveId(string id)
        {
            
            
            this.id = id;
            this.hash = Utils.StableHash.Of(this.id);
        }

        private static readonly EnemyWaveId invalid = new EnemyWaveId(string.Empty);

        public static EnemyWaveId Invalid => invalid;

        public bool IsValid => this != Invalid;

        public int Hash => hash;

        public bool Equals(EnemyWaveId other)
        {
            return Hash == other.Hash;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is EnemyWaveId && Equals((EnemyWaveId)obj);
        }

        public override int GetHashCode()
        {
            return Hash;
        }

        public static bool operator ==(EnemyWaveId left, EnemyWaveId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(EnemyWaveId left, EnemyWaveId right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Falls back to the hash when the text is null or empty.
        /// </summary>
        public override string ToString()
        {
            if(string.IsNullOrEmpty(id))
            {
                return $"{hash}";
            }else
            {
                return $"{id}";
            }
        }
    }
    
   [CreateAssetMenu(fileName = "EnemyWave", menuName = "HeroCore/Enemy/Enemy Wave")] 
    public class EnemyWave : ScriptableObject
    {
        [SerializeField]
        private EnemyWaveId waveId;

        public EnemyWaveId WaveId => waveId;

        /// <summary>
        /// Chunks run in array order; the spawner's NumberOfWave is this array's length.
        /// </summary>
        [SerializeField] private BaseEnemyWaveChunk[] waveChunks = new BaseEnemyWaveChunk[0];

        public BaseEnemyWaveChunk[] WaveChunks => waveChunks;
    }
}
