/*
 * Holds the player's progression and stats in a ScriptableObject and saves part of them through
 * the serializable PlayerData record. Load copies the saved record, or a new default one, into the
 * fields. Save copies them back and writes the record through GameManager, so Load must run before
 * Save. Upgrade methods replace stat values, raise a per-category level and award achievements at
 * levels 2 and 5. Load and Save never copy energy or hasSeenMandatoryVideo, so these exist only in
 * memory.
 */
using System;
using Torrotor.Framework.AssetBundle;
using DG.Tweening;
using Inspector;
using Localization;
using UnityEngine;
using Managers;
using System.Collections.Generic;

[Serializable]
public sealed class PlayerData
{
    public int numberCurency;
    public int totalCurency;
    public bool hasSeenMandatoryBreak;
    public bool hasBeenHurt;
    public bool hasSeenArOption;

    /// <summary>
    /// These defaults are what a new player gets. When no save is found, Load falls back to a new
    /// PlayerData and overwrites the inspector values with these.
    /// </summary>
    public int maxMissiles = 3;
    public int missileDamages = 10;
    public int armor = 100;
    public float shieldTime = 2;
    public int damageToken = 5;
    public int defenseToken = 25;
    /// <summary>
    /// levelUpgrades holds one level per upgrade category: index 0 weapon, 1 armor, 2 defense
    /// token, 3 damage token. All start at 1.
    /// </summary>
    public int[] levelUpgrades = new int[] { 1,1,1,1 };
}

[Serializable]
[CreateAssetMenu]
public class PlayerInfo : ScriptableObject
{
    private bool hasSeenMandatoryBreak;
    private bool hasBeenHurt;
    private PlayerData playerDataSave;

    [Inspect]
    [SerializeField]
    protected string KEY = string.Empty;

    [SerializeField]
    private int maxMissiles = 3;
    [SerializeField]
    private int missileDamages = 10;
    private int currency;
    private int totalCurrency;
    [SerializeField]
    private int maxEnergy = 20;
    private int energy;
    [SerializeField]
    private int armor = 100;
    [SerializeField]
    private float shieldTime = 2;
    [SerializeField]
    private int damageToken = 5;
    [SerializeField]
    private int defenseToken = 25;
    
    private int[] levelUpgrades = new int[] { 1,1,1,1 };
    [SerializeField]
    private int totalEnergyForCurrency = 20;
    [SerializeField]
    private int totalHealthForCurrency = 100;
    private bool hasSeenArOption;
    private bool hasSeenMandatoryVideo;

    public bool HasSeenArOption
    {
        get
        {
            return hasSeenArOption;
        }
        set
        {
            hasSeenArOption = value;
        }
    }
    
    public bool HasSeenMandatoryVideo
    {
        get
        {
            return hasSeenMandatoryVideo;
        }
        set
        {
            hasSeenMandatoryVideo = value;
        }
    }

    public bool HasBeenHurt { get => hasBeenHurt; set => hasBeenHurt = value; }

    public int MaxMissiles => maxMissiles;

    public int MissileDamages => missileDamages;

    public int LevelUpgrade(int i)
    {
        return levelUpgrades[i];
    }

    public int Armor => armor;

    public float ShieldTime => shieldTime;

    public int DamageToken => damageToken;

    public int DefenseToken => defenseToken;

    public int Currency => currency;

    public int Energy => energy;

    /// <summary>
    /// Energy above maxEnergy reads as full. With a max of 20, energy 25 gives 1.0 and energy 5
    /// gives 0.25.
    /// </summary>
    public float EnergyPercent => (float)(energy > maxEnergy ? maxEnergy : energy) / maxEnergy;

    public bool HasSeenMandatoryBreak
    {
        get
        {
            return hasSeenMandatoryBreak;
        }
        set
        {
            hasSeenMandatoryBreak = value;
        }
    }

    public void Load()
    {
        playerDataSave = GameManager.Instance.Load<PlayerData>(GameManager.Instance.PlayerDataFileName);
        if (playerDataSave == null)
        {
            playerDataSave = new PlayerData();
        }

        hasSeenArOption = playerDataSave.hasSeenArOption;
        currency = playerDataSave.numberCurency;
        totalCurrency = playerDataSave.totalCurency;
        armor = playerDataSave.armor;
        shieldTime = playerDataSave.shieldTime;
        damageToken = playerDataSave.damageToken;
        defenseToken = playerDataSave.defenseToken;
        // The array is taken by reference, so later upgrades change the same array that Save
        // writes back.
        levelUpgrades = playerDataSave.levelUpgrades;
        maxMissiles = playerDataSave.maxMissiles;
        missileDamages = playerDataSave.missileDamages;
        hasSeenMandatoryBreak = playerDataSave.hasSeenMandatoryBreak;
        hasBeenHurt = playerDataSave.hasBeenHurt;
    }

    public void Save()
    {
        // playerDataSave is set only in Load. Save reuses that instance and fills its fields
        // before writing it.
        playerDataSave.hasSeenArOption = hasSeenArOption;
        playerDataSave.hasBeenHurt = hasBeenHurt;
        playerDataSave.numberCurency = currency;
        playerDataSave.totalCurency = totalCurrency;
        playerDataSave.armor = armor;
        playerDataSave.shieldTime = shieldTime;
        playerDataSave.damageToken = damageToken;
        playerDataSave.defenseToken = defenseToken;
        playerDataSave.levelUpgrades = levelUpgrades;
        playerDataSave.maxMissiles = maxMissiles;
        playerDataSave.missileDamages = missileDamages;
        playerDataSave.hasSeenMandatoryBreak = hasSeenMandatoryBreak;

        GameManager.Instance.Save(GameManager.Instance.PlayerDataFileName, playerDataSave);
    }

    public void AddCurrency(int currencyToAdd)
    {
        currency += currencyToAdd;

        // Negative amounts lower the spendable currency but leave the lifetime total and analytics
        // unchanged.
        if(currencyToAdd > 0)
        {
            totalCurrency += currencyToAdd;
            
            Dictionary<string, string> currencyEarned = new Dictionary<string, string>();
            currencyEarned.Add("shard-earned", currencyToAdd.ToString());
            currencyEarned.Add("shard-total", totalCurrency.ToString());
            AnalyticManager.Instance.tagEventWithAttributes("allspark-shard", currencyEarned);
        }
    }

    public void AddEnergy(int energyToAdd)
    {
        energy += energyToAdd;
    }

    public void RemoveEnergy(int energyToRemove)
    {
        energy -= energyToRemove;
        // Removal floors energy at 0. AddEnergy has no upper cap; only EnergyPercent clamps the
        // displayed value.
        if (energy < 0)
        {
            energy = 0;
        }
    }

    public int ConvertEnergyToCurrency()
    {
        return ConvertToCurrency(energy, totalEnergyForCurrency);
    }
    
    public int ConvertHealthToCurrency(int health)
    {
        return ConvertToCurrency(health, totalHealthForCurrency);
    }

    private int ConvertToCurrency(int valueToConvert, int valueForCurrency)
    {
        // Integer division drops the remainder: 45 energy at 20 per unit gives 2. The source value
        // is not reduced here.
        return valueToConvert / valueForCurrency; 
    }

    public void WeaponUpgrade(int missilesAmount, int damages)
    {
        maxMissiles = missilesAmount;
        missileDamages = damages;
        levelUpgrades[0]++;
        // Starting from level 1, the first upgrade reaches 2 and the fourth reaches 5. The levels
        // in between award nothing.
        if (levelUpgrades[0] == 2)
        {
            AchievementUpgrade();
        }
        else if(levelUpgrades[0] == 5)
        {
            AchievementMax();
        }
    }

    public void ArmorUpgrade(int newArmor, float newTime)
    {
        armor = newArmor;
        shieldTime = newTime;
        levelUpgrades[1]++;
        if (levelUpgrades[1] == 2)
        {
            AchievementUpgrade();
        }
        else if (levelUpgrades[1] == 5)
        {
            AchievementMax();
        }
    }

    public void DefenseTokenUpgrade(int newDefense)
    {
        defenseToken = newDefense;
        levelUpgrades[2]++;
        if (levelUpgrades[2] == 2)
        {
            AchievementUpgrade();
        }
        else if (levelUpgrades[2] == 5)
        {
            AchievementMax();
        }
    }

    public void DamageTokenUpgrade(int newDamage)
    {
        damageToken = newDamage;
        levelUpgrades[3]++;
        if (levelUpgrades[3] == 2)
        {
            AchievementUpgrade();
        }
        else if (levelUpgrades[3] == 5)
        {
            AchievementMax();
        }
    }

    public void AchievementUpgrade()
    {
        // Each achievement gets one step of progress. When AddProgression returns true, that
        // achievement becomes NewAchievement; if both return true, the second one is kept.
        if (AchievementManager.Instance.AchievementsList.PlayerAchivements[AchievementManager.Achievement.TECH_100_SHARDS].AddProgression(1))
        {
            AchievementManager.Instance.NewAchievement = AchievementManager.Achievement.TECH_100_SHARDS;
        }
        if (AchievementManager.Instance.AchievementsList.PlayerAchivements[AchievementManager.Achievement.TECH_FIRST_UPGRADE].AddProgression(1))
        {
            AchievementManager.Instance.NewAchievement = AchievementManager.Achievement.TECH_FIRST_UPGRADE;
        }
    }

    public void AchievementMax()
    {
        if (AchievementManager.Instance.AchievementsList.PlayerAchivements[AchievementManager.Achievement.TECH_MAXED_UPGRADE].AddProgression(1))
        {
            AchievementManager.Instance.NewAchievement = AchievementManager.Achievement.TECH_MAXED_UPGRADE;
        }
    }
}
