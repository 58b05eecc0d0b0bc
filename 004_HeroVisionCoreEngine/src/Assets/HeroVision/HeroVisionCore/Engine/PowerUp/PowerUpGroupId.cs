/*
 * Identifies a power-up group by a string id plus a stored stable hash. Equality, hashing and the
 * == and != operators compare only the hash, so two ids with equal hashes are equal.
 */
using System;
using UnityEngine;

namespace HeroVisionCore.Engine.PowerUp
{
    [Serializable]
    public struct PowerUpGroupId : IEquatable<PowerUpGroupId>
    {
        public static PowerUpGroupId Invalid { get { return invalid; } }
        /// <summary>
        /// An id is valid when its hash differs from that of the empty-string id.
        /// </summary>
        public bool IsValid { get { return this != invalid; } }

        public int Hash { get { return hash; } }

        [SerializeField]
        private string id;
        [SerializeField, HideInInspector]
        private int hash;

        /// <summary>
        /// Only code in this assembly can build an id this way; other ids come from serialized
        /// data.
        /// </summary>
        internal PowerUpGroupId(string id)
        {
            this.id = id;
            this.hash = Utils.StableHash.Of(id);
        }

        public bool Equals(PowerUpGroupId other)
        {
            return Hash == other.Hash;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            return obj is PowerUpGroupId && Equals((PowerUpGroupId)obj);
        }

        public override int GetHashCode()
        {
            return Hash;
        }

        public static bool operator ==(PowerUpGroupId left, PowerUpGroupId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(PowerUpGroupId left, PowerUpGroupId right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            // A default id with no string prints its stored hash instead.
            if (string.IsNullOrEmpty(id))
            {
                return string.Format("{0}", hash);
            }
            return string.Format("{0}", id);
        }

        private static readonly PowerUpGroupId invalid = new PowerUpGroupId(string.Empty);
    }
}
