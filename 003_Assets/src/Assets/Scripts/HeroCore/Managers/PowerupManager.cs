/*
 * Builds the set of weapon and power-up templates a run may drop and runs a spawner over them as a
 * coroutine. Start caches the power-up module, so StartPowerUpSpawn must not be called before
 * Start has run. Weapon templates come first, then power-ups whose tier follows the player's
 * upgrade levels, and the endless-mode flag is passed to the spawner. StopPowerUpSpawn halts and
 * disposes the spawner, while PowerUpSpawner and PowerUpPosition expose it and the spawn point to
 * other code.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay;
using Gameplay.Powerup;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using UnityEngine;

public class PowerupManager : AbstractScopedManager<PowerupManager>
{
    private IPowerUpModule powerUpModule;
    
    private IPowerUpSpawner powerUpSpawner;

    [SerializeField]
    private SpawnPoint powerUpSpawnPoint;

    private void Start()
    {
        powerUpModule = HeroCore.PowerUpModule;
    }

    protected override void Initialize()
    {
    }

    public void StartPowerUpSpawn()
    {
        var unlockedPowerUps = UnlockedPowerUp();
        var maxPowerUpTaken = Manager<GameManager>.Instance.GetDifficulty == GameManager.Difficulty.NORMAL ? Manager<GameManager>.Instance.CurrentLevel : 10;
        var templates = UnlockedWeapon().Concat(unlockedPowerUps);
        // The spawner is also the enumerator that StartCoroutine runs below, and StopPowerUpSpawn
        // needs this same reference to stop it.
        powerUpSpawner = powerUpModule.CreatePowerUpSpawner(templates, Manager<GameManager>.Instance.IsEndlessMode);
        Manager<WeaponManager>.Instance.WeaponsAvailables = null;
        StartCoroutine(powerUpSpawner);

    }

    public void StopPowerUpSpawn()
    {
        // With no spawner running the call has no effect, so stopping twice does nothing the
        // second time.
        if(powerUpSpawner != null)
        {
            StopCoroutine(powerUpSpawner);
            powerUpSpawner.Dispose();
            powerUpSpawner = null;
        }
    }

    public IPowerUpSpawner PowerUpSpawner
    {
        get
        {
            return powerUpSpawner;
        }
    }

    private IEnumerable<IPowerUp> UnlockedPowerUp()
    {
        // Until a marker has been found only double damage is offered; after that armour repair is
        // added too.
        if(AbstractScopedManager<GameplayManager>.Instance.NbMarkerFound == 0)
        {
            // The id suffix is the upgrade level minus one, so a LevelUpgrade(3) of 2 gives the id
            // doubledamage1.
            return new List<IPowerUp>
            {
                powerUpModule.GetPowerUpTemplate<PowerUpTemplate>(new PowerUpId("doubledamage" + (Manager<PlayerManager>.Instance.PlayerInformation.LevelUpgrade(3) - 1)))
            };
        }
        return new List<IPowerUp>
        {
            powerUpModule.GetPowerUpTemplate<PowerUpTemplate>(new PowerUpId("doubledamage" + (Manager<PlayerManager>.Instance.PlayerInformation.LevelUpgrade(3) - 1))),
            powerUpModule.GetPowerUpTemplate<PowerUpTemplate>(new PowerUpId("fixarmor" + (Manager<PlayerManager>.Instance.PlayerInformation.LevelUpgrade(2) - 1)))
        };
    }

    private IEnumerable<IPowerUp> UnlockedWeapon()
    {

        // Every weapon is offered at tier 0, whatever the player's upgrades.
        var list = new List<IPowerUp>{  powerUpModule.GetPowerUpTemplate<PowerUpTemplate>(new PowerUpId("auto0")),
                powerUpModule.GetPowerUpTemplate<PowerUpTemplate>(new PowerUpId("super0")),
                powerUpModule.GetPowerUpTemplate<PowerUpTemplate>(new PowerUpId("allSpark0")),
                powerUpModule.GetPowerUpTemplate<PowerUpTemplate>(new PowerUpId("energon0")),
                powerUpModule.GetPowerUpTemplate<PowerUpTemplate>(new PowerUpId("beam0")),
                powerUpModule.GetPowerUpTemplate<PowerUpTemplate>(new PowerUpId("black0"))};

        for(int i = 0; i < list.Count; i++)
        {
            // Each template must be a WeaponPowerUp or the cast throws; its voices load in a
            // separate coroutine, so they may still be loading when the spawner starts.
            StartCoroutine(((WeaponPowerUp)list[i]).LoadVoices());
        }
        return list;
    }

    public Vector3 PowerUpPosition
    {
        get
        {
            return powerUpSpawnPoint.Get;
        }
    }
}
