/*
 * Weapon power-up that switches the player to the ENERGON weapon for EffectTime, then rates the
 * use by the hits EnemyManager counted. EffectActivated plays the token sound, shows the
 * activation screen and passes 3 seconds and the callback to WaitActivation. EffectBegin changes
 * the weapon, sets EnemyManager's IsEnergon flag, shows the weapon on the HUD, resets
 * ItemCollected and starts counting. EffectEnd switches back to the GUN, updates the weapon list
 * and plays a good, medium or bad line.
 */
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using System;
using UnityEngine;

namespace Gameplay.Powerup
{
    [CreateAssetMenu(fileName = "Energon", menuName = "HeroVision/Weapons/Energon")]
    public class Energon : WeaponPowerUp
    {
        public override void EffectActivated(Action callback)
        {
            PlayTokenActivated();

            ((BumblebeeHud)HudScreen.instance).ActivateWeaponScreen(PowerUpName, Type);

            // Hosted on PowerupManager, because this ScriptableObject cannot run coroutines.
            AbstractScopedManager<PowerupManager>.Instance.StartCoroutine(WaitActivation(3f, callback));
        }

        public override void EffectBegin(PowerUpRepresentation representation)
        {
            HandMapTargetListener.instance.ChangeWeapon(WeaponType.ENERGON, null);

            AbstractScopedManager<EnemyManager>.Instance.IsEnergon = true;

            ((BumblebeeHud)HudScreen.instance).ShowWeapon(Type, EffectTime);

            // ItemCollected is reset to zero before counting starts.
            AbstractScopedManager<GameplayManager>.Instance.ItemCollected = 0;

            AbstractScopedManager<EnemyManager>.Instance.StartCount();
        }

        public override void EffectEnd()
        {
            if (tokenEnd != null)
            {
                Audio.AudioManager.Play(tokenEnd);
            }

            if (HudScreen.instance != null)
                ((BumblebeeHud)HudScreen.instance).WeaponPowerDone();

            if (HandMapTargetListener.instance != null)
            {
                HandMapTargetListener.instance.ChangeWeapon(WeaponType.GUN, null);
            }

            Manager<WeaponManager>.Instance.UpdateWeaponList(this);

            if (AbstractScopedManager<EnemyManager>.Instance != null && AbstractScopedManager<GameplayManager>.Instance != null)
            {
                int hit = AbstractScopedManager<EnemyManager>.Instance.StopCount();

                // 3 or more hits is good, exactly 2 is medium, and 0 or 1 is bad.
                if (hit >= 3)
                {
                    PlayUseGood();
                }
                else if (hit == 2)
                {
                    PlayUseMedium();
                }
                else
                {
                    PlayUseBad();
                }
            }
        }

        public override Vector3 SpawnPosition
        {
            get
            {
                return AbstractScopedManager<PowerupManager>.Instance.PowerUpPosition;
            }
        }
    }
}
