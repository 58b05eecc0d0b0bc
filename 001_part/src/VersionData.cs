using System;
using System.Collections.Generic;
using System.IO;

namespace Torrotor.Framework.AssetBundle
{
    using UnityEngine;

    // The versioning file: JsonUtility JSON of a game version, its asset bundle version
    // and the name, size and MD5 (lowercase hex) of each bundle.
    [Serializable]
    public sealed class VersionData
    {
        [SerializeField] private string             gameVersion;
        [SerializeField] private string             assetbundleVersion;
        [SerializeField] private List<FileChecksum> checksums = new List<FileChecksum>();

        public string GameVersion => gameVersion;

        public string AssetbundleVersion => assetbundleVersion;

        public List<FileChecksum> Checksums => checksums;

        public string GetChecksum(string assetBundleName)
        {
            var checksum = checksums.Find(a => a.AssetBundleName == assetBundleName);
            return checksum == null ? string.Empty : checksum.Checksum;
        }

        public static string GetFileName(string gameVersion)
        {
            return "versioning_" + gameVersion + ".json";
        }

        // Null when the folder holds no versioning file for that game version.
        public static VersionData LoadLocal(DirectoryInfo directory, string gameVersion)
        {
            var file = Path.Combine(directory.FullName, GetFileName(gameVersion));
            return File.Exists(file) ? JsonUtility.FromJson<VersionData>(File.ReadAllText(file)) : null;
        }
    }

    [Serializable]
    public sealed class FileChecksum
    {
        [SerializeField] private string assetBundleName;
        [SerializeField] private long   fileSize;
        [SerializeField] private string checksum;

        public string AssetBundleName => assetBundleName;

        public long FileSize => fileSize;

        public string Checksum => checksum;
    }
}
