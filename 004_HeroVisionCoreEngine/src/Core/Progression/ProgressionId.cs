/*
 * Identifies a progression slot by a stable hash of its name. Equality, GetHashCode and the == and
 * != operators all compare only that hash, and IsValid compares against Invalid, which is built
 * from the empty string.
 */
using System;
using UnityEngine;

namespace HeroVisionCore.Engine.Progression
{
	[Serializable]
	public struct ProgressionId : IEquatable<ProgressionId>
	{
		#region private

		/// <summary>
		/// Lacks SerializeField, so Unity keeps only hash. After deserialization id is null and
		/// ToString prints the hash digits.
		/// </summary>
		private string id;

		[SerializeField, HideInInspector]
		private int hash;

		#endregion


		#region constructor / init
		internal ProgressionId(string id)
		{
			this.id = id;
			hash = Utils.StableHash.Of(this.id);
		}
		#endregion

		#region public

		public static ProgressionId Invalid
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

		public bool Equals(ProgressionId other)
		{
			// Names that hash alike count as the same id, even when the names differ.
			return Hash == other.Hash;
		}
		#endregion

		#region Object override
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			return obj is ProgressionId && Equals((ProgressionId) obj);
		}

		public override int GetHashCode()
		{
			return Hash;
		}
        #endregion

        #region operator

        public static bool operator ==(ProgressionId left, ProgressionId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ProgressionId left, ProgressionId right)
        {
            return !left.Equals(right);
        }

        #endregion

        public override string ToString()
		{
			if (string.IsNullOrEmpty(id))
			{
				return string.Format("{0}", hash);
			}

			return string.Format("{0}", id);
		}
		private static readonly ProgressionId invalid = new ProgressionId(string.Empty);
	}
}
