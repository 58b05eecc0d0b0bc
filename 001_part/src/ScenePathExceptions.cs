/*
 * Exceptions for a scene path that is null, empty, or names a scene outside any asset bundle; the
 * last one puts the scene name into its message.
 */
using System;

namespace Torrotor.Framework.AssetBundle
{
    public sealed class NullScenePathException : Exception
    {
        public NullScenePathException() : base("Scene path is null") { }
    }

    public sealed class EmptyScenePathException : Exception
    {
        public EmptyScenePathException() : base("Scene path is empty") { }
    }

    public sealed class NotBundledScenePathException : Exception
    {
        public NotBundledScenePathException(IScenePath scenePath) : base("Scene is not in an asset bundle: " + scenePath.SceneName) { }
    }
}
