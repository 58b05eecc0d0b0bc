/*
 * Records which weapon types the player has activated at least once, advancing an achievement on
 * each first activation. It also trims the spawner's weapon group so that a given weapon template
 * stops spawning. weaponActivated holds six counters that Start creates and ActivateWeapon
 * indexes. UpdateWeaponList caches the spawner's group 1 members on its first call. Each call then
 * writes back a new array built from that cached list without the removed template.
 */
using UnityEngine;
using HeroVisionCore.Engine;
using System.Collections.Generic;
using Gameplay.Powerup;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using Torrotor.Framework.AssetBundle;

public class WeaponManager : Manager<WeaponManager>
{
    private WeaponPowerUpGroup.WeaponPowerUpInstance[] weaponsAvailables;

    /// <summary>
    /// One slot per tracked type in the order AUTO, SUPER, ALLSPARK, ENERGON, BEAM, BLACK. This
    /// follows the switch in ActivateWeapon, not the order of the WeaponType enum.
    /// </summary>
    private List<int> weaponActivated = new List<int>();

    void Start()
    {

        // ActivateWeapon indexes slots 0 to 5, so it relies on Start having added these six zeros
        // first.
        for (int i = 0; i < 6; i++)
        {
            weaponActivated.Add(0);
        }
    }
    
    public List<int> WeaponActivated
    {
        get { return weaponActivated; }
        set { weaponActivated = value; }
    }

    /// <summary>
    /// Only the first activation of a type counts: the slot goes from 0 to 1 and stays there. GUN,
    /// ROLEPLAYSWORD and CYBER_SWORD have no case and change nothing.
    /// </summary>
    public void ActivateWeapon(WeaponType type)
    {
        switch (type)
        {
            case WeaponType.AUTO:
                if (weaponActivated[0] == 0)
                {
                    weaponActivated[0]++;
                    AchievementAllTypeWeapon();
                }
                break;
            case WeaponType.SUPER:
                if (weaponActivated[1] == 0)
                {
                    weaponActivated[1]++;
                    AchievementAllTypeWeapon();
                }
                break;
            case WeaponType.ALLSPARK:
                if (weaponActivated[2] == 0)
                {
                    weaponActivated[2]++;
                    AchievementAllTypeWeapon();
                }
                break;
            case WeaponType.ENERGON:
                if (weaponActivated[3] == 0)
                {
                    weaponActivated[3]++;
                    AchievementAllTypeWeapon();
                }
                break;
            case WeaponType.BEAM:
                if (weaponActivated[4] == 0)
                {
                    weaponActivated[4]++;
                    AchievementAllTypeWeapon();
                }
                break;
            case WeaponType.BLACK:
                if (weaponActivated[5] == 0)
                {
                    weaponActivated[5]++;
                    AchievementAllTypeWeapon();
                }
                break;
        }
        
    }

    public void AchievementAllTypeWeapon()
    {
        // Achievement 10 gains one step per distinct type activated. When AddProgression returns
        // true, index 10 is stored as NewAchievement.
        if (AchievementManager.Instance.AchievementsList.PlayerAchivements[10].AddProgression(1))
            AchievementManager.Instance.NewAchievement = 10;
    }


    public void UpdateWeaponList(Gameplay.Powerup.WeaponPowerUp remove)
    {
        if (PowerupManager.Instance != null)
        {
            if (((PowerUpSpawner)PowerupManager.Instance.PowerUpSpawner) == null)
                return;

            // Group index 1 of the spawner is read as the weapon group, and its members are cast
            // to weapon instances.
            WeaponPowerUpGroup.WeaponPowerUpInstance[] weaponPowerUpList = (Gameplay.Powerup.WeaponPowerUpGroup.WeaponPowerUpInstance[])((PowerUpSpawner)PowerupManager.Instance.PowerUpSpawner).Groups[1].Members;

            // Set only once, so every later call starts again from this first snapshot rather than
            // from the last trimmed array.
            if (WeaponsAvailables == null)
                WeaponsAvailables = weaponPowerUpList;
            // The result holds one fewer entry than the snapshot. If remove matches nothing, all n
            // weapons pass the test, but the index check keeps only the first n-1. For example,
            // with 4 weapons and no match, the fourth one is left out.
            WeaponPowerUpGroup.WeaponPowerUpInstance[] remainingWeapons = new WeaponPowerUpGroup.WeaponPowerUpInstance[WeaponsAvailables.Length - 1];
            int index = 0;
            foreach (var weapon in WeaponsAvailables)
            {
                if ((Gameplay.Powerup.WeaponPowerUp)weapon.Template != remove)
                {
                    if (index < remainingWeapons.Length)
                        remainingWeapons[index] = weapon;
                    index++;
                }
            }
            ((PowerUpSpawner)PowerupManager.Instance.PowerUpSpawner).Groups[1].Members = remainingWeapons;
        }
    }

    public WeaponPowerUpGroup.WeaponPowerUpInstance[] WeaponsAvailables
    {
        get { return weaponsAvailables; }
        set { weaponsAvailables = value; }
    }
}
