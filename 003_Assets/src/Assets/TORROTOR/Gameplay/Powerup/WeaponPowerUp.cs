/*
 * Defines the weapon types and the abstract base for weapon power-up templates. The template
 * decides each tick whether its token spawns and plays the matching sounds and voices. Spawning
 * waits out a cooldown and then rolls. The chance grows by percentIncreaseRate after each miss and
 * returns to startingPercent after a hit, while endless mode rolls against a fixed 5%. OnEnable
 * seeds the cooldown, spacing and chance, and Activated switches to a longer spacing for later
 * spawns. Voices are preloaded by LoadVoices and played through coroutines hosted on
 * WeaponManager.Instance.
 */
using System.Collections;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Manager;
using Localization;
using UnityEngine;
using UnityEngine.Serialization;
using HeroVisionCore.Engine.PowerUp;
using System;
using Audio;


public enum WeaponType
{
    ALLSPARK,
    AUTO,
    BEAM,
    BLACK,
    ENERGON,
    GUN,
    ROLEPLAYSWORD,
    SUPER,
    CYBER_SWORD,
}


namespace Gameplay.Powerup
{
    public abstract class WeaponPowerUp : PowerUpTemplate
    {
        /// <summary>
        /// Seconds of cooldown before the first roll after the template is enabled.
        /// </summary>
        [SerializeField] private float minTimeBeforeSpawn;
        /// <summary>
        /// Chance the roll starts from, compared against Random.Range(0, 1), and restored after
        /// every hit.
        /// </summary>
        [SerializeField] private float startingPercent;
        /// <summary>
        /// Added to the chance after every missed roll once the cooldown has run out.
        /// </summary>
        [SerializeField] private float percentIncreaseRate;
        [SerializeField]
        private float timeBetweenSpawn = 2f;
        [SerializeField]
        private float afterFirstActivationSpawnTime = 5f;
        [SerializeField] private WeaponType type;

        /// <summary>
        /// Counts down in TrySpawn and may go below zero. It is refilled from timeSpawn only by
        /// ResetSpawnPercent or Activated.
        /// </summary>
        private float cooldown;
        private float currentSpawnPercent;
        private float timeSpawn;

        [SerializeField] private Audio.AudioItem tokenSpawn;
        [SerializeField] private Audio.AudioItem tokenActivated;
        [Inspector.Inspect]
        [SerializeField] protected Audio.AudioItem tokenEnd;

        /// <summary>
        /// FormerlySerializedAs keeps data that was saved under the field name "TokenSpawnPath".
        /// </summary>
        [FormerlySerializedAs("TokenSpawnPath")]
        [SerializeField] private AssetPath tokenSpawnPath;
        [SerializeField] private AssetPath stoneUseGoodPath;
        [SerializeField] private AssetPath stoneUseMediumPath;
        [SerializeField] private AssetPath stoneUseBadPath;

        [Space(10)]
        [Header("Tutorial Texts")]
        [SerializeField] private TextID lookToActivate;

        [Inspector.Inspect]
        [SerializeField]
        protected TextID textPowerUpName = new TextID();

        public WeaponType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Falls back to the base name when no text id is set.
        /// </summary>
        public override string PowerUpName
        {
            get
            {
                if (string.IsNullOrEmpty(textPowerUpName.id))
                    return base.PowerUpName;
                return textPowerUpName.ToString();
            }
        }

        /// <summary>
        /// Example: startingPercent 0.1 and rate 0.05. Once the cooldown is done, a miss raises the
        /// chance to 0.15, then 0.2, and so on, until a hit resets it to 0.1 and refills the
        /// cooldown. Templates that are not activatable neither count down nor roll.
        /// </summary>
        public override bool TrySpawn(float deltaTime, bool isEndless)
        {
            if (!IsActivatable)
                return false;
            cooldown -= deltaTime;
            if (cooldown > 0f)
                return false;

            bool spawn;
            if (isEndless)
            {
                // In endless mode the chance still grows on misses, but the roll ignores it.
                spawn = UnityEngine.Random.Range(0f, 1f) <= 0.05;
            }
            else
            {
                spawn = UnityEngine.Random.Range(0f, 1f) <= currentSpawnPercent;
            }
            if (spawn)
            {
                ResetSpawnPercent();
            }
            else
            {
                currentSpawnPercent += percentIncreaseRate;
            }
            // A template with no tokenSpawn item spawns silently, and its spawn quote is skipped
            // too.
            if (spawn && tokenSpawn != null)
            {
                Audio.AudioManager.Play(tokenSpawn);
                PlayTokenSpawn();
            }
            return spawn;
        }

        /// <summary>
        /// Also called on every member by the group whenever any member spawns, so one spawn
        /// restarts every template's cooldown.
        /// </summary>
        public void ResetSpawnPercent()
        {
            currentSpawnPercent = startingPercent;
            cooldown = timeSpawn;
        }

        protected virtual void OnEnable()
        {
            cooldown = minTimeBeforeSpawn;
            timeSpawn = timeBetweenSpawn;
            currentSpawnPercent = startingPercent;
        }

        /// <summary>
        /// Called from the instance's OnDeactivated. From then on spawns are spaced by
        /// afterFirstActivationSpawnTime, and the cooldown restarts at once.
        /// </summary>
        public void Activated()
        {
            timeSpawn = afterFirstActivationSpawnTime;
            cooldown = timeSpawn;
        }

        /// <summary>
        /// Loads the four voice paths one after another, skipping empty ones. After each load,
        /// OnLoad runs on the PlayedVoices entry for that path, which must exist by then.
        /// </summary>
        public IEnumerator LoadVoices()
        {
            if(!tokenSpawnPath.IsNullOrEmpty())
            {
                yield return WeaponManager.Instance.StartCoroutine(GameplayManager.Instance.LoadVoice(tokenSpawnPath));
                GameplayManager.Instance.PlayedVoices[tokenSpawnPath].Asset.OnLoad();
            }

            if (!stoneUseGoodPath.IsNullOrEmpty())
            {
                yield return WeaponManager.Instance.StartCoroutine(GameplayManager.Instance.LoadVoice(stoneUseGoodPath));
                GameplayManager.Instance.PlayedVoices[stoneUseGoodPath].Asset.OnLoad();
            }

            if (!stoneUseMediumPath.IsNullOrEmpty())
            {
                yield return WeaponManager.Instance.StartCoroutine(GameplayManager.Instance.LoadVoice(stoneUseMediumPath));
                GameplayManager.Instance.PlayedVoices[stoneUseMediumPath].Asset.OnLoad();
            }

            if (!stoneUseBadPath.IsNullOrEmpty())
            {
                yield return WeaponManager.Instance.StartCoroutine(GameplayManager.Instance.LoadVoice(stoneUseBadPath));
                GameplayManager.Instance.PlayedVoices[stoneUseBadPath].Asset.OnLoad();
            }
        }

        /// <summary>
        /// Sends the analytics event with a label for the weapon type, then waits time seconds
        /// before running callback. GUN, ROLEPLAYSWORD and CYBER_SWORD keep the label "error".
        /// </summary>
        protected IEnumerator WaitActivation(float time, Action callback)
        {
            string tokenType = "error";

            switch(type)
            {
                case WeaponType.ALLSPARK:
                    tokenType = "allspark-weapon";
                    break;
                case WeaponType.AUTO:
                    tokenType = "automatic-weapon";
                    break;
                case WeaponType.BEAM:
                    tokenType = "constant-beam-weapon";
                    break;
                case WeaponType.BLACK:
                    tokenType = "enemy-seeking-weapon";
                    break;
                case WeaponType.ENERGON:
                    tokenType = "energon-weapon";
                    break;
                case WeaponType.SUPER:
                    tokenType = "super-weapon";
                    break;
            }
            AnalyticManager.Instance.AnalyticEvent("transformation-token-activated", "transformation-token-by-type", tokenType);

            yield return Yielders.WaitForSeconds(time);
            if (callback != null)
                callback();
        }

        protected void PlayTokenActivated()
        {
            if (tokenActivated != null)
                Audio.AudioManager.Play(tokenActivated);
        }

        protected void PlayUseBad()
        {
            // The three stone-use voices play at VeryHigh priority, and each is skipped when its
            // path is empty.
            if (!stoneUseBadPath.IsNullOrEmpty())
                WeaponManager.Instance.StartCoroutine(GameplayManager.Instance.PlayVoice(stoneUseBadPath, VoicePriority.VeryHigh));
        }

        protected void PlayUseMedium()
        {
            if (!stoneUseMediumPath.IsNullOrEmpty())
                WeaponManager.Instance.StartCoroutine(GameplayManager.Instance.PlayVoice(stoneUseMediumPath, VoicePriority.VeryHigh));
        }

        protected void PlayUseGood()
        {
            if (!stoneUseGoodPath.IsNullOrEmpty())
                WeaponManager.Instance.StartCoroutine(GameplayManager.Instance.PlayVoice(stoneUseGoodPath, VoicePriority.VeryHigh));
        }

        protected void PlayTokenSpawn()
        {
            if (tokenSpawnPath.IsNullOrEmpty())
                return;
            // Plays the spawn voice along with the lookToActivate text as a quote.
            WeaponManager.Instance.StartCoroutine(GameplayManager.Instance.PlayQuote(tokenSpawnPath, (string)lookToActivate, VoicePriority.VeryHigh));
        }

    }
}
