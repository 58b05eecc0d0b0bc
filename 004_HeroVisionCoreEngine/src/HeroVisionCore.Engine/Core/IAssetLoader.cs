/*
 * Contract for requesting a Unity asset of a given type by path, returning a request object rather
 * than the asset.
 */
using Torrotor.Framework.AssetBundle;
using UnityEngine;


namespace HeroVisionCore.Engine.Core
{
	public interface IAssetLoader
	{
		IAssetRequest<T> GetAsset<T>(AssetPath assetPath) where T : Object;
	}
}
