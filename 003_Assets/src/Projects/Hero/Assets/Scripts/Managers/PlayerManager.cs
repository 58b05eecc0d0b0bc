/*
 * Holds the player's runtime profile and routes currency and energy changes through it, raising
 * events for the UI. LoadCurrentHero clones the serialized base profile, loads saved data into the
 * clone and then loads tutorial progress, so the other members assume it has run. At the end of a
 * round ConvertToCurency turns leftover energy and health into currency. A coroutine then counts
 * that currency up on the result screen while draining energy.
 */
using Audio;
using HeroVisionCore.Engine.Manager;
using System.Collections;
using UnityEngine;

public class PlayerManager : Manager<PlayerManager>
{
    public delegate void EnergyPercentChangedEventHandler(float energyPercent, bool isAdded);
    public event IntEventHandler OnCurencyUpdated;
    public event EnergyPercentChangedEventHandler OnEnergyPercentChanged;

    [SerializeField]
    private PlayerInfo heroPlayerInfoBase;
    private PlayerInfo heroPlayerInfo;
    private bool isHeroLoaded;

    [SerializeField]
    private AudioItem healthConversion;
    private AudioObject conversion;
    private int curencyWon;
    private int curencyMultiplier = 1;

    public bool IsHeroLoaded { get { return isHeroLoaded; } }
    public PlayerInfo PlayerInformation { get { return heroPlayerInfo; } }
    /// <summary>
    /// The product is truncated toward zero: 15 damage with a 1.5 multiplier gives 22.
    /// </summary>
    public int PlayerMissileDamages { get { return (int)(heroPlayerInfo.MissileDamages * GameplayManager.Instance.Player.GetDamageMultiplier()); } }
    public int MaxTargets { get { return heroPlayerInfo.MaxMissiles; } }
    public int Curency { get { return heroPlayerInfo.Currency; } }
    public int Energy { get { return heroPlayerInfo.Energy; } }
    public float EnergyPercent { get { return heroPlayerInfo.EnergyPercent; } }

    public void LoadCurrentHero()
    {
        // Working on a clone keeps runtime changes out of the serialized base asset.
        heroPlayerInfo = Instantiate(heroPlayerInfoBase);
        heroPlayerInfo.Load();
        isHeroLoaded = true;
        Manager<TutorialManager>.Instance.LoadTutorial();
    }

    public void SaveCurrentHero()
    {
        heroPlayerInfo.Save();
    }

    public void RemoveCurencyMultiplier()
    {
        curencyMultiplier = 1;
    }
    public void MultiplierCurency(int multiplier)
    {
        // The multiplier stays in force for every AddCurency call until RemoveCurencyMultiplier
        // resets it to 1.
        curencyMultiplier = multiplier;
    }

    public void AddCurency(int curency)
    {
        // The multiplied amount goes both to the saved profile and to the round's gameplay tally
        // before listeners hear the new total.
        heroPlayerInfo.AddCurrency(curency * curencyMultiplier);
        GameplayManager.Instance.AddCurrency(curency * curencyMultiplier);
        if (OnCurencyUpdated != null)
        {
            OnCurencyUpdated(this, heroPlayerInfo.Currency);
        }
    }
    public void RemoveCurency(int curency)
    {
        // Removal skips the multiplier, the round tally and the update event.
        heroPlayerInfo.AddCurrency(-curency);
    }
    public void AddEnergy(int energy)
    {
        heroPlayerInfo.AddEnergy(energy);
        EnergyUpdated(true);
    }
    public void RemoveEnergy(int energy)
    {
        heroPlayerInfo.RemoveEnergy(energy);
        EnergyUpdated(false);
    }
    public void ConvertToCurency(int healthPoints, ResultScreen screen)
    {
        // The won amount is not added to the profile here; EmptyingEnergy adds it once the
        // count-up finishes.
        curencyWon = PlayerInformation.ConvertEnergyToCurrency();
        curencyWon += PlayerInformation.ConvertHealthToCurrency(healthPoints);
        if (healthConversion != null)
	    {
            conversion = AudioManager.Play(healthConversion);
        }
	
		StartCoroutine (EmptyingEnergy (screen));
    }

    public void SeenMandatoryVideo()
    {
        // Does nothing before a hero is loaded or once the flag is already set, so the profile is
        // saved at most once for this.
        if (PlayerInformation == null || PlayerInformation.HasSeenMandatoryVideo)
        {
            return;
        }

        PlayerInformation.HasSeenMandatoryVideo = true;
        PlayerInformation.Save();
    }

    IEnumerator EmptyingEnergy(ResultScreen screen)
	{ 
		int curencyToAdd = 0;
		// Each 0.02 s step moves one unit of currency and removes 5 energy, and the loop lasts
		// until both run out: 50 currency with 100 energy takes 50 steps, about one second.
		while (PlayerInformation.EnergyPercent > 0 || curencyWon > 0) 
		{
			yield return Yielders.WaitForSeconds (0.02f);
			
			if(curencyWon > 0) 
			{
				curencyToAdd++;
                // Only the round tally grows per step so the screen can count up; the profile
                // receives the whole sum after the loop.
                GameplayManager.Instance.AddCurrency(1);
				curencyWon--;
				screen.UpdateCurency ();
			}
			
			if (Energy > 0)
			{
				RemoveEnergy (5);
			}
		}
		
		PlayerInformation.AddCurrency (curencyToAdd);

        if (conversion != null)
        {
            conversion.Stop();
        }
			
		// Tells the result screen that the count-up is done.
		screen.Finished = true;
	}

    private void EnergyUpdated(bool isAdded = false)
    {
        if (OnEnergyPercentChanged != null)
        {
            OnEnergyPercentChanged(heroPlayerInfo.EnergyPercent, isAdded);
        }
    }
}
