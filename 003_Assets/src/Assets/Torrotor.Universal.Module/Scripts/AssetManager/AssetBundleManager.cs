/*
 * Forwards asset and scene requests to an AssetBundleModule and exposes the most recently awakened
 * component statically. Init must run first, since it creates the module and gives it this
 * component's StartCoroutine.
 */
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Core;
using CoroutineRunner = Torrotor.Framework.AssetBundle.CoroutineRunner;
using UnityEngine;

namespace Managers
{
	public class AssetBundleManager : MonoBehaviour, IAssetLoader
	{
		private AssetBundleModule assetBundleModule;

		public static AssetBundleManager Instance
		{
			get { return instance; }
		}

		private static AssetBundleManager instance = null;

		private void Awake()
		{
			instance = this;
		}

		public Coroutine Init(ServerUrl assetBundleSource, VersionData versionData)
		{
			assetBundleModule = new AssetBundleModule(new CoroutineRunner(StartCoroutine), assetBundleSource, versionData);
			return assetBundleModule.Initialize();
		}

		public IAssetRequest<T> GetAsset<T>(AssetPath assetPath) where T : Object
		{
			// An empty path returns null instead of a request.
			if (assetPath.IsNullOrEmpty())
				return null;

			return assetBundleModule.GetAsset<T>(assetPath);
		}

		public ISceneRequest GetScene(ScenePath scenePath)
		{
			return assetBundleModule.GetScene(scenePath);
		}
	}
}
