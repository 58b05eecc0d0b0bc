/*
 * Weapon power-up that switches the player to the BEAM weapon for EffectTime, then rates the use
 * by the hits EnemyManager counted. EffectActivated plays the token sound, shows the activation
 * screen and passes 3 seconds and the callback to WaitActivation. EffectBegin gives ChangeWeapon a
 * callback that starts counting and turns enemy and base colliders back on. EffectEnd turns those
 * colliders off, switches back to the GUN, updates the weapon list and plays a good, medium or bad
 * line.
 */
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using System;
using UnityEngine;

namespace Gameplay.Powerup {
    [CreateAssetMenuAttribute(fileName="Beam", menuName="HeroVision/Weapons/Beam")]
    public class Beam : WeaponPowerUp
    {
        public override void EffectActivated(Action callback) {
            PlayTokenActivated();

            ((BumblebeeHud)HudScreen.instance).ActivateWeaponScreen(PowerUpName, Type);

            // The coroutine is hosted on PowerupManager, because a ScriptableObject cannot start
            // one.
            AbstractScopedManager<PowerupManager>.Instance.StartCoroutine(WaitActivation(3f, callback));
        }

        public override void EffectBegin(PowerUpRepresentation representation) {
            // Counting and collider reactivation are put in the ChangeWeapon callback and are not
            // run here.
            HandMapTargetListener.instance.ChangeWeapon(WeaponType.BEAM, () =>
            {
                AbstractScopedManager<EnemyManager>.Instance.StartCount();
                AbstractScopedManager<EnemyManager>.Instance.ReactivateCollider();
                Manager<BaseManager>.Instance.ReactivateCollider();
            });

            ((BumblebeeHud)HudScreen.instance).ShowWeapon(Type, EffectTime);
        }

        public override void EffectEnd()
        {
            if (tokenEnd != null)
            {
                Audio.AudioManager.Play(tokenEnd);
            }

            if (AbstractScopedManager<EnemyManager>.Instance != null)
            {
                // Each manager is null-checked, so ending completes even if one is gone.
                AbstractScopedManager<EnemyManager>.Instance.DesactivateCollider();
            }

            if (Manager<BaseManager>.Instance != null)
            {
                Manager<BaseManager>.Instance.DeactivateCollider();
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

                // 3 or more hits is good, exactly 2 is medium, and anything lower, including 0, is
                // bad.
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
