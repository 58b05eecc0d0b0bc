/*
 * Adds a cost, an upgrade time and a spawn cooldown with a random chance to the power-up template.
 */
using UnityEngine;

namespace HeroVisionCore.Engine.PowerUp
{
	public abstract class UpgradablePowerUp : PowerUpTemplate
    {
        [SerializeField]
        private int upgradeTime;

        [SerializeField]
        private int cost;

		[SerializeField]
		private float timeBetweenSpawn;

		protected float cooldown;

		[SerializeField]
		private float spawnPercent;

		public int UpgradeTime{ get { return upgradeTime; } }

        public int Cost{ get { return cost; } }

        protected float TimeBetweenSpawn { get { return timeBetweenSpawn; } }

		private void OnEnable()
		{
			cooldown = timeBetweenSpawn;
		}

		public override bool TrySpawn(float deltaTime, bool isEndless)
		{
			if (!IsActivatable)
				return false;

			// Example: with timeBetweenSpawn 5 and checks every 2 s, the cooldown goes 5, 3, 1,
			// -1, so the third check rolls. A failed roll leaves it below zero, so every later
			// check rolls again; endless runs roll at a fixed 0.05.
			cooldown -= deltaTime;

			if (cooldown > 0.0f)
				return false;

			bool canSpawn;
			if (isEndless)
				canSpawn = Random.Range(0.0f, 1.0f) <= 0.05;
			else
				canSpawn = Random.Range(0.0f, 1.0f) <= spawnPercent;

			if (canSpawn)
				cooldown = timeBetweenSpawn;
			return canSpawn;
		}
	}
}
