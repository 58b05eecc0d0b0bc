/*
 * Downloads a list of files one at a time straight to disk, records a report per file and raises
 * progress measured against the sizes the metadata declares. Download is a coroutine: for each
 * file it creates the destination folder, streams the response into the file and reports progress
 * every frame. It then checks the result and, when a hash is given, the file's MD5 through one
 * shared FileIntegrityChecker. A failure doesn't stop the loop; it becomes the Error of that
 * file's report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Torrotor.Framework.AssetBundle
{
    using UnityEngine.Networking;

    // Downloads files one after the other, checking each against its checksum when it has one.
    public sealed class FileDownloader
    {
        private readonly FileMetaData[]           files;
        /// <summary>
        /// Filled in download order, one entry per finished file; it is never cleared, so a second
        /// Download appends more.
        /// </summary>
        private readonly List<FileDownloadReport> reports = new List<FileDownloadReport>();

        public FileDownloader(params FileMetaData[] files)
        {
            this.files = files;
        }

        // progress (0..1), bytes downloaded and bytes to download, counted by the sizes the metadata gives
        public event Action<double, long, long> OnProgressionUpdate;

        public IEnumerable<FileDownloadReport> FileDownloadReports => reports;

        public IEnumerator Download()
        {
            // The sum of the declared sizes; when it is 0, Report falls back to counting files.
            var total = files.Sum(a => a.FileSize);
            long done = 0;
            // One checker serves every file and is disposed when the loop ends.
            using (var integrityChecker = new FileIntegrityChecker())
            {
                for (var i = 0; i < files.Length; i++)
                {
                    var file = files[i];
                    Directory.CreateDirectory(file.Destination.DirectoryName);
                    using (var request = new UnityWebRequest(file.Source))
                    {
                        request.downloadHandler = new DownloadHandlerFile(file.Destination.FullName);
                        var operation = request.SendWebRequest();
                        while (operation.isDone == false)
                        {
                            // Bytes are capped at the declared size so a file larger than its
                            // metadata can't overstate progress; for example, 150 bytes of a
                            // 100-byte file after 300 done reports 400.
                            Report(i, done + Math.Min((long) request.downloadedBytes, file.FileSize), total);
                            yield return null;
                        }
                        Exception error = null;
                        // A failed request skips the hash check, and its report carries the
                        // request's error text.
                        if (request.result != UnityWebRequest.Result.Success)
                            error = new IOException("Error while downloading " + file.Source + ": " + request.error);
                        else if (string.IsNullOrEmpty(file.Hash) == false && integrityChecker.Check(file.Destination, file.Hash) == false)
                            error = new IOException("Checksum mismatch: " + file.Source);
                        reports.Add(new FileDownloadReport(file, error));
                        done += file.FileSize;
                    }
                }
            }
            Report(files.Length, done, total);
        }

        private void Report(int filesDone, long bytesDownloaded, long bytesTotal)
        {
            if (OnProgressionUpdate == null)
                return;
            // The byte ratio is capped at 1; with a total of 0, 2 of 4 files gives 0.5, and
            // Math.Max keeps an empty list from dividing by zero.
            var progress = bytesTotal > 0 ? Math.Min(1.0, (double) bytesDownloaded / bytesTotal) : (double) filesDone / Math.Max(1, files.Length);
            OnProgressionUpdate(progress, bytesDownloaded, bytesTotal);
        }

        public sealed class FileMetaData
        {
            // A file named <assetBundleName>_<checksum>, or <assetBundleName> when it has no checksum, at sourceUrl.
            public FileMetaData(string sourceUrl, string destinationDir, string assetBundleName, long fileSize, string checksum)
            {
                AssetBundleName = assetBundleName;
                FileSize        = fileSize;
                Hash            = checksum;
                // For example, ui with checksum ab12 becomes ui_ab12, fetched from
                // sourceUrl/ui_ab12 (a trailing slash trimmed) and saved in destinationDir.
                FileName        = string.IsNullOrEmpty(checksum) ? assetBundleName : assetBundleName + "_" + checksum;
                Source          = sourceUrl.TrimEnd('/') + "/" + FileName;
                destinationPath = Path.Combine(destinationDir, FileName);
            }

            private readonly string destinationPath;

            public string   AssetBundleName { get; private set; }
            public string   FileName        { get; private set; }
            public string   Source          { get; private set; }
            public long     FileSize        { get; private set; }
            public string   Hash            { get; private set; }
            public FileInfo Destination     => new FileInfo(destinationPath);
        }

        public sealed class FileDownloadReport
        {
            public FileDownloadReport(FileMetaData fileMetaData, Exception error)
            {
                FileMetaData = fileMetaData;
                Error        = error;
            }

            public FileMetaData FileMetaData { get; private set; }
            public Exception    Error        { get; private set; }
            public bool         HasError     => Error != null;
        }
    }
}
