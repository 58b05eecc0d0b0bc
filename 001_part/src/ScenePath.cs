/*
 * Holds a scene's name together with the asset bundle containing it, serialized by Unity through
 * private fields, plus extension checks that reject a scene path lacking either name.
 */
using System;
using UnityEngine;

namespace Torrotor.Framework.AssetBundle
{
    [Serializable]
    public sealed class ScenePath : IScenePath
    {
        [SerializeField] private string assetBundle;
        [SerializeField] private string sceneName;

        public ScenePath(string sceneName, string assetbundle)
        {
            this.sceneName = sceneName;
            assetBundle    = assetbundle;
        }

        public string AssetBundle => assetBundle;

        public string SceneName => sceneName;
    }

    public static class ScenePathExtension
    {
        public static bool IsNullOrEmpty(this IScenePath target)
        {
            return target == null || string.IsNullOrEmpty(target.AssetBundle) ||
                   string.IsNullOrEmpty(target.SceneName);
        }

        /// <summary>
        /// Checks run in order null, then scene name, then bundle name, so a path with both names
        /// empty throws EmptyScenePathException.
        /// </summary>
        public static void ThrowIfNullOrEmpty(this IScenePath target)
        {
            if (target == null) throw new NullScenePathException();

            if (string.IsNullOrEmpty(target.SceneName))
                throw new EmptyScenePathException();
            if (string.IsNullOrEmpty(target.AssetBundle)) throw new NotBundledScenePathException(target);
        }
    }
}
