/*
 * Runs power-up spawning as an enumerator whose MoveNext is called once per step and always
 * returns true. The constructor hands each group the available power-ups that carry its group id.
 * MoveNext then updates every group and calls the current step. That step first waits until all
 * groups have finished loading, then switches to periodic spawn checks.
 */
using System;
using System.Linq;
using UnityEngine;

namespace HeroVisionCore.Engine.PowerUp
{
	public class PowerUpSpawner : IPowerUpSpawner
	{
		public object Current { get { return null; } }

		public PowerUpGroup[] Groups { get { return groups; } set { groups = value; } }

		private readonly float spawnCheckInterval;
		private Action currentMethod;
		private float deltaSinceLastSpawnCheck;
		private PowerUpGroup[] groups;
		private bool isEndless;
		private float spawnCheckCooldown;

        public PowerUpSpawner(float spawnCheckInterval, PowerUpGroup[] groups, IPowerUp[] availablePowerUp, bool endless)
        {
			this.spawnCheckInterval = spawnCheckInterval;
			spawnCheckCooldown = this.spawnCheckInterval;
			isEndless = endless;
			this.groups = groups;

			foreach (PowerUpGroup group in this.groups)
				group.SetMembers(availablePowerUp.Where(a => a.GroupId == group.GroupId));

			currentMethod = WaitInitComplete;
        }

		public void Dispose()
		{
			groups = null;
			currentMethod = null;
		}

		public bool MoveNext()
		{
			foreach (PowerUpGroup group in groups)
			{
				group.Update();
			}

			currentMethod();

			return true;
		}

        public void Reset()
        {
           
        }

        private void TrySpawn()
		{
            deltaSinceLastSpawnCheck += Time.deltaTime;
            // Example: with an interval of 3 and frames of 0.5 s, the sixth frame brings the
            // cooldown to 0, and the 3 s gathered are passed to each group.
            spawnCheckCooldown -= Time.deltaTime;

            if (spawnCheckCooldown > 0)
                return;

			foreach(PowerUpGroup group in groups)
			{	
				if (group.TrySpawn(deltaSinceLastSpawnCheck, isEndless))
				{
                    // With the interval of 10 that endless runs use, a successful spawn sets a
                    // cooldown of 20 and skips the remaining groups.
                    if (spawnCheckInterval == 10)
                    {
                        spawnCheckCooldown = 20f;
                        deltaSinceLastSpawnCheck = 0.0f;
                        return;
                    }
                }
			}

			spawnCheckCooldown = spawnCheckInterval;
			deltaSinceLastSpawnCheck = 0.0f;
		}

		private void WaitInitComplete()
		{
			if (groups.Any(g => !g.InitComplete))
				return;
			currentMethod = TrySpawn;
		}
	}
}
