/*
 * Contract for per-progression storage: a save handle per progression id, typed read and write of
 * named data files, an existence check and a reset, plus the known ids and their maximum count.
 */
using HeroVisionCore.Engine.Save;


namespace HeroVisionCore.Engine.Progression
{
	public interface IProgressionModule
	{
		ISaveHandle GetProgressionSaveHandle(ProgressionId progressionId);

		T GetProgressionData<T>(ProgressionId progressionId, string fileName) where T : new();

		void SetProgressionData(ProgressionId progressionId, string fileName, object data);

		bool ProgressionDataExists(ProgressionId progressionId, string fileName);

		void ResetProgression(ProgressionId id);

		int MaxProgressionCount { get; }

		ProgressionId[] AllProgressionIds { get; }
	}
}
