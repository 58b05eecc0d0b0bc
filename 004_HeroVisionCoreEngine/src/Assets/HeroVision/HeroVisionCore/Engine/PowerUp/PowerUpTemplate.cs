/*
 * Abstract power-up asset implementing IPowerUp. It holds a serialized id, group, name,
 * representation path, effect and despawn times, and an activatable flag. Subclasses supply the
 * spawn decision, the spawn position and the effect hooks.
 */
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace HeroVisionCore.Engine.PowerUp
{
	public abstract class PowerUpTemplate : ScriptableObject, IPowerUp
	{
		public PowerUpId PowerUpId { get { return powerUpId; } }

        public virtual string PowerUpName { get { return powerUpName; } }

		public AssetPath InGameRepresentation { get { return inGameRepresentation; } }

		public virtual float EffectTime { get { return effectTime; } }

		public float DespawnTime { get { return despawnTime; } }

		public PowerUpGroupId GroupId { get { return groupId; } }

		public bool IsActivatable { get { return isActivatable; } }
		[Space(10), Header("Base power up")]
		[SerializeField]
		private PowerUpId powerUpId;

		[SerializeField]
		private PowerUpGroupId groupId;

		[SerializeField]
		private string powerUpName;

		[SerializeField]
		private AssetPath inGameRepresentation;

		[SerializeField]
		private float effectTime;

		[SerializeField]
		private float despawnTime;
        
        [SerializeField]
        private bool isActivatable;

		public abstract void EffectActivated(System.Action callback);

		/// <summary>
		/// PowerUpInstance calls this with the activated representation, and calls EffectEnd once
		/// EffectTime seconds have passed.
		/// </summary>
		public abstract void EffectBegin(PowerUpRepresentation representation);

        public abstract void EffectEnd();

		/// <summary>
		/// deltaTime is the time gathered since the spawner's last check; PowerUpInstance calls
		/// this only while its member can spawn.
		/// </summary>
		public abstract bool TrySpawn(float deltaTime, bool isEndless);

		public abstract Vector3 SpawnPosition { get; }
	}
}
