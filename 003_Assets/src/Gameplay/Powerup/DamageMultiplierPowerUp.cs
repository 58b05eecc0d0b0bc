/*
 * Temporarily multiplies the player's damage. EffectBegin plays an optional activation sound,
 * shows the HUD damage timer for EffectTime, triggers a voice line and applies the multiplier to
 * the player. EffectEnd clears the HUD state and puts the multiplier back to 1. TrySpawn keeps the
 * base spawn rule and adds an optional spawn sound when a spawn happens.
 */
using System;
using Audio;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using UnityEngine;

namespace Gameplay.Powerup
{
    public class DamageMultiplierPowerUp : UpgradablePowerUp
    {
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
            ((BumblebeeHud)HudScreen.instance).ShowDamageTimer(EffectTime);
            AbstractScopedManager<GameplayManager>.Instance.DoubleDamageActivatedVoice();

            // Stays in force until EffectEnd resets it. For example, a multiplier of 2 doubles the
            // player's damage for the timed effect.
            AbstractScopedManager<GameplayManager>.Instance.Player.SetDamageMultiplier(multiplier);
        }

        public override void EffectEnd()
        {
            // Only the HUD update is skipped when no HUD instance exists; the damage reset below
            // still runs.
            if (HudScreen.instance != null)
            {
                ((BumblebeeHud)HudScreen.instance).DoubleDamageDone();
            }

            // Resets to 1 rather than dividing by the multiplier, so normal damage returns
            // whatever value had been applied.
            AbstractScopedManager<GameplayManager>.Instance.Player.SetDamageMultiplier(1);
        }

        #endregion
        #region SerializeFields

        [Space(10)]
        [Header("Damage Multiplier Powerup")]
        [SerializeField] private float multiplier;
        [SerializeField] private AudioItem tokenSpawn;
        [SerializeField] private AudioItem tokenActivated;

        #endregion

        #region Public Properties

        public override Vector3 SpawnPosition => AbstractScopedManager<PowerupManager>.Instance.PowerUpPosition;

        public override bool TrySpawn(float deltaTime, bool isEndless)
        {
            // The spawn decision is left entirely to the base class; this override only adds the
            // optional sound when spawn is true.
            bool spawn = base.TrySpawn(deltaTime, isEndless);
            if (spawn && tokenSpawn != null)
            {
                AudioManager.Play(tokenSpawn);
            }
            return spawn;
        }

        #endregion
    }
}
