/*
 * Disposable contract that hands out a global save handle and per-id sub-handles, and deletes
 * saves by id.
 */
using System;

namespace HeroVisionCore.Engine.Save
{
	public interface ISaveModule : IDisposable
	{
		ISaveHandle GetSubSaveHandle(SaveId saveId);

		void Delete(SaveId saveId);

	    ISaveHandle GetGlobalSaveHandle();
	}
}
