/*
 * Identifies an enemy template by a string id and a stored stable hash; EnemyModule keys its
 * template dictionary by it.
 */
using System;
using UnityEngine;

namespace HeroVisionCore.Engine.Enemy
{
    [Serializable]
    public struct EnemyId : IEquatable<EnemyId>
    {
        public static EnemyId Invalid { get { return invalid; } }
        /// <summary>
        /// Valid means the hash differs from the empty-string id's hash, so an empty id is invalid.
        /// </summary>
        public bool IsValid { get { return this != invalid; } }

        public int Hash { get { return hash; } }

        [SerializeField]
        private string id;
        [SerializeField, HideInInspector]
        private int hash;

        public EnemyId(string id)
        {
            this.id = id;
            this.hash = Utils.StableHash.Of(id);
        }

        public bool Equals(EnemyId other)
        {
            // Compares hashes only, so distinct strings with the same hash count as the same
            // enemy.
            return Hash == other.Hash;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            return obj is EnemyId && Equals((EnemyId)obj);
        }

        public override int GetHashCode()
        {
            return Hash;
        }

        public static bool operator ==(EnemyId left, EnemyId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(EnemyId left, EnemyId right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            // A default id with no string prints its hash.
            if (string.IsNullOrEmpty(id))
            {
                return string.Format("{0}", hash);
            }
            return string.Format("{0}", id);
        }

        private static readonly EnemyId invalid = new EnemyId(string.Empty);
    }
}
