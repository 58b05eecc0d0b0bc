/*
 * Weapon power-up that switches the player to the SUPER weapon for EffectTime, then rates the use
 * by the hits EnemyManager counted. EffectActivated plays the token sound, shows the activation
 * screen and passes 3 seconds and the callback to WaitActivation. EffectBegin sets
 * GameplayManager's IsSuperActivated flag, changes the weapon and starts counting. EffectEnd
 * clears the flag first, then switches back to the GUN, updates the weapon list and plays a
 * matching line.
 */
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using System;
using UnityEngine;

namespace Gameplay.Powerup
{
    [CreateAssetMenuAttribute(fileName="Super", menuName="HeroVision/Weapons/Super")]
    public class Super : WeaponPowerUp
    {
        public override void EffectActivated(Action callback) {
            PlayTokenActivated();

            ((BumblebeeHud)HudScreen.instance).ActivateWeaponScreen(PowerUpName, Type);

            // The coroutine runs on PowerupManager, because a ScriptableObject cannot start one.
            AbstractScopedManager<PowerupManager>.Instance.StartCoroutine(WaitActivation(3f, callback));
        }

        public override void EffectBegin(PowerUpRepresentation representation) {
            // IsSuperActivated stays true from here until EffectEnd clears it.
            AbstractScopedManager<GameplayManager>.Instance.IsSuperActivated = true;

            HandMapTargetListener.instance.ChangeWeapon(WeaponType.SUPER, null);

            ((BumblebeeHud)HudScreen.instance).ShowWeapon(Type, EffectTime);
            AbstractScopedManager<EnemyManager>.Instance.StartCount();
        }

        public override void EffectEnd()
        {
            // The flag is cleared before anything else, and only if GameplayManager still exists.
            if (AbstractScopedManager<GameplayManager>.Instance != null)
                AbstractScopedManager<GameplayManager>.Instance.IsSuperActivated = false;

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

            if (Manager<WeaponManager>.Instance != null)
                Manager<WeaponManager>.Instance.UpdateWeaponList(this);

            if (AbstractScopedManager<EnemyManager>.Instance != null && AbstractScopedManager<GameplayManager>.Instance != null)
            {
                int hit = AbstractScopedManager<EnemyManager>.Instance.StopCount();

                // For example, 3 hits is good, 2 is medium, and 1 or 0 is bad.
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

        public override Vector3 SpawnPosition {
            get {
                return AbstractScopedManager<PowerupManager>.Instance.PowerUpPosition;
            }
        }
    }
}
