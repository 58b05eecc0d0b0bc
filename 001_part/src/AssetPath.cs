/*
 * Names an asset by its bundle and asset name, serialized by Unity and compared by value, with a
 * helper telling whether either part is missing.
 */
using System;
using UnityEngine;

namespace Torrotor.Framework.AssetBundle
{
    [Serializable]
    public sealed class AssetPath : IEquatable<AssetPath>
    {
        [SerializeField] private string assetBundle;
        [SerializeField] private string assetName;

        public AssetPath() { }

        /// <summary>
        /// The asset name comes first here, while ToString puts the bundle first.
        /// </summary>
        public AssetPath(string assetName, string assetBundle)
        {
            this.assetName   = assetName;
            this.assetBundle = assetBundle;
        }

        public string AssetBundle => assetBundle;

        public string AssetName => assetName;

        public bool Equals(AssetPath other)
        {
            return other != null && assetBundle == other.assetBundle && assetName == other.assetName;
        }

        public override bool Equals(object obj) => Equals(obj as AssetPath);

        /// <summary>
        /// Null parts hash as empty strings, so equal paths always hash alike.
        /// </summary>
        public override int GetHashCode() => (assetBundle ?? "").GetHashCode() ^ (assetName ?? "").GetHashCode();

        public override string ToString() => assetBundle + "/" + assetName;
    }

    public static class AssetPathExtension
    {
        public static bool IsNullOrEmpty(this AssetPath target)
        {
            // True for a null path or when either part is null or empty, for example bundle hero
            // with an empty asset name.
            return target == null || string.IsNullOrEmpty(target.AssetBundle) || string.IsNullOrEmpty(target.AssetName);
        }
    }
}
