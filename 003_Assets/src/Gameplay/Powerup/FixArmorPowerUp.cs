/*
 * Offers a defense-repair pickup whose spawn odds rise as the weakest defense point loses health.
 * TrySpawn returns false while the power-up is not activatable or the activation cap is reached.
 * Otherwise it counts down a cooldown and, when that expires, rolls a chance chosen by the lowest
 * defense point's health percent. EffectBegin counts the activation in the static TotalSpawn,
 * plays sound and voice, and heals the base by the player's DefenseToken divided by 100. EffectEnd
 * plays the base's end-of-heal voice.
 */
using System;
using Audio;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using UnityEngine;

namespace Gameplay.Powerup
{
    public class FixArmorPowerUp : UpgradablePowerUp
    {
        #region SerializeFields

        [Space(10)]
        [Header("Fix Armor Powerup")]
        [SerializeField] private ChancesByHealth[] spawnChancesByHealth;
        [SerializeField] private AudioItem tokenSpawn;
        [SerializeField] private AudioItem tokenActivated;
        /// <summary>
        /// Cap compared against TotalSpawn, which counts activations in EffectBegin rather than
        /// spawns.
        /// </summary>
        [SerializeField] private int maxByLevel = 2;

        #endregion

        #region Public Properties

        public override Vector3 SpawnPosition => AbstractScopedManager<PowerupManager>.Instance.PowerUpPosition;

        #endregion

        #region Public Methods

        public override void EffectActivated(Action callback)
        {
        }

        public override void EffectBegin(PowerUpRepresentation representation)
        {
            if (tokenActivated != null)
            {
                AudioManager.Play(tokenActivated);
            }
            // TotalSpawn is static, so the count is shared by every FixArmorPowerUp instance.
            TotalSpawn++;
            AbstractScopedManager<GameplayManager>.Instance.DefenseRepairActivatedVoice();
            // The token value is scaled down by 100 before healing; a DefenseToken of 25 passes
            // 0.25 to Heal.
            Manager<BaseManager>.Instance.Heal((Manager<PlayerManager>.Instance.PlayerInformation.DefenseToken) / 100f);
        }

        public override void EffectEnd()
        {
            Manager<BaseManager>.Instance.EndHealVoice();
        }

        public override bool TrySpawn(float deltaTime, bool isEndless)
        {
            if (!IsActivatable)
                return false;

            if (TotalSpawn >= maxByLevel)
                return false;

            // The cooldown only runs down after both early checks pass, so it is frozen while the
            // power-up is inactive or capped.
            cooldown -= deltaTime;

            if (cooldown > 0)
                return false;

            bool spawn = false;
            // Starts at full health when GetLowestDefensePointIndex returns -1. Since healthBelow
            // is limited to 0–1, no entry can then match and no spawn happens.
            float healthPercent = 1f;
            var lowestDefensePointIndex = Manager<BaseManager>.Instance.GetLowestDefensePointIndex();
            if (lowestDefensePointIndex != -1)
            {
                healthPercent = Manager<BaseManager>.Instance.DefensePoints[lowestDefensePointIndex].HealthPercent;
            }

            for (var i = 0; i < spawnChancesByHealth.Length; i++)
            {
                if (healthPercent < spawnChancesByHealth[i].healthBelow)
                {
                    // Uses <=, so a percentChance of 1 always spawns.
                    spawn = UnityEngine.Random.Range(0f, 1f) <= spawnChancesByHealth[i].percentChance;
                    break;
                }
            }

            // The cooldown restarts after every roll, whether or not it produced a spawn. When no
            // entry matches, that still costs a full TimeBetweenSpawn.
            cooldown = TimeBetweenSpawn;
            if (spawn && tokenSpawn != null)
            {
                AudioManager.Play(tokenSpawn);
            }
            return spawn;
        }

        #endregion
        #region Private Fields
        [HideInInspector]public static int TotalSpawn = 0;

        #endregion
    }

    /// <summary>
    /// One row of the spawn table, pairing a health threshold with the chance used below it.
    /// </summary>
    [Serializable]
    public class ChancesByHealth
    {
        #region SerializeFields
        [Range(0, 1)] public float percentChance;
        [Range(0, 1)] public float healthBelow;
        #endregion
    }
}
