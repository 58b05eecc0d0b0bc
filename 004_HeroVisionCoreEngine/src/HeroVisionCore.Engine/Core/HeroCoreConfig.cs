/*
 * Project asset, creatable from the HeroCore menu, that gathers top-level engine configuration:
 * asset paths to the power-up and enemy configurations, which are loaded separately, and a
 * directly referenced progression module configuration.
 */
using UnityEngine;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Progression;
using UnityEngine.Serialization;


namespace HeroVisionCore.Engine.Core
{
	[CreateAssetMenu(fileName = "HeroCoreConfig",
	                 menuName = "HeroCore/Hero Core Config")]
	public class HeroCoreConfig : ScriptableObject
	{
		[SerializeField]
		private AssetPath powerUpConfig;

		[SerializeField]
		private ProgressionModuleConfig progressionConfig;
		
		[SerializeField]
		private AssetPath enemyConfig;


		public AssetPath PowerUpConfig => powerUpConfig;

		public ProgressionModuleConfig ProgressionConfig => progressionConfig;
		public AssetPath EnemyConfig => enemyConfig;
	}
}
