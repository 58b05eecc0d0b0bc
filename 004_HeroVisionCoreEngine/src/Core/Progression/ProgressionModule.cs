/*
 * Maps each progression slot to its own save directory. The constructor makes MaxProgressionCount
 * ids named progression0, progression1 and so on. For each, it asks the save module for a sub
 * handle keyed by the decimal text of the id's hash, so slot data lives under Save/<hash digits>.
 * The data methods go through that handle, and LoadTextFile writes a default T first when the file
 * is missing.
 */
using System.Collections.Generic;
using HeroVisionCore.Engine.Save;

namespace HeroVisionCore.Engine.Progression
{
	internal class ProgressionModule : IProgressionModule
	{
	    private readonly ProgressionModuleConfig config;

		private const string ProgressionIdPrefix = "progression";

		private ISaveModule saveModule;
		private Dictionary<ProgressionId, ISaveHandle> saveHandles;

	    public int MaxProgressionCount
	    {
	        get { return config.MaxProgressionCount; }
	    }

        public ProgressionId[] AllProgressionIds { get; private set; }

	    public ISaveHandle GetProgressionSaveHandle(ProgressionId progressionId)
	    {
	        // Ids not built by the constructor, Invalid included, throw KeyNotFoundException.
	        return saveHandles[progressionId];
	    }

		public T GetProgressionData<T>(ProgressionId progressionId, string fileName) where T: new()
		{
			return GetProgressionSaveHandle(progressionId).LoadTextFile<T>(fileName);
		}

		public bool ProgressionDataExists(ProgressionId progressionId, string fileName)
		{
			return GetProgressionSaveHandle(progressionId).FileExists(fileName);
		}
	    
		public ProgressionModule(ProgressionModuleConfig config)
		{
		    this.config = config;

            // Reads HeroCore.SaveModule, so HeroCore must assign it before this constructor runs.
            saveModule = HeroCore.SaveModule;
			saveHandles = new Dictionary<ProgressionId, ISaveHandle>();

			AllProgressionIds = new ProgressionId[MaxProgressionCount];
			for (var i = 0; i < MaxProgressionCount; ++i)
			{
                var progressionId = new ProgressionId(ProgressionIdPrefix + i);
                AllProgressionIds[i] = progressionId;
			    var saveHandle = saveModule.GetSubSaveHandle(new SaveId(progressionId.Hash.ToString()));
				saveHandles.Add(progressionId, saveHandle);
			}
		}

		public void ResetProgression(ProgressionId id)
		{
			var saveId = new SaveId(id.Hash.ToString());
			// Deletes the slot's whole directory, then stores the handle that GetSubSaveHandle
			// returns for the same id.
			saveModule.Delete(saveId);
			var saveHandle = saveModule.GetSubSaveHandle(saveId);
			saveHandles[id] = saveHandle;
		}
		
        public void SetProgressionData(ProgressionId progressionId, string fileName, object data)
		{
			GetProgressionSaveHandle(progressionId).SaveTextFile(fileName, data);
		}
	}
}
