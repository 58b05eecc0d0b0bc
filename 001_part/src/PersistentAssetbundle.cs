/*
 * Keeps a local copy of asset bundles under the app's persistent data folder in step with a server
 * folder chosen per platform. The constructor works out the source URL and destination folder and
 * stores the logger and coroutine starter in static fields, so they are shared by every instance
 * and replaced by the newest one. Each public request method builds a request object, starts its
 * coroutine right away and returns it, so callers can poll Complete, Success and Error or yield on
 * it. The request objects share GetMissingFiles, which finds bundles absent or corrupt on disk,
 * and DownloadProcess, which downloads files with retries and writes them to disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Torrotor.Framework.AssetBundle
{
    using UnityEngine;
    using UnityEngine.Networking;
    using ILogger = UnityEngine.ILogger;

    public sealed class PersistentAssetbundle
    {
        private readonly string        persistentPathFullName;
        private static   Func<IEnumerator, Coroutine> StartCoroutine;
        private          IServerUrl    SourceUrl { get; set; }
        private          static Logger log;

        public PersistentAssetbundle(CoroutineRunner coroutineRunner,IServerUrl baseUrl, ILogger logger, Logger.LogLevel logLevel, bool addPlatformToDestinationPath)
        {
            log = new Logger(logger, logLevel);
            // The nested request classes are static-free objects but call this static delegate, so
            // they start coroutines through whichever runner the latest constructor supplied.
            StartCoroutine                    = a => coroutineRunner(a);
            var platformName                  = PlatformNameUtil.GetPlatformForAssetBundles(Application.platform);
            SourceUrl         = baseUrl.Combine(platformName);
            // Everything lives under persistentDataPath/AssetBundles; the server URL always gets
            // the platform segment, the local path only when addPlatformToDestinationPath is set.
            PersistentRoot = new DirectoryInfo(Path.Combine(Application.persistentDataPath, "AssetBundles"));
            if (addPlatformToDestinationPath)
                PersistentPath = PersistentRoot.CreateSubdirectory(platformName);
            else
                PersistentPath = PersistentRoot;
            
            // Cached as a string because the download and clean-up code builds file paths and
            // compares relative names by string.
            persistentPathFullName = PersistentPath.FullName;
            
            log.Trace(new Log(()=>$"Platform: {platformName}"));
            log.Trace(new Log(()=> $"SourceUrl: {SourceUrl}"));
            log.Trace(new Log(()=> $"PersistentPath: {PersistentPath}"));
        }

        public DirectoryInfo PersistentPath { get; private set; }
        public DirectoryInfo PersistentRoot { get; private set; }


        /// <summary>
        /// The sync starts at once; the returned request finishes later. Locally saved version data
        /// for gameVersion supplies the checksums that become part of each stored file name.
        /// </summary>
        public ISyncLocalFilesRequest SyncLocalFiles(IAssetBundleVersion version, string gameVersion, int maxRetryAttempt, bool checkFileIntegrity,  Predicate<string> fileFilterPredicate = null)
        {
            log.Info(new Log(()=> $"SyncLocalFiles -- version:{version.VersionName}, maxRetry:{maxRetryAttempt}"));
            var result = new SyncLocalFilesRequest(PersistentPath, fileFilterPredicate, version.VersionName, SourceUrl, checkFileIntegrity, VersionData.LoadLocal(PersistentPath, gameVersion));
            StartCoroutine(result.Sync(maxRetryAttempt));
            return result;
        }


        /// <summary>
        /// Downloads the manifest named after the version from SourceUrl into the local folder
        /// under the same name.
        /// </summary>
        public IFetchFileRequest FetchManifest(int maxRetryAttempt, IAssetBundleVersion version)
        {
            log.Info(new Log(()=>$"FetchManifest -- maxRetry:{maxRetryAttempt}"));
            var result = new FetchFileRequest(persistentPathFullName, SourceUrl);
            StartCoroutine(result.Fetch(maxRetryAttempt, version.VersionName));
            return result;
        }

        /// <summary>
        /// Downloads the version data file whose name VersionData derives from gameVersion, stored
        /// next to the bundles.
        /// </summary>
        public IFetchFileRequest FetchVersioningInfo(string gameVersion,int maxRetryAttempt)
        {
            log.Info(new Log(()=>$"FetchVersioningInfo -- maxRetry:{maxRetryAttempt}"));
            var result = new FetchFileRequest(persistentPathFullName, SourceUrl);
            StartCoroutine(result.Fetch(maxRetryAttempt, VersionData.GetFileName(gameVersion)));
            return result;
        }

        /// <summary>
        /// With forceVersionManifestDownload the request first downloads the version manifest;
        /// otherwise it only reads a manifest already on disk and fails if none is there.
        /// </summary>
        public IHasVersionRequest HasVersion(IAssetBundleVersion version, string gameVersion, bool forceVersionManifestDownload, int maxRetryAttempt, bool checkFileIntegrity, Predicate<string> fileFilterPredicate = null)
        {
            log.Info(new Log(()=>$"HasVersion -- version:{version.VersionName}, forceVersionManifestDownload:{forceVersionManifestDownload}, maxRetryAttempt:{maxRetryAttempt}"));
            var hasVersion = forceVersionManifestDownload ? 
                new HasVersionRequest(PersistentPath, fileFilterPredicate, version.VersionName, SourceUrl, maxRetryAttempt, VersionData.LoadLocal(PersistentPath, gameVersion))
                : new HasVersionRequest(PersistentPath, fileFilterPredicate, version.VersionName, SourceUrl, VersionData.LoadLocal(PersistentPath, gameVersion));
            StartCoroutine(hasVersion.Process());
            return hasVersion;
        }

        /// <summary>
        /// Reads the manifest from the server, not the local copy, and passes false for integrity,
        /// so existing files count as present whatever their content; the list is handed to
        /// callback once the manifest has loaded.
        /// </summary>
        public IEnumerator GetMissingFiles(IAssetBundleVersion version, string gameVersion, Predicate<string> fileFilterPredicate, Action<List<DownloadFileMetadata>> callback)
        {
            var manifestInstance = new ManifestInstance(SourceUrl.Combine(version.VersionName).Url);
            yield return StartCoroutine(manifestInstance.Load());
            var missingFiles     = GetMissingFiles(manifestInstance, SourceUrl, persistentPathFullName, fileFilterPredicate, false, null, VersionData.LoadLocal(PersistentPath, gameVersion));
            manifestInstance.Unload();
            callback(missingFiles);
        }

        public IEnumerator ClearUnusedFiles(IAssetBundleVersion version, string gameVersion)
        {
            var manifestInstance = new ManifestInstance(SourceUrl.Combine(version.VersionName).Url);
            yield return StartCoroutine(manifestInstance.Load());
            var versionData              = VersionData.LoadLocal(PersistentPath, gameVersion);
            // Bundle names are suffixed with the checksum from local version data, matching the
            // names GetMissingFiles writes to disk.
            var filesToKeep              = new List<string>(manifestInstance.GetAllAssetBundles().Select(a => a + "_" + versionData.GetChecksum(a))){version.VersionName, VersionData.GetFileName(gameVersion)};
            var pathFullName             = persistentPathFullName.Replace("\\", "/") + "/";
            // ToDictionary throws ArgumentException if two kept names are equal.
            var requiredAssetbundleNames = filesToKeep.ToDictionary(a => a, a => true);
            var unusedFiles              = PersistentPath.GetFiles("*.*", SearchOption.AllDirectories).Where(a => requiredAssetbundleNames.ContainsKey(a.FullName.Replace("\\","/").Replace(pathFullName,string.Empty)) == false);
            foreach (var file in unusedFiles)
            {
                file.Delete();
            }
            manifestInstance.Unload();
        }

        /// <summary>
        /// Builds the download list for one manifest: each bundle that passes the filter and has no
        /// valid local file yields one entry pointing from the server file to the local file of the
        /// same name.
        /// </summary>
        private static List<DownloadFileMetadata> GetMissingFiles(ManifestInstance manifestInstance, IServerUrl sourceUrl, string persistentPath, Predicate<string> fileFilterPredicate, bool checkIntegrity, FileIntegrityChecker integrityChecker, VersionData versionData)
        {
            log.Info(new Log(() => "GetMissingFiles -- "));
            var missingFiles = new List<DownloadFileMetadata>();
            foreach (var assetBundleName in manifestInstance.GetAllAssetBundles())
            {
                if (fileFilterPredicate != null && fileFilterPredicate(assetBundleName) == false)
                    continue;

                // The checksum in the name means a changed bundle gets a new file name, so a stale
                // copy is simply not found and is later removed by the clean-up.
                var fileName    = assetBundleName + "_" + versionData.GetChecksum(assetBundleName);
                var destination = new FileInfo(Path.Combine(persistentPath, fileName));
                // A bundle name that resolves outside the local folder, for example through ".."
                // segments, is logged and skipped rather than downloaded.
                if (IsInsideFolder(destination, persistentPath) == false)
                {
                    log.Info(new Log(() => $"GetMissingFiles -- skipping asset bundle outside of {persistentPath}: {assetBundleName}"));
                    continue;
                }
                if (destination.Exists)
                {
                    // Without the integrity flag any existing file counts as valid; callers that
                    // pass true also pass a non-null checker.
                    if (checkIntegrity == false)
                        continue;
                    if (integrityChecker.Check(destination, assetBundleName))
                        continue;
                    // A file that fails the check is deleted here so it is downloaded again, even
                    // by callers that only ask whether a version is present.
                    destination.Delete();
                }

                missingFiles.Add(new DownloadFileMetadata(sourceUrl.Combine(fileName), destination, assetBundleName));
            }

            // The message builder logs each missing URL as a side effect whenever it is evaluated,
            // then returns the count line.
            log.Trace(new Log(() =>
            {
                foreach (var file in missingFiles)
                {
                    log.Trace(new Log(() => file.Source.Url));
                }
                return $"GetMissingFiles -- Count: {missingFiles.Count}";
            }));
            return missingFiles;
        }

        /// <summary>
        /// Appending a separator to the trimmed folder makes the prefix test exact: for folder
        /// /d/Bundles, /d/Bundles2/x does not match. FileInfo.FullName is already normalized, and
        /// the comparison is ordinal, so case matters.
        /// </summary>
        private static bool IsInsideFolder(FileInfo file, string folder)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return file.FullName.StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Pairs a server URL with a local file. AssetBundleName is the manifest name the integrity
        /// checker looks up; files that are not bundles, like manifests, get an empty name.
        /// </summary>
        public sealed class DownloadFileMetadata
        {
            public DownloadFileMetadata(IServerUrl source, FileInfo destination) : this(source, destination, string.Empty)
            {
                
            }

            public DownloadFileMetadata(IServerUrl source, FileInfo destination, string assetBundleName)
            {
                Source = source;
                Destination = destination;
                AssetBundleName = assetBundleName;
            }

            public FileInfo Destination { get; private set; }
            public IServerUrl Source { get; private set; }
            public string AssetBundleName { get; private set; }
        }

        /// <summary>
        /// Downloads a single file. MoveNext returns true until Complete, so a caller can yield on
        /// it inside a coroutine to wait; an empty Error array means success.
        /// </summary>
        private sealed class FetchFileRequest : IFetchFileRequest
        {
            private readonly string persistentPathFullName;
            private readonly IServerUrl              sourceUrl;
            private string[]                         error;

            public FetchFileRequest(string persistentPathFullName, IServerUrl sourceUrl)
            {
                this.persistentPathFullName = persistentPathFullName;
                this.sourceUrl     = sourceUrl;
                error              = new string[]{};
            }

            public IEnumerator Fetch(int maxRetryAttempt, string fileName)
            {
                var destination       = new FileInfo(Path.Combine(persistentPathFullName, fileName));
                var downloadProcess = new DownloadProcess(new []{new DownloadFileMetadata(sourceUrl.Combine(fileName), destination)}, maxRetryAttempt);
                
                // Yielding an IEnumerator inside a Unity coroutine runs it as a nested coroutine,
                // so DownloadProcess.MoveNext is called each frame until it returns false.
                yield return downloadProcess;

                // The report is read before Dispose, which releases the requests.
                var downloadReport = downloadProcess.DownloadReport;
                downloadProcess.Dispose();
                if (downloadReport.Success == false)
                {
                    error = downloadReport.Error;
                }

                Complete = true;
            }

            public bool      MoveNext() { return !Complete; }
            public void      Reset()    { }
            public object    Current    { get { return null; } }

            public bool   Complete { get; private set; }
            public string[] Error { get { return error; } }
            public bool   Success { get { return error.Length == 0; } }
        }

        /// <summary>
        /// Answers whether every wanted bundle of a version is already on disk and intact,
        /// optionally downloading the version manifest first.
        /// </summary>
        private class HasVersionRequest : IHasVersionRequest
        {
            private DirectoryInfo PersistentPath;
            private string                         versionName;
            private string                         persistentPathFullName;
            private Predicate<string>            fileFilterPredicate;
            private IServerUrl                       sourceUrl;
            private readonly int maxRetryAttempt;
            private readonly VersionData             versionData;
            private string[]                         error;
            private bool downloadMainManifest;
            private FileIntegrityChecker integrityChecker;


            /// <summary>
            /// Used when the manifest must be downloaded first; the retry count applies only to
            /// that download.
            /// </summary>
            public HasVersionRequest(DirectoryInfo persistentPath, Predicate<string> fileFilterPredicate, string versionName, IServerUrl sourceUrl, int maxRetryAttempt, VersionData versionData)
            {
                this.versionName        = versionName;
                this.sourceUrl          = sourceUrl;
                this.maxRetryAttempt    = maxRetryAttempt;
                this.versionData        = versionData;
                PersistentPath               = persistentPath;
                persistentPathFullName = PersistentPath.FullName;
                this.fileFilterPredicate    = fileFilterPredicate;
                error                   = new string[]{};
                HasVersion              = false;
                downloadMainManifest    = true;
                // Integrity checks happen only when local version data was found; without it
                // existing files are taken as valid.
                if (this.versionData != null)
                    integrityChecker = new FileIntegrityChecker(versionData);
            }

            /// <summary>
            /// Used when the local manifest is trusted as is; maxRetryAttempt keeps its default of
            /// zero and no download takes place.
            /// </summary>
            public HasVersionRequest(DirectoryInfo persistentPath,Predicate<string> fileFilterPredicate, string versionName, IServerUrl sourceUrl, VersionData versionData)
            {
                this.versionName        = versionName;
                this.sourceUrl          = sourceUrl;
                this.versionData        = versionData;
                PersistentPath               = persistentPath;
                persistentPathFullName = PersistentPath.FullName;
                this.fileFilterPredicate    = fileFilterPredicate;
                error                   = new string[]{};
                HasVersion              = false;
                downloadMainManifest    = false;
                if (this.versionData != null)
                    integrityChecker = new FileIntegrityChecker(versionData);
            }

            public IEnumerator Process()
            {
                var manifestFile      = new FileInfo(Path.Combine(persistentPathFullName, versionName));
                // Building the DownloadProcess sends nothing: its requests start on the first
                // MoveNext, so when the download is not forced no request is issued.
                var downloadProcess = new DownloadProcess(new []{new DownloadFileMetadata(sourceUrl.Combine(versionName), manifestFile)}, maxRetryAttempt);

                // The download result is not inspected; whether the manifest file exists
                // afterwards decides success.
                if (downloadMainManifest)
                    yield return downloadProcess;

                if (manifestFile.Exists == false)
                {
                    error = new []{"Version manifest doesn't exist at: " + manifestFile.FullName};
                    Complete = true;
                    yield break;
                }
                
                // Loads the manifest from the local copy through a file URL, unlike Sync, which
                // loads it from the server.
                var manifestInstance = new ManifestInstance("file://" + Path.Combine(persistentPathFullName, versionName));
                yield return StartCoroutine(manifestInstance.Load());

                var missingFiles     = GetMissingFiles(manifestInstance, sourceUrl, persistentPathFullName, fileFilterPredicate, integrityChecker != null, integrityChecker,versionData);
                manifestInstance.Unload();
                
                // True only when no filtered bundle is missing or corrupt; corrupt files found
                // here have already been deleted.
                HasVersion = missingFiles.Count == 0;
                Complete    = true;
            }


            public bool                       MoveNext()     { return !this.Complete; }
            public void                       Reset()        { }
            public object                     Current        { get { return null; } }

            public bool                       Complete       { get; private set; }
            public float                      Progress       { get; private set; }
            public event Action<float>        OnProgress;
            public bool                       Success        { get { return Error.Length == 0; } }
            public string[]                   Error          { get { return error; } }
            public bool                       HasVersion     { get; private set; }

        }

        /// <summary>
        /// Brings the local folder in line with one version: downloads its manifest, removes files
        /// it no longer lists, downloads missing bundles and optionally verifies them.
        /// </summary>
        private class SyncLocalFilesRequest : ISyncLocalFilesRequest
        {
            private DirectoryInfo PersistentPath;
            private string                         versionName;
            private string                         persistentPathFullName;
            private Predicate<string>            fileFilterPredicate;
            private IServerUrl                       sourceUrl;
            private readonly bool checkFileIntegrity;
            private readonly VersionData             versionData;
            private string[]                         error;
            private FileIntegrityChecker integrityChecker;

            public SyncLocalFilesRequest(DirectoryInfo persistentPath, Predicate<string> fileFilterPredicate, string versionName, IServerUrl sourceUrl, bool checkFileIntegrity, VersionData versionData)
            {
                this.versionName       = versionName;
                this.sourceUrl         = sourceUrl;
                this.checkFileIntegrity = checkFileIntegrity;
                this.versionData = versionData;
                PersistentPath              = persistentPath;
                persistentPathFullName = PersistentPath.FullName;
                this.fileFilterPredicate    = fileFilterPredicate;
                error                  = new string[]{};
                // The checker exists only when integrity checking is asked for, matching every
                // later use, which is guarded by the same flag.
                if (checkFileIntegrity)
                    integrityChecker = new FileIntegrityChecker(versionData);
            }

            /// <summary>
            /// Steps run in order: manifest download, stopping with its error if it fails; manifest
            /// load; missing-file scan; clean-up; bundle download with progress; then checks of the
            /// newly downloaded files.
            /// </summary>
            public IEnumerator Sync(int maxRetryAttempt)
            {
                var manifestFile      = new FileInfo(Path.Combine(persistentPathFullName, versionName));
                var downloadProcess = new DownloadProcess(new []{new DownloadFileMetadata(sourceUrl.Combine(versionName), manifestFile)}, maxRetryAttempt);
                
                yield return downloadProcess;

                var downloadReport = downloadProcess.DownloadReport;
                downloadProcess.Dispose();
                if (downloadReport.Success == false)
                {
                    error = downloadReport.Error;
                    Complete = true;
                    yield break;
                }

                var manifestInstance = new ManifestInstance(sourceUrl.Combine(versionName).Url);
                yield return StartCoroutine(manifestInstance.Load());
                var missingFiles     = GetMissingFiles(manifestInstance, sourceUrl, 
                    persistentPathFullName, fileFilterPredicate, checkFileIntegrity, integrityChecker, versionData);

                // Keeps bundles under their checksum names plus the manifest and the version data
                // file named after the game version stored in the local version data.
                var filesToKeep      = new List<string>(manifestInstance.GetAllAssetBundles().Select(a => a + "_" + versionData.GetChecksum(a))){versionName, VersionData.GetFileName(versionData.GameVersion)};
                // Clean-up runs before the bundle download, so outdated checksum-named copies are
                // gone before new ones arrive.
                ClearUnusedFiles(filesToKeep);

                manifestInstance.Unload();
                downloadProcess = new DownloadProcess(missingFiles, maxRetryAttempt);
                // This adds the handlers subscribed to this request at this moment; handlers added
                // later are not forwarded, and if none exist nothing is added.
                downloadProcess.OnProgress += OnProgress;
                yield return downloadProcess;
                downloadProcess.OnProgress -= OnProgress;
                downloadReport = downloadProcess.DownloadReport;
                downloadProcess.Dispose();
                if (downloadReport.Success == false)
                {
                     error = downloadReport.Error;
                }
                else
                {
                    // Only files downloaded in this run are checked here; files already present
                    // were checked in GetMissingFiles.
                    if (checkFileIntegrity)
                    {
                        var errors = new List<string>();
                        foreach (var metadata in missingFiles)
                        {
                            if (integrityChecker.Check(metadata.Destination, metadata.AssetBundleName) == false)
                            {
                                errors.Add("Corrupted File: " + metadata.Destination );
                            }
                        }
                        // Any corrupt download replaces the error list, making Success false while
                        // Complete still becomes true.
                        if (errors.Count > 0)
                            error = errors.ToArray();

                        if (integrityChecker != null)
                            integrityChecker.Dispose();
                    }
                }

                Complete = true;
            }

            /// <summary>
            /// Same rule as the outer ClearUnusedFiles: a file survives only if its path relative
            /// to PersistentPath, with forward slashes, is in filesToKeep.
            /// </summary>
            private void ClearUnusedFiles(IEnumerable<string> filesToKeep)
            {
                var pathFullName               = persistentPathFullName.Replace("\\", "/") + "/";
                var requiredAssetbundleNames = filesToKeep.ToDictionary(a => a,a=>true);
                var unusedFiles                = PersistentPath.GetFiles("*.*", SearchOption.AllDirectories).Where(a => requiredAssetbundleNames.ContainsKey(a.FullName.Replace("\\","/").Replace(pathFullName,string.Empty)) == false);
                foreach(var file in unusedFiles)
                {
                    file.Delete();
                }
            }

            public bool                       MoveNext()     { return !this.Complete; }
            public void                       Reset()        { }
            public object                     Current        { get { return null; } }

            public bool                       Complete       { get; private set; }
            public float                      Progress       { get; private set; }
            public event Action<float>        OnProgress;
            public bool                       Success        { get { return Error.Length == 0; } }
            public string[]                   Error          { get { return error; } }

        }

        /// <summary>
        /// An enumerator driven by a Unity coroutine. The first MoveNext starts every request at
        /// once; later calls poll them, write finished files, retry failures and report progress
        /// until nothing is pending.
        /// </summary>
        private class DownloadProcess : IEnumerator, IDisposable
        {
            public event    Action<float>               OnProgress = a => { };
            private readonly int                        maxRetry;
            private         List<FileDownloadStatus>    fileDownloadStatus;
            /// <summary>
            /// Positions in fileDownloadStatus of files still pending; entries leave this list on
            /// success or final failure but stay in fileDownloadStatus for the report.
            /// </summary>
            private         List<int>                   indexes;
            /// <summary>
            /// Holds the current stage: first the start-up lambda, then Process.
            /// </summary>
            private         Func<bool>                      process;
            private InternalDownloadReport              downloadReport;
            private         int                         fileCount;

            public DownloadProcess(IEnumerable<DownloadFileMetadata> files, int maxRetry)
            {
                this.maxRetry = maxRetry;
                fileDownloadStatus = new List<FileDownloadStatus>();
                indexes          = new List<int>();
                // Deferred so that no request is sent until the enumerator is first advanced.
                process          = BeginDownload(files);
            }

            private Func<bool> BeginDownload(IEnumerable<DownloadFileMetadata> files)
            {
                return () =>
                {
                    foreach (var file in files)
                    {
                        var fileInfo = file.Destination;
                        // The parent folder is created up front so that writing the file later
                        // cannot fail for a missing directory.
                        if (fileInfo.Directory != null) fileInfo.Directory.Create();
                        var downloadStatus = new FileDownloadStatus(file.Source.Url, fileInfo);
                        fileDownloadStatus.Add(downloadStatus);
                        // Indexes start as 0..n-1, one per status in the same order.
                        indexes.Add(indexes.Count);
                    }

                    fileCount = fileDownloadStatus.Count;

                    // Later MoveNext calls go straight to polling.
                    process = Process;
                    // Returning true makes the coroutine wait one more frame even when no files
                    // were given; the next Process call then finds nothing pending and finishes.
                    return true;
                };
            }

            private bool Process()
            {
                var currentProgress = 0f;
                for (var i = 0; i < indexes.Count; i++)
                {
                    var index = indexes[i];
                    var downloadStatus = fileDownloadStatus[index];

                    if (downloadStatus.Complete)
                    {
                        if (downloadStatus.Success)
                        {
                            // After RemoveAt the next element shifts into slot i, so i is
                            // decremented to avoid skipping it.
                            indexes.RemoveAt(i);
                            i--;
                            log.Trace(new Log(() => $"Creating file: {downloadStatus.Destination} from url {downloadStatus.Url}"));
                            // FileInfo.Create overwrites any existing file, so the bytes fully
                            // replace old content.
                            using (var file = downloadStatus.Destination.Create())
                            {
                                var bytes = downloadStatus.Data;
                                file.Write(bytes, 0, bytes.Length);
                            }
                        }
                        else if (downloadStatus.RetryCount <= maxRetry)
                        {
                            // Retries continue while RetryCount <= maxRetry: with maxRetry 2,
                            // counts 0, 1 and 2 each trigger a retry and count 3 stops, giving
                            // four attempts in total.
                            downloadStatus.Retry();
                        }
                        else
                        {
                            // The failed status stays in fileDownloadStatus, so its error ends up
                            // in the report.
                            log.Trace(new Log(() => $"Failed downloading file: {downloadStatus.Destination} from url {downloadStatus.Url}. Error: {downloadStatus.Error}"));
                            indexes.RemoveAt(i);
                            i--;
                        }
                    }
                    else
                    {
                        // Only unfinished requests add partial progress, each clamped to 0..1; a
                        // file that just failed and was resent adds nothing on this pass.
                        currentProgress += Mathf.Clamp01(downloadStatus.Progress);
                    }
                }

                var pendingItems = indexes.Count;
                
                // Finished files count as whole units. Example: 4 files, 1 written, 1 at 0.5 and 2
                // at 0 gives pending 3 and (0.5 + 1) / 4 = 0.375; zero files gives 0.
                var progress      = fileCount == 0 ? 0 : (currentProgress + (fileCount - pendingItems)) / fileCount;
                OnProgress(progress);

                var done = pendingItems == 0;
                if (done)
                {
                    // Errors come from every status whose latest request failed, so a file that
                    // succeeded on retry adds none.
                    downloadReport = new InternalDownloadReport(fileDownloadStatus.Where(a => a.Success == false).Select(a => a.Error).ToArray());
                }

                // Returning false ends the wait of the coroutine yielding on this process.
                return !done;
            }

            /// <summary>
            /// Tracks one file's download; the GET request is sent as soon as it is constructed.
            /// </summary>
            private sealed class FileDownloadStatus : IDisposable
            {
                private readonly string sourceUrl;

                public FileInfo Destination { get; private set; }

                private UnityWebRequest Request { get;              set; }

                public FileDownloadStatus(string sourceUrl, FileInfo destination)
                {
                    this.sourceUrl = sourceUrl;
                    Destination    = destination;
                    log.Trace(new Log(()=>$"Downloading: {sourceUrl} to {destination}"));
                    SendRequest();
                }

                /// <summary>
                /// A UnityWebRequest can only be sent once, so each attempt creates a new one.
                /// </summary>
                private void SendRequest()
                {
                    Request = UnityWebRequest.Get(sourceUrl);
                    Request.Send();
                }

                public bool   Complete     { get { return Request.isDone; } }
                /// <summary>
                /// Both flags are false until the request is done, so this reads true before
                /// completion; Process reads it only after Complete.
                /// </summary>
                public bool   Success      { get { return Request.isNetworkError == false && Request.isHttpError == false; } }
                public string Error        { get { return "Error while downloading : " + Request.url + " --> " + Request.error; } }
                public float  Progress     { get { return Request.downloadProgress; } }
                public int    RetryCount   { get; private set; }
                /// <summary>
                /// Failed downloads yield an empty array rather than the handler's data.
                /// </summary>
                public byte[] Data         { get { return Success ? Request.downloadHandler.data : new byte[0]; } }
                public string Url          { get { return sourceUrl; } }

                public void Dispose()
                {
                    if (Request != null)
                    {
                        Request.Dispose();
                        Request = null;
                    }
                }

                public void Retry()
                {
                    RetryCount++;
                    SendRequest();
                }
            }

            /// <summary>
            /// Delegates to the current stage, so the first call starts downloads and later calls
            /// poll them.
            /// </summary>
            public bool MoveNext()
            {
                return process();
            }

            public void Reset() { }

            public object Current { get { return null; } }

            /// <summary>
            /// Null until Process finds nothing pending; callers read it after yielding on the
            /// process.
            /// </summary>
            public IDownloadReport DownloadReport
            {
                get { return downloadReport; }
            }

            /// <summary>
            /// Disposes each request and clears the lists and stage, so the process cannot be
            /// advanced afterwards; the report field is kept.
            /// </summary>
            public void Dispose()
            {
                foreach (var status in fileDownloadStatus)
                {
                    status.Dispose();
                }

                fileDownloadStatus = null;
                indexes            = null;
                process            = null;
            }

            /// <summary>
            /// Success is derived once from the error list: empty means every file downloaded.
            /// </summary>
            private sealed class InternalDownloadReport : IDownloadReport
            {
                public bool     Success { get; private set; }
                public string[] Error   { get; private set; }

                public InternalDownloadReport(string[] error)
                {
                    Error   = error;
                    Success = Error.Length == 0;
                }
            }
        }
    }
}
