/*
 * Brings the local asset bundle folder under persistentDataPath in line with the server's version
 * data. LoadVersionData and Update both build the server URL from the config. They then fetch the
 * version file online, or read a cached copy offline, and store it in the shared versionData
 * field; TotalFileSize relies on that field being filled first. When no integrity flag file
 * exists, Update lists bundles that are missing or fail their checksum, optionally filtered by
 * name prefix, prunes unlisted files and downloads the rest. Progress goes out through
 * OnProgressUpdate as a fraction from 0 to 1, and detected failures are stored in Error; the
 * IEnumerator methods are meant to run as Unity coroutines.
 */
using System;
using System.IO;
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using ServerUrl = Torrotor.Framework.AssetBundle.ServerUrl;

namespace AppLaunch
{
    namespace Updater
    {
        public class GameUpdate
        {
			private readonly Func<IConfig> getConfig;
			private readonly string[] excludedBundlePrefix;
			private readonly string[] includedBundlePrefix;

			/// <summary>
			/// Only one of the two prefix arrays is set; the other stays null, and Update picks its
			/// filtering branch by which one is non-null.
			/// </summary>
			public GameUpdate(Func<IConfig> getConfig, string[] filterBundlePrefix, bool isExcluded)
            {
                this.getConfig = getConfig;
                if (isExcluded)
                {
                    this.excludedBundlePrefix = filterBundlePrefix;
                }
                else
                {
                    this.includedBundlePrefix = filterBundlePrefix;
                }
            }

			public event ProgressUpdate OnProgressUpdate;
			public event GenericEventHandler OnDownloadDone;
			public event GenericEventHandler needInternet;
			public event GenericEventHandler OnVersionDataLoaded;

			public VersionData VersionData
			{
				get
				{
					return versionData;
				}
			}

			public GameUpdateException Error { get; private set; }

            /// <summary>
            /// Needs versionData loaded first. Sums the sizes of bundles that are absent or fail
            /// their checksum, taken from all checksums with no prefix filter; GetMissingFiles also
            /// deletes every file that fails its check.
            /// </summary>
            public long TotalFileSize()
            {
                IConfig config = getConfig();
                
                string environment = config.Environment;

                string platformForAssetBundles = PlatformNameUtil.GetPlatformForAssetBundles(Application.platform);
                string assetBundleSource = config.
                    ServerUrl.
                    Combine(environment).
                    Combine("AssetBundles").
                    Combine(platformForAssetBundles).
                    Url;

                if (assetBundleSource.StartsWith("localhost"))
                {
                    assetBundleSource = "http://" + assetBundleSource;
                }
                string assetBundleDestination = Path.Combine(Application.persistentDataPath, Path.Combine("AssetBundles", PlatformNameUtil.GetPlatformForAssetBundles(Application.platform)));

                string assetBundleVersion = versionData.AssetbundleVersion;
                FileDownloader.FileMetaData[] downloadBundles = versionData.
                    Checksums.
                    Select(fileChecksum => new FileDownloader.FileMetaData(assetBundleSource, assetBundleDestination, fileChecksum.AssetBundleName, fileChecksum.FileSize, fileChecksum.Checksum)).
                    ToArray();

                string assetBundleVersionFile = assetBundleVersion;
                FileDownloader.FileMetaData[] missingFiles = new FileDownloader.FileMetaData[0];
                // The version file is appended with size 0 and an empty hash, and it adds to the
                // total only if Checksums has an entry with the same name.
                missingFiles = GetMissingFiles(downloadBundles).
                    Concat(new[] { new FileDownloader.FileMetaData(assetBundleSource, assetBundleDestination, assetBundleVersionFile, 0, string.Empty) }).
                    ToArray();

                long filesize = 0;
                if(missingFiles.Length > 0)
                {
                    foreach(FileDownloader.FileMetaData missingBundle in missingFiles)
                    {
                        string assetbundleName = missingBundle.AssetBundleName;
                        FileChecksum fileChecksum = versionData.Checksums.Find(x => x.AssetBundleName == assetbundleName);

                        if(fileChecksum != null)
                        {
                            filesize += fileChecksum.FileSize;
                        }
                    }
                }

                return filesize;
            }

			/// <summary>
			/// Re-read from Application.internetReachability at the start of each public coroutine,
			/// and again in Update before downloading.
			/// </summary>
			private bool hasInternet = false;
			/// <summary>
			/// Set to 0.1 once LoadVersionData succeeds, so a later Update starts its bar from
			/// there instead of zero.
			/// </summary>
			private double currentProgress = 0;

			public IEnumerator LoadVersionData()
			{
				hasInternet = Application.internetReachability != NetworkReachability.NotReachable;

				// Cleared first so that a failed fetch shows up as null below rather than as
				// earlier data.
				versionData = null;

				IConfig config = getConfig();
			
				string environment = config.Environment;

				string platformForAssetBundles = PlatformNameUtil.GetPlatformForAssetBundles(Application.platform);
				string assetBundleDestination = Path.Combine(Application.persistentDataPath, Path.Combine("AssetBundles", PlatformNameUtil.GetPlatformForAssetBundles(Application.platform)));
				
				string assetBundleSource = config.
					ServerUrl.
						Combine(environment).
						Combine("AssetBundles").
						Combine(platformForAssetBundles).
						Url;
					if (assetBundleSource.StartsWith("localhost"))
					{
									assetBundleSource = "http://" + assetBundleSource;
					}

				string gameVersion = config.GameVersion;

				UpdateProgress(0);

				if (hasInternet)
				{
				// The callback writes the result straight into versionData; FetchVersioningInfo
				// passes null when the download fails.
				yield return FetchVersioningInfo(gameVersion, assetBundleSource, assetBundleDestination, a => versionData = a);

				}
				else
				{
					// Offline, a previously downloaded version file is used. Without one,
					// needInternet fires and Error gets code 601.
					if (File.Exists(Path.Combine(assetBundleDestination, VersionData.GetFileName(gameVersion))))
					{

						versionData = VersionData.LoadLocal(new DirectoryInfo(assetBundleDestination), gameVersion);

					}
					else
					{
						Debug.Log("needInternet - 1");
						if (needInternet != null)
						{
							needInternet();
						}
						Error = new GameUpdateException(601, "No internet :: No internet");
						yield break;
					}
				}

				if (versionData == null)
				{
					Debug.Log("Error no versionData");
					Error = new GameUpdateException(1, "Couldn't versionning info. Error(s) occured. See log for more info.");
					yield break;
				}
			
				UpdateProgress(0.1f);
				currentProgress = 0.1f;
				if (this.OnVersionDataLoaded != null)
				{
					this.OnVersionDataLoaded();
				}
			}

			/// <summary>
			/// Full update pass. It repeats the version-data step itself, so it works without
			/// LoadVersionData having run. It clears Error first, so callers can read Error once it
			/// finishes.
			/// </summary>
			public IEnumerator Update()
			{
				UpdateProgress(currentProgress);
				hasInternet = Application.internetReachability != NetworkReachability.NotReachable;

				Error = null;


				IConfig config = getConfig();

				string platformName = PlatformNameUtil.GetPlatformForAssetBundles(Application.platform);
				Debug.Log("config.Environment: " + config.Environment);

				string assetBundleDestination = Path.Combine(Application.persistentDataPath, Path.Combine("AssetBundles", PlatformNameUtil.GetPlatformForAssetBundles(Application.platform)));
				
				string assetBundleSource = config.
					ServerUrl.
						Combine(config.Environment).
						Combine("AssetBundles").
						Combine(platformName).
						Url;
			
					if (assetBundleSource.StartsWith("localhost"))
					{
									assetBundleSource = "http://" + assetBundleSource;
					}
				string gameVersion = config.GameVersion;
				string assetBundleVersion = config.AssetBundleVersion.VersionName;

				// Points the config's bundle source at the local folder, with backslashes turned
				// into forward slashes, before any download has happened.
				config.AssetBundleSource =  new ServerUrl(assetBundleDestination.Replace("\\", "/"));
				UpdateProgress(0.15);

				versionData = null;
				if (hasInternet)
				{
				yield return FetchVersioningInfo(gameVersion, assetBundleSource, assetBundleDestination, a => versionData = a);
				}
				else
				{
					if (File.Exists(Path.Combine(assetBundleDestination, VersionData.GetFileName(gameVersion))))
					{
						versionData = VersionData.LoadLocal(new DirectoryInfo(assetBundleDestination), gameVersion);
					}
					else
					{
						Debug.Log("needInternet - 1");
						if (needInternet != null)
						{
							needInternet();
						}
						Error = new GameUpdateException(601, "No internet :: No internet");
						yield break;
					}
				}

				if (versionData == null)
				{
					Error = new GameUpdateException(1, "Couldn't versionning info. Error(s) occured. See log for more info.");
					yield break;
				}
				Debug.Log("versionData not null");
				UpdateProgress(0.17);

				// With no bundle version in the config, the server's version is adopted and
				// written back to the config.
				if (string.IsNullOrEmpty(assetBundleVersion))
				{
					config.AssetBundleVersion = new AssetBundleVersion(versionData.AssetbundleVersion);
					assetBundleVersion = versionData.AssetbundleVersion;
				}
				Debug.Log("Asset bundle version: " + assetBundleVersion);

				// Include-prefix installs use a separate flag name, e.g. version 1.2 gives
				// integrity_1.2_retail, so they and unfiltered installs keep separate flags.
				string integrityName = "integrity_" + assetBundleVersion;
				if (includedBundlePrefix != null)
				{
					integrityName += "_retail";
				}


				FileInfo assetBundleIntegrityFlag = new FileInfo(Path.Combine(assetBundleDestination, integrityName));
				bool hasVersion = false;
				// An existing flag means this version already finished downloading, so no file
				// checks or downloads happen below. Offline without the flag, the update stops
				// with code 601.
				if (assetBundleIntegrityFlag.Exists)
				{
					hasVersion = true;
				}
				else
				{
					if (!hasInternet)
					{
						Debug.Log("needInternet - 2");

						if (needInternet != null)
						{
							needInternet();
						}
						Error = new GameUpdateException(601, "No internet :: No internet");
						yield break;
					}
				}
			
				UpdateProgress(0.2);

				// Read again because reachability may have changed while the version file was
				// being fetched.
				hasInternet = Application.internetReachability != NetworkReachability.NotReachable;
				FileDownloader.FileMetaData[] missingFiles = new FileDownloader.FileMetaData[0];
				if (!hasVersion && hasInternet)
				{
					string assetBundleVersionFile = assetBundleVersion;

					FileDownloader.FileMetaData[] downloadBundles = versionData.Checksums.Select(fileChecksum => new FileDownloader.FileMetaData(assetBundleSource, assetBundleDestination, fileChecksum.AssetBundleName, fileChecksum.FileSize, fileChecksum.Checksum)).
                        ToArray();

                    // The version file is appended to every branch's list, so whenever this block
                    // runs there is at least one file to download.
                    if (excludedBundlePrefix == null && includedBundlePrefix == null)
					{
					   missingFiles = GetMissingFiles(downloadBundles).
						Concat(new[] { new FileDownloader.FileMetaData(assetBundleSource, assetBundleDestination, assetBundleVersionFile, 0, string.Empty) }).
						ToArray();
					}
					else if (excludedBundlePrefix != null)
					{

						IEnumerable<FileDownloader.FileMetaData> fileNames = FilterFileNames(excludedBundlePrefix, downloadBundles);
						missingFiles = GetMissingFiles(fileNames).
							Concat(new[] { new FileDownloader.FileMetaData(assetBundleSource, assetBundleDestination, assetBundleVersionFile, 0, string.Empty) }).
							ToArray();
					}
					else if (includedBundlePrefix != null)
					{
						IEnumerable<FileDownloader.FileMetaData> fileNames = FilterIncludedFileNames(includedBundlePrefix, downloadBundles);
						missingFiles = GetMissingFiles(fileNames).
							Concat(new[] { new FileDownloader.FileMetaData(assetBundleSource, assetBundleDestination, assetBundleVersionFile, 0, string.Empty) }).
							ToArray();
					}

					// Confort for UI
					UpdateProgress(0.3f);

					// Keeps every listed bundle, even ones left out by the prefix filter, plus the
					// bundle version file and the version data file. Anything else in the folder
					// is deleted, including integrity flags of other versions.
					List<string> fileNamesToKeep = new List<string>(downloadBundles.Select(a => a.FileName)) { assetBundleVersion, VersionData.GetFileName(gameVersion) };
					ClearUnusedFiles(fileNamesToKeep, assetBundleDestination);

					UpdateProgress (0.38f);
				}
				UpdateProgress(0.4);
				Debug.Log("Checking missing files");

				//Download the file 
				if (missingFiles.Length > 0)
				{

					Debug.Log("AssetBundleSource: " + assetBundleSource);
					Debug.Log("assetBundleDestination: " + assetBundleDestination);
					Debug.Log("number missingFile: " + missingFiles.Length);
					yield return DownloadAssetBundles(missingFiles);

					// Returning here skips both the integrity flag and OnDownloadDone, so the next
					// run checks every file again.
					if (Error != null)
					{


						yield break;
					}

					// Versions starting with dev, in any letter case, never get a flag and are
					// checked again on every Update.
					if (!assetBundleVersion.StartsWith("dev", StringComparison.OrdinalIgnoreCase))
					{
						assetBundleIntegrityFlag.Create().Dispose();
					}
				}

				// Also fires when nothing was downloaded, e.g. when the integrity flag already
				// existed.
				if (OnDownloadDone != null)
				{
					OnDownloadDone();
				}
			}

			/// <summary>
			/// percent is a fraction of the whole update, and the byte counts stay zero except
			/// during downloads.
			/// </summary>
			private void UpdateProgress(double percent, long byteReceived = 0, long byteToReceived = 0)
			{
				if (OnProgressUpdate != null)
				{
					OnProgressUpdate(percent, byteReceived, byteToReceived);
				}
			}

			private IEnumerator DownloadAssetBundles(FileDownloader.FileMetaData[] fileMetaDatas)
			{
                FileDownloader fileDownloader = new FileDownloader(fileMetaDatas);
				fileDownloader.OnProgressionUpdate += OnDownloaderProgress;

				yield return fileDownloader.Download();

                // Each failed file's destination is deleted so that GetMissingFiles lists it again
                // next time.
                FileDownloader.FileDownloadReport[] errors = fileDownloader.FileDownloadReports.Where(a => a.HasError).ToArray();
                if (errors.Length > 0)
				{
					foreach (FileDownloader.FileDownloadReport fileDownloadReport in errors)
					{
									
						Debug.Log("****** " + fileDownloadReport.FileMetaData.AssetBundleName);
						Debug.Log("****** " + fileDownloadReport.FileMetaData.Source);
						Debug.LogException(fileDownloadReport.Error);

						FileInfo file = fileDownloadReport.FileMetaData.Destination;
						if (file.Exists)
						{
							file.Delete();
						}
					}

					Error = new GameUpdateException(1, "Couldn't download missing files. Error(s) occured. See log for more info.");
				}
            }

			private void OnDownloaderProgress(double progress, long bytesDownloaded, long bytesTotal)
			{
				// Maps downloader progress into the 0.4 to 1.0 band, e.g. 0.5 becomes 0.4 + 0.3 =
				// 0.7.
				UpdateProgress(0.4f + (progress * 0.6f), bytesDownloaded, bytesTotal);
			}

			private void OnDownloaderVersionData(double progress, long bytesDownloaded, long bytesTotal)
			{
				// The version file download fills the first tenth of the bar, e.g. 0.5 becomes
				// 0.05.
				UpdateProgress(progress * 0.1f, bytesDownloaded, bytesTotal);
			}

			private IEnumerator FetchVersioningInfo(string gameVersion, string sourceUrl, string destinationUrl, Action<VersionData> callback)
			{


				string versionDataFileName = VersionData.GetFileName(gameVersion);
				Debug.Log("FetchVersioningInfo - file Name: " + versionDataFileName);

				// The version file is requested with size 0 and an empty hash.
				FileDownloader fileDownloader = new FileDownloader(new FileDownloader.FileMetaData(sourceUrl, destinationUrl, versionDataFileName, 0, string.Empty));
				fileDownloader.OnProgressionUpdate += OnDownloaderVersionData;

				yield return fileDownloader.Download();
				Debug.Log("Before fileDownloader.FileDownloadReports");
				FileDownloader.FileDownloadReport[] errors = fileDownloader.FileDownloadReports.Where(a => a.HasError).ToArray();
				if (errors.Length == 0)
				{

					// On success, the file just written is read back from disk by LoadLocal.
					callback(VersionData.LoadLocal(new DirectoryInfo(destinationUrl), gameVersion));
				}
				else
				{
					foreach (FileDownloader.FileDownloadReport error in errors)
					{
						Debug.LogException(error.Error);
					}
					callback(null);
				}
			}

			/// <summary>
			/// A file counts as missing when it is absent, or when FileIntegrityChecker rejects it
			/// against the expected hash; a rejected file is deleted on the spot. The checker is
			/// disposed after the loop.
			/// </summary>
			private IEnumerable<FileDownloader.FileMetaData> GetMissingFiles(IEnumerable<FileDownloader.FileMetaData> fileNames)
			{
				List<FileDownloader.FileMetaData> missingFiles = new List<FileDownloader.FileMetaData>();

				using (FileIntegrityChecker fileIntegrityChecker = new FileIntegrityChecker())
				{
					foreach (FileDownloader.FileMetaData fileName in fileNames)
					{
						if (!fileName.Destination.Exists)
						{
							missingFiles.Add(fileName);
							continue;
						}

						if (!fileIntegrityChecker.Check(fileName.Destination, fileName.Hash))
						{
							fileName.Destination.Delete();
							missingFiles.Add(fileName);
							continue;
						}
					}
				}

				return missingFiles;
			}

			/// <summary>
			/// Lazy filter that drops a bundle whose name starts with any ignored prefix, ignoring
			/// case, e.g. prefix video drops Video_intro. An empty array keeps every bundle.
			/// </summary>
			private IEnumerable<FileDownloader.FileMetaData> FilterFileNames(string[] ignoredPrefixes, IEnumerable<FileDownloader.FileMetaData> fileNames)
			{
				Func<FileDownloader.FileMetaData, bool> filter = fileName =>
				{
					for (int j = 0; j < ignoredPrefixes.Length; j++)
					{
						if (fileName.AssetBundleName.StartsWith(ignoredPrefixes[j], StringComparison.OrdinalIgnoreCase))
						{
							return false;
						}
					}
					return true;
				};
				return fileNames.Where(filter);
			}

			/// <summary>
			/// The reverse of FilterFileNames: a bundle is kept only if some prefix matches, so an
			/// empty array keeps none.
			/// </summary>
			private IEnumerable<FileDownloader.FileMetaData> FilterIncludedFileNames(string[] includedPrefixes, IEnumerable<FileDownloader.FileMetaData> fileNames)
			{
				Func<FileDownloader.FileMetaData, bool> filter = fileName =>
				{
					for (int j = 0; j < includedPrefixes.Length; j++)
					{
						if (fileName.AssetBundleName.StartsWith(includedPrefixes[j], StringComparison.OrdinalIgnoreCase))
						{
							return true;
						}
					}
					return false;
				};
				return fileNames.Where(filter);
			}

			private void ClearUnusedFiles(IEnumerable<string> fileNamesToKeep, string directory)
			{

				// Names are compared as paths relative to the folder with forward slashes, so a
				// nested file matches by its subfolder path.
				IEnumerable<string> filesToDelete = GetFileNamesInDirectory(directory).Where(a => !fileNamesToKeep.Contains(a));
				foreach (string fileToDelete in filesToDelete)
				{
					File.Delete(Path.Combine(directory, fileToDelete));
				}
			}

			private IEnumerable<string> GetFileNamesInDirectory(string directory)
			{
				// The trailing slash makes the Replace strip the folder and its separator, e.g.
				// root/sub/a.bundle becomes sub/a.bundle.
				directory = directory.Replace("\\", "/") + "/";
				return Directory.GetFiles(directory, "*.*", SearchOption.AllDirectories).Select(a => a.Replace("\\", "/").Replace(directory, string.Empty));
			}


			/// <summary>
			/// In this class's own calls, percent runs from 0 to 1.
			/// </summary>
			public delegate void ProgressUpdate(double percent, long byteReceived, long totalByteToReceive);

			/// <summary>
			/// Shared by LoadVersionData, Update and TotalFileSize. It is null until a fetch or
			/// local load succeeds.
			/// </summary>
			VersionData versionData;
			long totalDownloaded = 0;

        }
    }
}
