/*
 * Names a save directory. Like ProgressionId, it compares and hashes by a stable hash of its
 * string alone, and Invalid is the id built from the empty string.
 */
using System;
using UnityEngine;

namespace HeroVisionCore.Engine.Save
{
	[Serializable]
	public struct SaveId : IEquatable<SaveId>
	{
		#region private

		/// <summary>
		/// Serialized too, so ToString still returns the name after Unity restores the struct.
		/// </summary>
		[SerializeField]
		private string id;

		[SerializeField, HideInInspector]
		private int hash;

		#endregion

		#region constructor / init

		internal SaveId(string id)
		{
			this.id = id;
			hash = Utils.StableHash.Of(this.id);
		}

		#endregion

		#region public

		public static SaveId Invalid
		{
			get { return invalid; }
		}

		public bool IsValid
		{
			get { return this != invalid; }
		}

		public int Hash
		{
			get { return hash; }
		}

		#endregion

		#region IEquatable implementation

		public bool Equals(SaveId other)
		{
			return Hash == other.Hash;
		}

		#endregion

		#region Object override

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			return obj is SaveId && Equals((SaveId) obj);
		}

		public override int GetHashCode()
		{
			return Hash;
		}

		#endregion

		#region operator

		public static bool operator ==(SaveId left, SaveId right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(SaveId left, SaveId right)
		{
			return !left.Equals(right);
		}

		#endregion

		/// <summary>
		/// SaveModule uses this text as the directory name; for example, "global" gives
		/// Save/global, so the name must be a valid path segment.
		/// </summary>
		public override string ToString()
		{
			if (string.IsNullOrEmpty(id))
			{
				return string.Format("{0}", hash);
			}

			return string.Format("{0}", id);
		}

		private static readonly SaveId invalid = new SaveId(string.Empty);
	}
}
