/*
 * Drives the in-game cheat menu. Start hides the UI and canvas, reads the current endless-mode and
 * FPS-counter state, then calls ShowPopup. ShowPopup finds the enclosing CheatMode, stops its tap
 * listener and lays out the scroll view. Button handlers toggle flags such as player or defence
 * invincibility, grant currency or energy, apply upgrades or create power-ups, and relabel the
 * clicked button through ChangeChildBtnText. Back leaves the stones page for the main page and
 * otherwise calls HidePopup, which destroys the panel through CheatMode and restarts its listener;
 * ShowPopup must have run first, since only it sets cheatMode.
 */
using HeroVisionCore.Engine.Manager;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class CheatPopup : MonoBehaviour
{

    [SerializeField] private GameObject ui = null;
    [SerializeField] private GameObject infinityStoneContent = null;
    [SerializeField] private GameObject upgradesContent = null;
    [SerializeField] private GameObject mainContent = null;

    [SerializeField] private InputField levelSelector = null;
    
    private CheatMode cheatMode;
    
    /// <summary>
    /// Screen area in pixels for the FPS label drawn in OnGUI, anchored at the top-left corner.
    /// </summary>
    private Rect fpsRect = new Rect(0f, 0f, 125f, 125f);
    
    bool isPlayerInvincible;
    bool isDefencesInvincible;
    bool isFpsCounterEnabled;
    bool isSfxEnabled = true;
    bool isEndlessModeEnabled;

    [SerializeField] private RectTransform scrollView = null;
    [SerializeField] private RectTransform infinityScrollView = null;
    /// <summary>
    /// Scroll view height and vertical anchored position, with the pair chosen by ShowPopup and
    /// OnStonesClicked according to ratio.
    /// </summary>
    private float landscapeScrollRectHeight = 425;
    private float portraitScrollRectHeight = 1500;
    private float landscapeScrollRectPosition = -400;
    private float portraitScrollRectPosition = -775;

    private Canvas canvas;

    private float ratio;
    
    //Weapons
    [SerializeField] private UpgradeWeaponList weapon = null;
    [SerializeField] private UpgradeWeaponList armor = null;
    [SerializeField] private UpgradesList token1 = null;
    [SerializeField] private UpgradesList token2 = null;
    
    [HideInInspector] private bool isEnabled;

    /// <summary>
    /// ChangeChildBtnText shows TXT_ENABLE for true and TXT_DISABLE for false.
    /// </summary>
    public static readonly string TXT_ENABLE = "Activate";
    public static readonly string TXT_DISABLE = "Deactivate";

    public bool IsPlayerInvincible => isPlayerInvincible;
    public bool IsDefencesInvincible => isDefencesInvincible;
    public bool IsFpsCounterEnabled => isFpsCounterEnabled;
    public bool IsSfxEnabled => isSfxEnabled;
    public bool IsEndlessModeEnabled => isEndlessModeEnabled;
    public bool IsEnabled => isEnabled;
    
    public void Start()
    {
        ui.SetActive(false);

        // GetComponent expects a Canvas on this same object; it stays disabled until ShowPopup
        // turns it on.
        canvas = GetComponent<Canvas>();
        canvas.enabled = false;
        
        // Seeds the flag from the saved unlock, so OnEndlessClicked does nothing when endless mode
        // is already open.
        isEndlessModeEnabled = Manager<GameManager>.Instance.EndlessModeUnlocked;

        InitButtons();

        ShowPopup();
    }


    public void HidePopup()
    {
        cheatMode.DestroyCheatPanel();
        cheatMode.StartTouchListener();
        
        ui.SetActive(false);
        isEnabled = false;
        
        canvas.enabled = false;
    }

    public void ShowPopup()
    {
        // cheatMode is looked up from the parent upward, so a CheatMode must sit on the parent or
        // one of its ancestors.
        cheatMode = transform.parent.GetComponentInParent<CheatMode>();
        cheatMode.StopTouchListener();
        
        isEnabled = true;
        
        ui.SetActive(true);
        mainContent.SetActive(true);
        infinityStoneContent.SetActive(false);
        upgradesContent.SetActive(false);
        
        ratio = (float)(Screen.width / Screen.height);

        canvas.enabled = true;
        
        // A ratio above zero picks the landscape pair, otherwise the portrait pair; e.g. 1920x1080
        // gives 1 and landscape, while 1080x1920 gives 0 and portrait.
        if (ratio > 0)
        {
            scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, landscapeScrollRectHeight);
            scrollView.anchoredPosition = new Vector3(scrollView.anchoredPosition.x, landscapeScrollRectPosition);
        }

        else
        {
            scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, portraitScrollRectHeight);
            scrollView.anchoredPosition = new Vector3(scrollView.anchoredPosition.x, portraitScrollRectPosition);
        }
    }

    public void OnStonesClicked()
    {
        // Needs a running gameplay session with a player; otherwise the click is ignored and the
        // main page stays.
        if(GameplayManager.Instance != null && GameplayManager.Instance.Player != null)
        {
            infinityStoneContent.SetActive(true);

            if (ratio > 0)
            {
                // The stones view takes its width and x position from the main scrollView and the
                // same height and position choice by ratio.
                infinityScrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, landscapeScrollRectHeight);
                infinityScrollView.anchoredPosition = new Vector3(scrollView.anchoredPosition.x, landscapeScrollRectPosition);
            }

            else
            {
                infinityScrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, portraitScrollRectHeight);
                infinityScrollView.anchoredPosition = new Vector3(scrollView.anchoredPosition.x, portraitScrollRectPosition);
            }

            mainContent.SetActive(false);
        }
    }

    public void OnLevelClicked()
    {
        int level = 0;
        // Text that does not parse leaves level at 0, which is still passed to SetLevelCheats.
        int.TryParse(levelSelector.text, out level);
        Manager<GameManager>.Instance.SetLevelCheats(level);
    }

    public void OnPlayerInvincibleClicked()
    {
        if(GameplayManager.Instance != null)
        {
            // The caption is set from the old state, so turning invincibility on shows Deactivate.
            ChangeChildBtnText(isPlayerInvincible);
            isPlayerInvincible = !isPlayerInvincible;
            GameplayManager.Instance.Player.isInvincible = isPlayerInvincible;
        }
    }

    public void OnDefenseInvincibleClicked()
    {
        if(BaseManager.Instance != null)
        {
            // Each defence point gets the new value, computed before the flag flips; with no
            // points registered only the caption and flag change.
            foreach(Base baseScript in BaseManager.Instance.DefensePoints)
            {
                baseScript.isInvincible = !isDefencesInvincible;
            }

            ChangeChildBtnText(isDefencesInvincible);
            isDefencesInvincible = !isDefencesInvincible;
        }
    }

    public void OnUpgradesClicked()
    {
        upgradesContent.SetActive(true);
        mainContent.SetActive(false);
        
        Debug.Log("OnUpgradesClicked");
    }

    /// <summary>
    /// item 0 is weapon, 1 armor, 2 and 3 the two tokens. Each upgrade applies only while
    /// LevelUpgrade for that slot is below 5, using the list entry at the current level, e.g. level
    /// 2 reads ListUpgrades[2]. Save runs even when nothing changed or item is out of range.
    /// </summary>
    public void Upgrade(int item)    
    {
        PlayerInfo playerInfo = Manager<PlayerManager>.Instance.PlayerInformation;
        switch (item)
        {
            case 0: // Weapon
                if(playerInfo.LevelUpgrade(0) < 5)
                    playerInfo.WeaponUpgrade(weapon.ListUpgrades[playerInfo.LevelUpgrade(0)].TargetAmount, weapon.ListUpgrades[playerInfo.LevelUpgrade(0)].Damage);
                break;
            
            case 1: // Armor
                if(playerInfo.LevelUpgrade(1) < 5)
                    playerInfo.ArmorUpgrade(armor.ListUpgrades[playerInfo.LevelUpgrade(1)].TargetAmount, armor.ListUpgrades[playerInfo.LevelUpgrade(1)].Damage);
                break;
            
            case 2: // Token1
                if (playerInfo.LevelUpgrade(2) < 5)
                    playerInfo.DefenseTokenUpgrade(token1.ListUpgrades[playerInfo.LevelUpgrade(2)].Upgrade);
                break;
            
            case 3: // Token2
                if (playerInfo.LevelUpgrade(3) < 5)
                    playerInfo.DamageTokenUpgrade(token2.ListUpgrades[playerInfo.LevelUpgrade(3)].Upgrade);
                break;
        }   
        
        playerInfo.Save();
    }
    
    public void OnSFXOffClicked()
    {
        isSfxEnabled = !isSfxEnabled;
        
        // Unlike the other toggles, the caption here is set from the new state, and the flag
        // drives the audio manager's MusicEnabled.
        ChangeChildBtnText(isSfxEnabled);
        Manager<Audio.AudioManager>.Instance.MusicEnabled = isSfxEnabled;
    }

    public void OnFPSClicked()
    {
        // The HUD counter is switched only when a HudScreen instance exists, but OnGUI still draws
        // its own label from the flag.
        ChangeChildBtnText(isFpsCounterEnabled);
        
        isFpsCounterEnabled = !isFpsCounterEnabled;

        if (HudScreen.instance != null)
        {
            ((BumblebeeHud)HudScreen.instance).ToggleFpsCounter(isFpsCounterEnabled);
        }
    }

    public void OnVibraniumClicked()
    {
        if(Manager<PlayerManager>.Instance != null)
        {
            PlayerInfo playerInfo = Manager<PlayerManager>.Instance.PlayerInformation;
            
            if(playerInfo != null)
            {
                // Adds a fixed 50 and saves right away; the manager and player info must both
                // exist.
                playerInfo.AddCurrency(50);
        
                playerInfo.Save();
            }
        }
    }

    public void OnEnergyClicked()
    {
        if(Manager<PlayerManager>.Instance != null)
        {
            PlayerInfo playerInfo = Manager<PlayerManager>.Instance.PlayerInformation;
            
            if(playerInfo != null)
            {
                // Same pattern as the currency cheat: a fixed 50 energy, then an immediate save.
                playerInfo.AddEnergy(50);
        
                playerInfo.Save();
            }
        }
    }

    public void OnDoubleDamageClicked()
    {
        // The id is "doubledamage" followed by the Token2 slot level minus one, e.g. level 2 gives
        // "doubledamage1"; the instance is created with true and not kept.
        var powerUpTemplate = HeroCore.PowerUpModule.GetPowerUpTemplate<HeroVisionCore.Engine.PowerUp.PowerUpTemplate>(new HeroVisionCore.Engine.PowerUp.PowerUpId("doubledamage" + (Manager<PlayerManager>.Instance.PlayerInformation.LevelUpgrade(3) - 1)));
        var powerUp = new HeroVisionCore.Engine.PowerUp.PowerUpGroup.PowerUpInstance(powerUpTemplate, true);
        Debug.Log("OnDoubleDamageClicked");
    }

    public void OnDefenseRepairClicked()
    {
        // Same pattern, with "fixarmor" and the Token1 slot, number 2, minus one.
        var powerUpTemplate = HeroCore.PowerUpModule.GetPowerUpTemplate<HeroVisionCore.Engine.PowerUp.PowerUpTemplate>(new HeroVisionCore.Engine.PowerUp.PowerUpId("fixarmor" + (Manager<PlayerManager>.Instance.PlayerInformation.LevelUpgrade(2)- 1)));
        var powerUp = new HeroVisionCore.Engine.PowerUp.PowerUpGroup.PowerUpInstance(powerUpTemplate, true);
        Debug.Log("OnDefenseRepairClicked");
    }

    public void OnEndlessClicked()
    {
        // One-way: once unlocked, whether here or already at Start, further clicks do nothing.
        if (!isEndlessModeEnabled)
        {
            if(Manager<GameManager>.Instance != null)
            {
                ChangeChildBtnText(isEndlessModeEnabled);
                Manager<GameManager>.Instance.UnlockEndless();
                isEndlessModeEnabled = !isEndlessModeEnabled;
            }
        }
    }

    public void Back()
    {
        // Only the stones page is checked; from any other state, including the upgrades page, Back
        // closes the popup.
        if (infinityStoneContent.activeSelf)
        {
            infinityStoneContent.SetActive(false);
            mainContent.SetActive(true);
        }
        else HidePopup();
    }

    void OnGUI()
    {
        if(isFpsCounterEnabled)
        {
            // Frame rate from the smoothed delta time, e.g. 0.0167 s gives "Fps : 60", since N0
            // rounds to a whole number.
            GUI.Label(fpsRect, string.Format("Fps : {0}", (1f / Time.smoothDeltaTime).ToString("N0")));
        }
    }

    void ChangeChildBtnText(bool state)
    {
        // Writes to the text under the currently selected UI object, so it must run from a
        // button's click while that button is selected.
        EventSystem.current.currentSelectedGameObject.GetComponentInChildren<TextMeshProUGUI>().text = state ? TXT_ENABLE : TXT_DISABLE;
    }

    void InitButtons()
    {
        if (HudScreen.instance != null)
        {
            // Reads the HUD's current counter state so the flag matches it when the popup opens.
            isFpsCounterEnabled = ((BumblebeeHud)HudScreen.instance).CurrentFpsCounterState();
        }
    }
    
}
