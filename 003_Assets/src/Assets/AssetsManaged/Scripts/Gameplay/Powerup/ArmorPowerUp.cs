/*
 * Holds a designer-set armor health value, exposed read-only through HealthPoint, and places its
 * spawn at the PowerupManager's PowerUpPosition. Its activation, begin and end hooks inherited
 * from UpgradablePowerUp are empty, so triggering this power-up runs no effect code of its own.
 */
using System;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using UnityEngine;

namespace Gameplay.Powerup
{
    public class ArmorPowerUp : UpgradablePowerUp
    {
        #region Public Properties

        /// <summary>
        /// Read-only view of the serialized healthPoint, which is set in the inspector.
        /// </summary>
        public float HealthPoint { get => healthPoint; }

        #endregion

        #region Public Methods

        public override void EffectActivated(Action callback)
        {
        }

        public override void EffectBegin(PowerUpRepresentation representation)
        {
        }

        public override void EffectEnd()
        {
        }

        #endregion
        #region SerializeFields

        [Space(10)]
        [Header("Armor Powerup")]
        [SerializeField] private float healthPoint;

        #endregion

        #region Public Properties

        /// <summary>
        /// Read on each access from the scoped PowerupManager instance, so that manager must exist
        /// whenever the spawn position is requested.
        /// </summary>
        public override Vector3 SpawnPosition => AbstractScopedManager<PowerupManager>.Instance.PowerUpPosition;

        #endregion
    }
}
