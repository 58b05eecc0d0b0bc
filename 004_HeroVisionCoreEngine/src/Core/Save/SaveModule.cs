/*
 * Stores save data as files under Application.persistentDataPath/Save, with one subdirectory per
 * SaveId named by its ToString. GetSubSaveHandle creates one SaveHandle per id and caches it. Each
 * handle resolves file names inside its directory and calls the static helpers here, which write
 * JSON through JsonUtility or binary through the shared BinaryFormatter. Loading a missing file
 * through a handle first saves a new T() there, so the load finds a file to read. Dispose clears
 * the cache and the shared formatter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Object = UnityEngine.Object;

namespace HeroVisionCore.Engine.Save
{
    internal class SaveModule : ISaveModule, IDisposable
    {
        #region private static

        /// <summary>
        /// Static, so every SaveModule shares it: each constructor replaces it, and Dispose sets it
        /// to null, after which binary loads and saves throw.
        /// </summary>
        private static BinaryFormatter binaryFormatter;

        #endregion

        #region private

        private DirectoryInfo saveDirectory;
        /// <summary>
        /// Values are SaveHandle instances typed as object and cast to ISaveHandle on the way out.
        /// </summary>
        private Dictionary<SaveId, object> saveHandleById;
        private SaveId globalSaveId;

        #endregion

        #region constructor / Init

        public SaveModule()
        {
            globalSaveId = new SaveId("global");

            saveDirectory = new DirectoryInfo(Path.Combine(UnityEngine.Application.persistentDataPath, "Save"));
            binaryFormatter = new BinaryFormatter();
            saveHandleById = new Dictionary<SaveId, object>();
        }

        #endregion

        #region Dispose
        public void Dispose()
        {
            globalSaveId = SaveId.Invalid;

            saveDirectory = null;
            binaryFormatter = null;
            saveHandleById.Clear();
            saveHandleById = null;
        }
        #endregion

        #region public
        public void Delete(SaveId saveId)
        {
            // Deletes the directory recursively with everything in it; nothing happens if it is
            // absent.
            var directory = GetSaveHandleDirectory(saveId);
            if (directory.Exists)
                directory.Delete(true);
        }

        #endregion

        #region ISaveModule implementation
        public ISaveHandle GetGlobalSaveHandle()
        {
            return GetSubSaveHandle(globalSaveId);
        }

        public ISaveHandle GetSubSaveHandle(SaveId saveId)
        {
            object _saveHandle;
            // The first request for an id builds its handle, whose constructor creates the
            // directory on disk. Later requests return the cached handle.
            if (saveHandleById.TryGetValue(saveId, out _saveHandle) == false)
            {
                _saveHandle = new SaveHandle(GetSaveHandleDirectory(saveId));
                saveHandleById[saveId] = _saveHandle;
            }

            return (ISaveHandle) _saveHandle;
        }

        private static bool FileExist(FileSystemInfo fileInfo)
        {
            return fileInfo.Exists;
        }

        private static T LoadBinaryFile<T>(FileInfo fileInfo)
        {
            // Conditional, so without ASSERT a missing file reaches OpenRead and throws
            // FileNotFoundException instead.
            Assert.Critical(fileInfo.Exists, "File [{0}] doesn't exist. couldn't load", fileInfo.FullName);
            using (var fileReader = fileInfo.OpenRead())
            {
                return (T) binaryFormatter.Deserialize(fileReader);
            }
        }

        private static T LoadTextFile<T>(FileInfo fileInfo)
        {
            Assert.Critical(fileInfo.Exists, "File [{0}] doesn't exist. couldn't load", fileInfo.FullName);
            using (var fileReader = fileInfo.OpenText())
            {
                var serializedObject = fileReader.ReadToEnd();
                return UnityEngine.JsonUtility.FromJson<T>(serializedObject);
            }
        }

        private static void SaveBinaryFile(FileInfo fileInfo, object data)
        {
            // Creates any missing parent folders; for example, "ZapparLens/ZapparLensConfig" on
            // the global handle yields Save/global/ZapparLens. Create then overwrites any existing
            // file.
            fileInfo.Directory.Create();
            using (var fileWriter = fileInfo.Create())
            {
                binaryFormatter.Serialize(fileWriter, data);
            }
        }

        private static void SaveTextFile(FileInfo fileInfo, object data)
        {
            fileInfo.Directory.Create();
            using (var fileWriter = fileInfo.CreateText())
            {
                // true turns on pretty printing, so the file holds indented, human-readable JSON.
                var serializedObject = UnityEngine.JsonUtility.ToJson(data, true);
                fileWriter.Write(serializedObject);
            }
        }

        private static void DeleteFile(FileInfo fileInfo)
        {
            if (fileInfo.Exists)
                fileInfo.Delete();
        }

        #endregion

        public DirectoryInfo GetSaveHandleDirectory(SaveId saveId)
        {
            return new DirectoryInfo(Path.Combine(saveDirectory.FullName, saveId.ToString()));
        }

        #region SaveHandle : ISaveHandle
        private sealed class SaveHandle : ISaveHandle
        {
            #region private

            private readonly DirectoryInfo directory;

            #endregion

            #region contructor / Init

            /// <summary>
            /// DirectoryInfo.Create does nothing if the directory already exists, so building a
            /// handle for an existing save leaves its files in place.
            /// </summary>
            public SaveHandle(DirectoryInfo directory)
            {
                this.directory = directory;
                directory.Create();
            }

            #endregion

            #region ISaveHandle
            public bool Exists()
            {
                return directory.Exists;
            }

            public bool FileExists(string fileName)
            {
                return FileExist(GetFileInfo(fileName));
            }

            public T LoadBinaryFile<T>(string fileName) where T : new()
            {
                var fileInfo = GetFileInfo(fileName);
                if (!fileInfo.Exists)
                {
                    SaveBinaryFile(fileName, new T());
                    // FileInfo caches its Exists state. Without Refresh it would still report
                    // false, and the Critical check in the load would fail.
                    fileInfo.Refresh();
                }

                // Qualified with SaveModule because, inside the handle, the unqualified name finds
                // only the handle's own method, which takes a string.
                return SaveModule.LoadBinaryFile<T>(fileInfo);
            }

            public T LoadTextFile<T>(string fileName) where T : new()
            {
                var fileInfo = GetFileInfo(fileName);
                if (!fileInfo.Exists)
                {
                    SaveTextFile(fileName, new T());
                    fileInfo.Refresh();
                }

                return SaveModule.LoadTextFile<T>(fileInfo);
            }

            public void SaveBinaryFile(string fileName, object data)
            {
                SaveModule.SaveBinaryFile(GetFileInfo(fileName), data);
            }

            public void SaveTextFile(string fileName, object data)
            {
                SaveModule.SaveTextFile(GetFileInfo(fileName), data);
            }

            public void DeleteFile(string fileName)
            {
                SaveModule.DeleteFile(GetFileInfo(fileName));
            }
            #endregion

            private FileInfo GetFileInfo(string fileName)
            {
                // File names may include subfolders; Path.Combine joins them under the handle's
                // directory.
                return new FileInfo(Path.Combine(directory.FullName, fileName));
            }
            #endregion
        }
    }
}
