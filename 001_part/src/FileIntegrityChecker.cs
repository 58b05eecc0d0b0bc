using System;
using System.IO;
using System.Security.Cryptography;

namespace Torrotor.Framework.AssetBundle
{
    public sealed class FileIntegrityChecker : IDisposable
    {
        private readonly VersionData versionData;
        private readonly MD5         md5 = MD5.Create();

        // Check compares a file with the checksum it is given.
        public FileIntegrityChecker() { }

        // Check compares a file with the checksum of the asset bundle it is given, as the versioning data lists it.
        public FileIntegrityChecker(VersionData versionData)
        {
            this.versionData = versionData;
        }

        public bool Check(FileInfo file, string assetBundleNameOrChecksum)
        {
            var expected = versionData != null ? versionData.GetChecksum(assetBundleNameOrChecksum) : assetBundleNameOrChecksum;
            if (string.IsNullOrEmpty(expected) || File.Exists(file.FullName) == false)
                return false;
            using (var stream = File.OpenRead(file.FullName))
            {
                var checksum = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                return string.Equals(checksum, expected, StringComparison.OrdinalIgnoreCase);
            }
        }

        public void Dispose()
        {
            md5.Dispose();
        }
    }
}
