/*
 * Stores a missile power-up's designer-set target count and damage per hit, exposed read-only, and
 * places its spawn at the PowerupManager's PowerUpPosition. Its activation, begin and end hooks
 * are empty, so this class runs no effect code itself.
 */
using System;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using UnityEngine;

namespace Gameplay.Powerup
{
    public class MissileLauncherPowerUp : UpgradablePowerUp
    {
        #region Public Properties

        /// <summary>
        /// Read-only views of the serialized inspector values below.
        /// </summary>
        public int TargetCount { get => targetCount; }
        public float DamagePerHit { get => damagePerHit; }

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
        [Header("Missile Powerup")]
        [SerializeField] private int targetCount;
        [SerializeField] private float damagePerHit;

        #endregion

        #region Public Properties

        /// <summary>
        /// Read from the scoped PowerupManager on each access, so that manager must exist when the
        /// position is requested.
        /// </summary>
        public override Vector3 SpawnPosition => AbstractScopedManager<PowerupManager>.Instance.PowerUpPosition;

        #endregion
    }
}
