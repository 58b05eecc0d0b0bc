using System.Collections;

namespace Torrotor.Framework.AssetBundle
{
    // Yield it in a coroutine; Asset is set once it is done.
    public interface IAssetRequest<T> : IEnumerator
    {
        T Asset { get; }

        void Unload();
    }
}
