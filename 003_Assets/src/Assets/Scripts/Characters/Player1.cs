/*
 * Handles player health: each hit is absorbed by the shield or applied to health, and while the
 * shield is up, energy is turned into health each frame. Hit, Heal and Healing update HudScreen
 * and trigger one-off voice lines through GameplayManager. The flags that guard those voice lines
 * reset when the shield drops. Shield state comes from PalmMapTargetListener.instance and energy
 * from PlayerManager.Instance, so both must exist before the first Update or hit.
 */
using Torrotor.Framework.AssetBundle;
using Localization;
using HeroVisionCore.Engine.Manager;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Audio;
using Managers;

public class Player : Killable
{
    [SerializeField]
    private Transform beamPosition;
    [SerializeField]
    private AssetPath opRepairYourArmorPath;
    [SerializeField]
    private AssetPath opRepairinProgressPath;
    [SerializeField]
    private AssetPath opEnergyDepletedPath;
    [SerializeField]
    private AssetPath[] opShieldPaths;
    [SerializeField]
    private AudioItem playerHit;
    [SerializeField]
    private AudioItem shieldHit;
    [SerializeField]
    private AudioItem hitStatic;

    [Space(10), Header("Tutorial Texts")]
    [SerializeField]
    private TextID moreEnergonToRepairArmor;

    private Dictionary<AssetPath, IAssetRequest<AudioItem>> playedVoices = new Dictionary<AssetPath, IAssetRequest<AudioItem>>();
    private float blockedTimer;
    private float damageMultiplier;
    private float healValue;
    private int healingValue;
    [SerializeField]
    private float healPercentTotal = 0.25f;
    [SerializeField]
    private float timeHealingBlocked = 0.2f;
    private bool healingBlocked;
    private bool hasPlayRepair;
    public bool isInvincible;
    private bool hasPlayEnergyDepleted;
    private bool hasFinishHeal;
    private bool hasPlayAnim = true;

    public Transform BeamPosition => beamPosition;

    public override void Hit(int damage, Transform impactTransform)
    {
        // A dead or invincible player ignores hits entirely, with no sound and no HUD change.
        if (isDeath || isInvincible)
        {
            return;
        }

        if (PalmMapTargetListener.instance.IsShieldActive)
        {
            // A shield hit deals no damage but pauses shield healing for timeHealingBlocked
            // seconds (0.2 by default), counted down in Healing.
            healingBlocked = true;
            blockedTimer = timeHealingBlocked;
            HudScreen.instance.ShieldHit(impactTransform);

            if (shieldHit != null)
            {
                AudioManager.Play(shieldHit);
            }
        }
        else
        {
            float lastHealthPercent = HealthPercent;
            // On level 1 outside endless mode, damage is skipped if it would take health below 10%
            // of the total. Example: with 100 total and 15 left, a 10-point hit would leave 5,
            // which is under 10, so it is ignored. The hit sound below still plays.
            if (Manager<GameManager>.Instance.IsEndlessMode || Manager<GameManager>.Instance.CurrentLevel != 1 || HealthPoints - damage >= TotalHealhPoints * 0.1f)
            {
                base.Hit(damage, impactTransform.position);
                HudScreen.instance.PlayerHit(HealthPercent);
            }

            if (playerHit != null)
            {
                AudioManager.Play(playerHit);
                Manager<Managers.RadioMusicManager>.Instance.PlayerHit();
            }

            if (Manager<GameManager>.Instance.CurrentLevel != 1 && !PlayerManager.Instance.PlayerInformation.HasBeenHurt)
            {
                StartCoroutine(ShieldVoice());
            }

            // The low-armor voice needs this hit to cross 25% downward, and then plays half the
            // time, since Random.Range(1, 3) on ints returns 1 or 2.
            if (lastHealthPercent > 0.25 && HealthPercent <= 0.25 && UnityEngine.Random.Range(1, 3) == 1 && !opRepairYourArmorPath.IsNullOrEmpty())
            {
                StartCoroutine(GameplayManager.Instance.PlayVoice(opRepairYourArmorPath, VoicePriority.VeryHigh));
            }
        }
    }

    private IEnumerator ShieldVoice()
    {
        // The flag is set before any voice plays, so a second hit during the sequence cannot start
        // it again.
        PlayerManager.Instance.PlayerInformation.HasBeenHurt = true;
        // The three lines play in order, each followed by a wait as long as its first clip. This
        // needs at least three opShieldPaths entries and needs PlayVoice to have stored each one
        // in PlayedVoices.
        yield return StartCoroutine(GameplayManager.Instance.PlayVoice(opShieldPaths[0], VoicePriority.Highest));
        yield return Yielders.WaitForSeconds(GameplayManager.Instance.PlayedVoices[opShieldPaths[0]].Asset.subItems[0].audioClip.length);
        yield return StartCoroutine(GameplayManager.Instance.PlayVoice(opShieldPaths[1], VoicePriority.Highest));
        yield return Yielders.WaitForSeconds(GameplayManager.Instance.PlayedVoices[opShieldPaths[1]].Asset.subItems[0].audioClip.length);
        yield return StartCoroutine(GameplayManager.Instance.PlayVoice(opShieldPaths[2], VoicePriority.Highest));
        yield return Yielders.WaitForSeconds(GameplayManager.Instance.PlayedVoices[opShieldPaths[2]].Asset.subItems[0].audioClip.length);
    }

    public override void Heal(int healValue)
    {
        base.Heal(healValue);
        HudScreen.instance.PlayerHeal(HealthPercent);
        // hasPlayRepair limits the repair voice to once per shielding period. Healing clears it
        // when the shield is down or health is full.
        if (!hasPlayRepair)
        {
            StartCoroutine(WaitHealVoice());
            hasPlayRepair = true;
        }
    }

    private IEnumerator WaitHealVoice()
    {
        yield return Yielders.WaitForSeconds(1.0f);

        if (!opRepairinProgressPath.IsNullOrEmpty())
        {
            StartCoroutine(GameplayManager.Instance.PlayVoice(opRepairinProgressPath, VoicePriority.VeryHigh));
        }
    }

    public void SetDamageMultiplier(float multiplier)
    {
        this.damageMultiplier = multiplier;
    }

    public float GetDamageMultiplier()
    {
        return damageMultiplier;
    }

    private void Start()
    {
        damageMultiplier = 1f;
    }

    private void Update()
    {
        // Key L heals 1 point through the base overload, and key K deals a 10-point hit at the
        // player's own transform.
        if (Input.GetKeyUp(KeyCode.L))
        {
            Heal(1, Vector3.zero);
        }
        if (Input.GetKeyUp(KeyCode.K))
        {
            Hit(10, cachedTransform);
        }

        Healing();

        if (hasFinishHeal)
        {
            if (!hasPlayAnim)
            {
                hasPlayAnim = true;
            }
        }
    }

    void Healing()
    {
        if (healingBlocked)
        {
            blockedTimer -= Time.deltaTime;
            if (blockedTimer <= 0)
            {
                healingBlocked = false;
            }
        }

        if (PalmMapTargetListener.instance.IsShieldActive && !healingBlocked && HealthPoints < healthPointsTotal)
        {
            if (PlayerManager.Instance.Energy > 0)
            {
                // Healing builds up as a float so fractions carry over. With 100 total and 0.25
                // that is 25 points per second, about 0.42 per frame at 60 fps. So a whole point
                // is applied every third frame, and the 0.25 left over is kept.
                healValue += healthPointsTotal * healPercentTotal * Time.deltaTime;
                healingValue = Mathf.FloorToInt(healValue);

                if (healingValue > 0)
                {
                    healValue -= healingValue;
                    // The whole points are capped first by available energy and then by missing
                    // health, so exactly one energy is spent per health point restored.
                    if (healingValue > PlayerManager.Instance.Energy)
                    {
                        healingValue = PlayerManager.Instance.Energy;
                    }
                    if (HealthPoints + healingValue > healthPointsTotal)
                    {
                        healingValue = healthPointsTotal - HealthPoints;
                    }
                    Heal(healingValue);
                    PlayerManager.Instance.RemoveEnergy(healingValue);
                }

                hasFinishHeal = false;
                hasPlayAnim = false;
            }
            else
            {
                // With no energy, the depleted quote plays once. Its flag resets only when the
                // shield drops or health is full.
                if (!hasPlayEnergyDepleted)
                {
                    if (!opEnergyDepletedPath.IsNullOrEmpty())
                    {
                        StartCoroutine(GameplayManager.Instance.PlayQuote(opEnergyDepletedPath, (string)moreEnergonToRepairArmor, VoicePriority.Mediumer));
                    }
                    hasPlayEnergyDepleted = true;
                }
                if (!hasFinishHeal)
                {
                    hasFinishHeal = true;
                }
            }

        }
        else
        {
            if (!hasFinishHeal)
            {
                hasFinishHeal = true;
            }
            hasPlayRepair = false;
            hasPlayEnergyDepleted = false;
        }
    }
}
