/*
 * Value-type identifier for achievements that compares and hashes by a stable hash of its text
 * rather than by the text itself. Only the hash is marked for Unity serialization, so after
 * deserialization the text can be empty and ToString shows the number instead.
 */
using System;
using UnityEngine;

namespace HeroVisionCore.Engine.Achievement
{
    [Serializable]
    public struct AchievementId:IEquatable<AchievementId>
    {
        private string id;
        
        [SerializeField, HideInInspector]
        private int hash;
        
        /// <summary>
        /// The hash is computed once here, so text and hash agree only for values built through
        /// this constructor.
        /// </summary>
        internal AchievementId(string id)
        {
            this.id = id;
            this.hash = Utils.StableHash.Of(this.id);
        }

        private static readonly AchievementId invalid = new AchievementId(string.Empty);

        public static AchievementId Invalid => invalid;

        /// <summary>
        /// Valid means any id whose hash differs from the hash of the empty-string id.
        /// </summary>
        public bool IsValid => this != Invalid;

        public int Hash => hash;

        /// <summary>
        /// Equality and GetHashCode both use only the hash, so the text plays no part in
        /// comparisons or dictionary lookups.
        /// </summary>
        public bool Equals(AchievementId other)
        {
            return Hash == other.Hash;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is AchievementId && Equals((AchievementId)obj);
        }

        public override int GetHashCode()
        {
            return Hash;
        }

        public static bool operator ==(AchievementId left, AchievementId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(AchievementId left, AchievementId right)
        {
            return !left.Equals(right);
        }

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
}
