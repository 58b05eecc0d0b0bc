/*
 * Interfaces for requests a coroutine yields; each builds on the last, adding success and errors,
 * completion, progress with its event, and whether a version exists.
 */
using System;
using System.Collections;

namespace Torrotor.Framework.AssetBundle
{
    public interface IDownloadReport
    {
        bool Success { get; }

        string[] Error { get; }
    }

    public interface IFetchFileRequest : IEnumerator, IDownloadReport
    {
        bool Complete { get; }
    }

    public interface ISyncLocalFilesRequest : IFetchFileRequest
    {
        float Progress { get; }

        event Action<float> OnProgress;
    }

    public interface IHasVersionRequest : ISyncLocalFilesRequest
    {
        bool HasVersion { get; }
    }
}
