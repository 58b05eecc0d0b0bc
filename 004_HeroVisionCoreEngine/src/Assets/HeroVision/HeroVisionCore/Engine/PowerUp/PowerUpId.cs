/*
 * Identifies a power-up by a string id and a stored stable hash; PowerUpModule keys its template
 * dictionary by it, and equality compares only the hash.
 */
using System;
using UnityEngine;

namespace HeroVisionCore.Engine.PowerUp
{
	[Serializable]
	public struct PowerUpId : IEquatable<PowerUpId>
	{
		public static PowerUpId Invalid { get { return invalid; } }
		public bool IsValid { get { return this != invalid; } }

		public int Hash { get { return hash; } }

		[SerializeField]
		private string id;
		[SerializeField, HideInInspector]
		private int hash;

		public PowerUpId(string id)
		{
			this.id = id;
			// The hash is computed once here and serialized, hidden from the inspector; Equals,
			// GetHashCode and IsValid read only this value.
			this.hash = Utils.StableHash.Of(id);
		}

		public bool Equals(PowerUpId other)
		{
			return Hash == other.Hash;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			return obj is PowerUpId && Equals((PowerUpId)obj);
		}

		public override int GetHashCode()
		{
			return Hash;
		}

		public static bool operator ==(PowerUpId left, PowerUpId right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(PowerUpId left, PowerUpId right)
		{
			return !left.Equals(right);
		}

		public override string ToString()
		{
			// Falls back to the hash when the id string is null or empty.
			if (string.IsNullOrEmpty(id))
			{
				return string.Format("{0}", hash);
			}
			return string.Format("{0}", id);
		}

		private static readonly PowerUpId invalid = new PowerUpId(string.Empty);
	}
}
