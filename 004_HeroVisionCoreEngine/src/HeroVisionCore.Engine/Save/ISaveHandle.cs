/*
 * Contract for one save location: check, write, read and delete named files in text or binary
 * form; loads require a type with a parameterless constructor.
 */
namespace HeroVisionCore.Engine.Save
{
	public interface ISaveHandle
	{
		bool FileExists(string fileName);

		void SaveTextFile(string fileName, object data);

		T LoadTextFile<T>(string fileName)
			where T : new();

		void SaveBinaryFile(string fileName, object data);

		T LoadBinaryFile<T>(string fileName)
			where T : new();

		void DeleteFile(string fileName);

		bool Exists();
	}
}
