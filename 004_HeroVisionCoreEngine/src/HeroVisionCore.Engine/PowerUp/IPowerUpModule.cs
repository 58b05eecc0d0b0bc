/*
 * Contract for listing power-up ids, creating a spawner over a set of power-ups, and fetching a
 * template cast to a given type.
 */
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;

namespace HeroVisionCore.Engine.PowerUp
{
	public interface IPowerUpModule
	{
		PowerUpId[] AllPowerUpIds { get; }

		IPowerUpSpawner CreatePowerUpSpawner(IEnumerable<IPowerUp> availablePowerUp, bool isEndless);

		T GetPowerUpTemplate<T>(PowerUpId powerUpId) where T : PowerUpTemplate;
	}
}
