/*
 * Indexes the configured power-up templates by id and builds spawners over the configured groups.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HeroVisionCore.Engine.PowerUp
{
	internal sealed class PowerUpModule : IPowerUpModule
	{
		public PowerUpId[] AllPowerUpIds { get; private set; }

        private readonly PowerUpConfig config;
		private readonly Dictionary<PowerUpId, PowerUpTemplate> database;

		public PowerUpModule(PowerUpConfig config)
		{
			this.config = config;
			// ToDictionary throws on a duplicate PowerUpId in the database.
			database = config.Database.ToDictionary(a => a.PowerUpId, a => a);
			AllPowerUpIds = database.Keys.ToArray();
        }

		public IPowerUpSpawner CreatePowerUpSpawner(IEnumerable<IPowerUp> availablePowerUp, bool isEndless)
		{
                // Endless runs use a fixed check interval of 10, which PowerUpSpawner also tests
                // for; other runs use the config's interval. Only activatable power-ups are passed
                // on.
                if (isEndless)
                    return new PowerUpSpawner(10f, config.PowerUpGroups.ToArray(), availablePowerUp.Where(a => a.IsActivatable).ToArray(), isEndless);
                else
                    return new PowerUpSpawner(config.SpawnCheckInterval, config.PowerUpGroups.ToArray(), availablePowerUp.Where(a => a.IsActivatable).ToArray(), isEndless);

		}

		public T GetPowerUpTemplate<T>(PowerUpId powerUpId) where T : PowerUpTemplate
		{
			// Throws for an unknown id, or when the stored template is not a T.
			return (T)database[powerUpId];
		}
	}
}
