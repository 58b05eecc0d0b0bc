/*
 * Lets the player spend currency on four upgrade tracks (weapon, armor and two tokens), chosen
 * with toggle buttons whose object names select the branch in every switch. Init shows the
 * currency, calls UpdatePanel and sets up the podium figure. It then starts the lab tutorial when
 * no view info is given, or leaves that to the mandatory-break popup's callback. UpdatePanel fills
 * stats and cost from upgrade tables indexed by the player's level per track, sets the badges, and
 * schedules WaitInteractable to enable Upgrade. tutoStep is shared by all handlers and forces the
 * tutorial order, and CLickUpgrade re-parses the cost and currency texts written earlier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

using UI;
using Audio;
using UnityEngine.UI;
using Localization;

public class UpgradeScreen : View
{
    #region DisplayVariables
    /// <summary>
    /// Selected track; its object name picks the branch in UpdatePanel and CLickUpgrade, so it must
    /// be assigned before Init, which calls UpdatePanel.
    /// </summary>
    [SerializeField] private UToggleButton currentButton;
    [SerializeField] private UButton upgrade;
    [SerializeField] private TextMeshProUGUI currency;
    /// <summary>
    /// Upgrade tables indexed by the player's level for the track (LevelUpgrade 0 weapon, 1 armor,
    /// 2 first token, 3 second token); the entry at the current level describes the next purchase,
    /// and level 5 counts as maxed.
    /// </summary>
    [SerializeField] private UpgradeWeaponList weapon;
    [SerializeField] private UpgradeWeaponList armor;
    [SerializeField] private UpgradesList token1;
    [SerializeField] private UpgradesList token2;
    [SerializeField] private TextMeshProUGUI txtCurrentNumber;        //texte des missiles actuel Laser/ armure actuel / pv token recharge
    [SerializeField] private TextMeshProUGUI txtCurrentStats;   //texte correspondant degat / sec immunité / bonus dmg token
    [SerializeField] private TextMeshProUGUI txtNextLevelStats;
    [SerializeField] private TextMeshProUGUI txtNextLevelNumber;      //texte des missiles a un niveau superieur correspondant laser/ armure / pv token recharge
    [SerializeField] private TextMeshProUGUI txtNumber;         //cout de l'upgrade
    /// <summary>
    /// Badges shown on a track's button while it is below level 5 and its next cost is within the
    /// player's currency.
    /// </summary>
    [SerializeField] private Image weaponNotif;
    [SerializeField] private Image armorNotif;
    [SerializeField] private Image token1Notif;
    [SerializeField] private Image token2Notif;

    /// <summary>
    /// maxOut and content are shown alternately by UpdatePanel; an active maxOut also keeps the
    /// Upgrade button disabled.
    /// </summary>
    [SerializeField] private GameObject maxOut;
    [SerializeField] private GameObject content;
    /// <summary>
    /// Labels used in the maxed state, showing only current values.
    /// </summary>
    [SerializeField] private TextMeshProUGUI txtCurrentNumberMax;
    [SerializeField] private TextMeshProUGUI txtCurrentStatsMax;

    #endregion


    #region Tuto
    /// <summary>
    /// Pointing fingers, enabled one at a time to mark the button the tutorial expects next.
    /// </summary>
    [SerializeField] private GameObject weaponFinger;
    [SerializeField] private GameObject armorFinger;
    [SerializeField] private GameObject token1Finger;
    [SerializeField] private GameObject token2Finger;
    /// <summary>
    /// Active from TutorialStart until the weapon button is pressed at step 8.
    /// </summary>
    [SerializeField] private GameObject tutoBLocker;


    /// <summary>
    /// Glow highlights paired with the fingers; upgradeGlow marks the Upgrade button at step 10 and
    /// is hidden after that purchase.
    /// </summary>
    [SerializeField] private GameObject weaponGlow;
    [SerializeField] private GameObject armorGlow;
    [SerializeField] private GameObject token1Glow;
    [SerializeField] private GameObject token2Glow;
    [SerializeField] private GameObject upgradeGlow;

    /// <summary>
    /// Gets tutoStep written into its step field before each NextStep call.
    /// </summary>
    [SerializeField] private TutorialPopUp tutoPopUp;
    #endregion

    #region Sounds
    [SerializeField] private AudioItem engineSound;
    [SerializeField] private AudioItem upgradeSound;
    #endregion

    /// <summary>
    /// Podium figure found in the scene with FindObjectOfType, looked up again before each use.
    /// </summary>
    private ChangeFigures onPodium;
    /// <summary>
    /// Tutorial progress: 0 means no tutorial; 1 while the intro runs; 2, 4, 6 and 8 wait for
    /// btnToken02, btnToken01, btnArmor and btnWeapon in that order; 10 waits for the Upgrade
    /// press. Odd values are set only briefly so TutoPopUp passes them to the popup.
    /// </summary>
    private int tutoStep = 0;

    /// <summary>
    /// Localized templates; UpdatePanel replaces their {0} placeholder with a number, e.g. a
    /// missile count or shield seconds.
    /// </summary>
    public TextID textArmor = new TextID();
    public TextID textMissiles = new TextID();
    public TextID textDamages = new TextID();
    public TextID textSeconds = new TextID();
    public TextID textHeal = new TextID();

    public void BackPressed()
    {
        // Any nonzero step means the lab tutorial was started, so it is stopped before leaving for
        // the home screen.
        if (tutoStep != 0)
            Manager<TutorialManager>.Instance.StopTutorial();

        onPodium = FindObjectOfType<ChangeFigures>();
        UI.UIManager.ShowView<HomeScreen>(ViewLayers.Main);

        Manager<GameManager>.Instance.PlayMenuMusic();
        Manager<GameManager>.Instance.PlayCloseTapSound();
    }

    public void ClickElement()
    {
        // Tapping the already selected button would otherwise turn its toggle off; it is forced
        // back on and nothing else changes. Every handler here assumes the selected object carries
        // a UToggleButton.
        if (EventSystem.current.currentSelectedGameObject.name.Equals(currentButton.name))
        {
            currentButton.ToggleState = true;
            return;
        }

        // During the tutorial only the expected button advances; any other toggle is switched back
        // off.
        if (tutoStep > 0)
        {
            switch (tutoStep)
            {
                case 2: // clic sur les tokens pour upgrade
                    if (EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>().name == "btnToken02")
                    {
                        // Each tutorial case runs the same sequence: odd step, swap selection,
                        // refresh the panel and podium figure, hide this highlight, show the popup
                        // at the odd step, then store the next even step and highlight the next
                        // button. E.g. at step 2 tapping btnToken02 shows popup step 3, leaves
                        // tutoStep 4 and lights the first token.
                        tutoStep = 3;

                        currentButton.ToggleState = false;
                        currentButton = EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>();
                        UpdatePanel();

                        onPodium = FindObjectOfType<ChangeFigures>();
                        onPodium.ChangeToDamageToken();
                        token2Finger.SetActive(false);
                        token2Glow.SetActive(false);

                        TutoPopUp();
                        tutoStep = 4;

                        token1Finger.SetActive(true);
                        token1Glow.SetActive(true);
                    }
                    else 
                    {
                        EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>().ToggleState = false;
                    }
                    break;

                case 4:
                    if (EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>().name == "btnToken01")
                    {
                        tutoStep = 5;

                        currentButton.ToggleState = false;
                        currentButton = EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>();
                        UpdatePanel();

                        onPodium = FindObjectOfType<ChangeFigures>();
                        onPodium.ChangeToRepairToken();
                        token1Finger.SetActive(false);
                        token1Glow.SetActive(false);

                        TutoPopUp();
                        tutoStep = 6;

                        armorFinger.SetActive(true);
                        armorGlow.SetActive(true);
                    }
                    else
                    {
                        EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>().ToggleState = false;
                    }
                    break;

                case 6:
                    if (EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>().name == "btnArmor")
                    {
                        tutoStep = 7;

                        currentButton.ToggleState = false;
                        currentButton = EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>();
                        UpdatePanel();

                        onPodium = FindObjectOfType<ChangeFigures>();
                        onPodium.ChangeToIronMan();
                        armorFinger.SetActive(false);
                        armorGlow.SetActive(false);

                        TutoPopUp();
                        tutoStep = 8;

                        weaponFinger.SetActive(true);
                        weaponGlow.SetActive(true);
                    }
                    else
                    {
                        EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>().ToggleState = false;
                    }
                    break;

                case 8:
                    if (EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>().name == "btnWeapon")
                    {
                        // UpdatePanel below runs at step 9, but its WaitInteractable check reads
                        // tutoStep 0.1 s later, when it is already 10, so it may still disable
                        // Upgrade if currency is short of the cost.
                        tutoStep = 9;
                        
                        currentButton.ToggleState = false;
                        currentButton = EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>();
                        UpdatePanel();

                        onPodium = FindObjectOfType<ChangeFigures>();
                        onPodium.ChangeToHand();
                        weaponFinger.SetActive(false);
                        weaponGlow.SetActive(false);

                        TutoPopUp();
                        tutoStep = 10;

                        // From here the Upgrade button is the tutorial's target, so it is enabled
                        // and the blocker removed.
                        upgrade.interactable = true;
                        upgradeGlow.SetActive(true);
                        tutoBLocker.SetActive(false);
                    }
                    else
                    {
                        EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>().ToggleState = false;
                    }
                    break;

                // Step 1 (intro coroutine still running) and step 10 reject every toggle tap.
                default:
                    EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>().ToggleState = false;
                    break;
            }
        }
        else
        {
            // Outside the tutorial: deselect the old button, adopt the tapped one, refresh, and
            // swap the podium figure; unknown names leave the figure as it was.
            currentButton.ToggleState = false;
            currentButton = EventSystem.current.currentSelectedGameObject.GetComponent<UToggleButton>();
            UpdatePanel();

            onPodium = FindObjectOfType<ChangeFigures>();
            switch (currentButton.name)
            {
                case "btnWeapon":
                    onPodium.ChangeToHand();
                    break;

                case "btnArmor":
                    onPodium.ChangeToIronMan();
                    break;

                case "btnToken01":
                    onPodium.ChangeToRepairToken();
                    break;

                case "btnToken02":
                    onPodium.ChangeToDamageToken();
                    break;
            }
        }
    }

    public void CLickUpgrade()
    {
        // Buys the next level of the selected track; does nothing at tutorial steps 1 to 9.
        PlayerInfo player = Manager<PlayerManager>.Instance.PlayerInformation;

        if (tutoStep == 0)
        {
            // Affordability is judged from the displayed texts, so txtNumber and currency must
            // hold integers kept in sync by UpdatePanel and Init; int.Parse throws otherwise. E.g.
            // cost 120 with currency 100 skips the purchase.
            if (int.Parse(txtNumber.text) <= int.Parse(currency.text))
            {
                Dictionary <string, string> attributes = new Dictionary<string, string>();

                switch (currentButton.name)
                {
                    case "btnWeapon":
                        // The table entry at the current level supplies the new values; the level
                        // is read again after the call for the analytics attribute.
                        player.WeaponUpgrade(weapon.ListUpgrades[player.LevelUpgrade(0)].TargetAmount, weapon.ListUpgrades[player.LevelUpgrade(0)].Damage);
                        // The cost is deducted by adding its negative.
                        player.AddCurrency(-int.Parse(txtNumber.text));
                        attributes.Add("weapon-upgrade", "weapon1");
                        attributes.Add("upgrade-level", player.LevelUpgrade(0).ToString());
                        Manager<AnalyticManager>.Instance.tagEventWithAttributes("weapon-upgrade", attributes);
                        break;

                    case "btnArmor":
                        player.ArmorUpgrade(armor.ListUpgrades[player.LevelUpgrade(1)].TargetAmount, armor.ListUpgrades[player.LevelUpgrade(1)].Damage);
                        player.AddCurrency(-int.Parse(txtNumber.text));
                        attributes.Add("armor-upgrade", "armor1");
                        attributes.Add("upgrade-level", player.LevelUpgrade(1).ToString());
                        Manager<AnalyticManager>.Instance.tagEventWithAttributes("armor-upgrade", attributes);
                        break;

                    case "btnToken01":
                        player.DefenseTokenUpgrade(token1.ListUpgrades[player.LevelUpgrade(2)].Upgrade);
                        player.AddCurrency(-int.Parse(txtNumber.text));
                        attributes.Add("token-upgrade", "defense1");
                        attributes.Add("upgrade-level", player.LevelUpgrade(2).ToString());
                        Manager<AnalyticManager>.Instance.tagEventWithAttributes("defense-repair-token", attributes);
                        break;

                    case "btnToken02":
                        player.DamageTokenUpgrade(token2.ListUpgrades[player.LevelUpgrade(3)].Upgrade);
                        player.AddCurrency(-int.Parse(txtNumber.text));
                        attributes.Add("token-upgrade", "damage1");
                        attributes.Add("upgrade-level", player.LevelUpgrade(3).ToString());
                        Manager<AnalyticManager>.Instance.tagEventWithAttributes("double-damage-token", attributes);
                        break;
                }

                AudioManager.Play(upgradeSound);

                // Refresh the currency text for the next affordability check, persist, then redraw
                // the panel for the new level and balance.
                currency.text = player.Currency.ToString();
                player.Save();
                UpdatePanel();
            }

        } else if (tutoStep == 10) {
            // Cleared before UpdatePanel so its WaitInteractable treats the screen as normal use,
            // and TutoPopUp below hands step 0 to the popup. This tutorial purchase skips the
            // affordability check.
            tutoStep = 0;
            player.WeaponUpgrade(weapon.ListUpgrades[player.LevelUpgrade(0)].TargetAmount, weapon.ListUpgrades[player.LevelUpgrade(0)].Damage);
            player.AddCurrency(-int.Parse(txtNumber.text));
            currency.text = player.Currency.ToString();
            player.Save();
            UpdatePanel();
            AudioManager.Play(upgradeSound);

            upgradeGlow.SetActive(false);

            TutoPopUp();

            Manager<TutorialManager>.Instance.StopTutorial();

            Dictionary<string, string> attributes = new Dictionary<string, string>();

            attributes.Add("weapon-upgrade", "weapon1");
            attributes.Add("upgrade-level", "2");

            Manager<AnalyticManager>.Instance.tagEventWithAttributes("weapon-upgrade", attributes);
        }
    }

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);

        if (viewInfo != null)
        {
            // Any non-null view info must be an UpgradeScreenInfo; the cast throws for other
            // types.
            UpgradeScreenInfo info = (UpgradeScreenInfo)viewInfo;
            if (info.mandatoryBreak)
            {
                StartCoroutine(ShowMandatoryBreakPopup());
            }
        }

        AudioManager.Play(engineSound);

        if (Manager<GameManager>.Instance != null)
        {
            Manager<GameManager>.Instance.PlayLabMusic(true);
        }
        
        if (Manager<PlayerManager>.Instance != null)
        {
            currency.text = Manager<PlayerManager>.Instance.PlayerInformation.Currency.ToString();
        }

        UpdatePanel();

        InitLabFigure();

        // The tutorial starts here only when opened without info; with a mandatory break it starts
        // from the popup callback instead, and with other info not at all.
        if (viewInfo == null)
        {
            TutorialStart();
        }
    }

    private void InitLabFigure()
    {
        // Needs a ChangeFigures in the scene; InitLab is called on the first one found.
        onPodium = FindObjectOfType<ChangeFigures>();

        onPodium.InitLab();
    }

    private IEnumerator ShowMandatoryBreakPopup()
    {
        // Waits 0.5 s, then shows the mandatory-break prompt; TutorialStart runs as its callback.
        yield return Yielders.WaitForSeconds(0.5f);

        GenericPopupInfo popup = new GenericPopupInfo();
        popup.reason = REASON_POPUP.MANDATORY_BREAK;
        popup.callback = TutorialStart;

        UI.UIManager.ShowView<GenericPopup>(ViewLayers.Prompt, popup);
    }

    private void TutorialStart()
    {
        // Starts only if the lab tutorial is not yet completed; step 1 blocks toggle taps until
        // the intro coroutine sets step 2.
        if (!Manager<TutorialManager>.Instance.IsTutorialCompleted(ETutorial.LAB))
        {
            Manager<TutorialManager>.Instance.StartTutorial(ETutorial.LAB, false);
            tutoStep = 1;
            StartCoroutine(StartTutorialLabStep1());
            tutoBLocker.SetActive(true);
        }
    }

    private void TutoPopUp()
    {
        // Call only after tutoStep holds the step the popup should show.
        tutoPopUp.step = tutoStep;
        tutoPopUp.NextStep();
    }

    private IEnumerator StartTutorialLabStep1()
    {
        // Popup at step 1 after 0.5 s, then 1 s later highlight the second token and accept its
        // tap.
        yield return Yielders.WaitForSeconds(.5f);

        TutoPopUp();

        yield return Yielders.WaitForSeconds(1f);

        token2Finger.SetActive(true);
        token2Glow.SetActive(true);

        tutoStep = 2;
    }

    /// <summary>
    /// Update the panel with the good data.
    /// </summary>
    public void UpdatePanel()
    {
        // Fills the panel for currentButton, sets the four badges, then schedules the Upgrade
        // button check. E.g. weapon level 2: current values come from the player, next values and
        // cost from weapon.ListUpgrades[2].
        PlayerInfo player = Manager<PlayerManager>.Instance.PlayerInformation;

        switch (currentButton.name)
        {
            case "btnWeapon":
                if (player.LevelUpgrade(0) == 5) // handle maxed out state
                {
                    maxOut.SetActive(true);
                    content.SetActive(false);

                    txtCurrentNumberMax.text = textMissiles.ToString().Replace("{0}", player.MaxMissiles.ToString());
                    txtCurrentStatsMax.text = textDamages.ToString().Replace("{0}", player.MissileDamages.ToString());
                }
                else
                {
                    maxOut.SetActive(false);
                    content.SetActive(true);

                    txtCurrentNumber.text = textMissiles.ToString().Replace("{0}", player.MaxMissiles.ToString());
                    txtNextLevelNumber.text = textMissiles.ToString().Replace("{0}", weapon.ListUpgrades[player.LevelUpgrade(0)].TargetAmount.ToString());
                    txtNumber.text = weapon.ListUpgrades[player.LevelUpgrade(0)].Cost.ToString();

                    txtCurrentStats.text = textDamages.ToString().Replace("{0}", player.MissileDamages.ToString());
                    txtNextLevelStats.text = textDamages.ToString().Replace("{0}", weapon.ListUpgrades[player.LevelUpgrade(0)].Damage.ToString());
                }
                break;

            case "btnArmor":
                    if (player.LevelUpgrade(1) == 5) // handle maxed out state
                    {
                        maxOut.SetActive(true);
                        content.SetActive(false);

                        txtCurrentNumberMax.text = textArmor.ToString().Replace("{0}", player.Armor.ToString());
                        txtCurrentStatsMax.text = textSeconds.ToString().Replace("{0}", player.ShieldTime.ToString()); 

                }
                else
                {
                    maxOut.SetActive(false);
                    content.SetActive(true);

                    txtCurrentNumber.text = textArmor.ToString().Replace("{0}", player.Armor.ToString());
                    txtNextLevelNumber.text = textArmor.ToString().Replace("{0}", armor.ListUpgrades[player.LevelUpgrade(1)].TargetAmount.ToString());
                    txtNumber.text = armor.ListUpgrades[player.LevelUpgrade(1)].Cost.ToString();

                    txtCurrentStats.text = textSeconds.ToString().Replace("{0}", player.ShieldTime.ToString());
                    // For armor the entry's Damage field is shown as shield seconds next to the
                    // player's ShieldTime.
                    txtNextLevelStats.text = textSeconds.ToString().Replace("{0}", armor.ListUpgrades[player.LevelUpgrade(1)].Damage.ToString());
                }
                break;

            case "btnToken01":
                if (player.LevelUpgrade(2) == 5) // handle maxed out state
                {
                    maxOut.SetActive(true);
                    content.SetActive(false);

                    txtCurrentNumberMax.text = textHeal.ToString().Replace("{0}", player.DefenseToken.ToString() + "%");
                    txtCurrentStatsMax.text = string.Empty;
                }
                else
                {
                    maxOut.SetActive(false);
                    content.SetActive(true);

                    // Heal values get a percent sign appended after substitution.
                    txtCurrentNumber.text = textHeal.ToString().Replace("{0}", player.DefenseToken.ToString() + "%");
                    txtNextLevelNumber.text = textHeal.ToString().Replace("{0}", token1.ListUpgrades[player.LevelUpgrade(2)].Upgrade.ToString() + "%");
                    txtNumber.text = token1.ListUpgrades[player.LevelUpgrade(2)].Cost.ToString();

                    txtCurrentStats.text = string.Empty;
                    txtNextLevelStats.text = string.Empty;
                }
                break;

            case "btnToken02":
                if (player.LevelUpgrade(3) == 5) // handle maxed out state
                {
                    maxOut.SetActive(true);
                    content.SetActive(false);

                    txtCurrentNumberMax.text = textSeconds.ToString().Replace("{0}", player.DamageToken.ToString());
                    txtCurrentStatsMax.text = string.Empty;
                }
                else
                {
                    maxOut.SetActive(false);
                    content.SetActive(true);

                    // The second token's current value comes from the previous table entry, not a
                    // player field: at level 3 entry 2 is current and entry 3 is next.
                    txtCurrentNumber.text = textSeconds.ToString().Replace("{0}", token2.ListUpgrades[player.LevelUpgrade(3) - 1].Upgrade.ToString());
                    txtNextLevelNumber.text = textSeconds.ToString().Replace("{0}", token2.ListUpgrades[player.LevelUpgrade(3)].Upgrade.ToString());
                    txtNumber.text = token2.ListUpgrades[player.LevelUpgrade(3)].Cost.ToString();

                    txtCurrentStats.text = string.Empty;
                    txtNextLevelStats.text = string.Empty;
                }
                break;

            default:
                // Unknown button names show error texts in place of numbers.
                txtCurrentNumber.text = " Error";
                txtNextLevelNumber.text = " Error";
                txtNumber.text = "Error";

                txtCurrentStats.text = string.Empty;
                txtNextLevelStats.text = string.Empty;
                break;
        }

        // The maxed test comes first, so ListUpgrades is never indexed at level 5. E.g. currency
        // 100 and next cost 120 hide the badge; cost 80 shows it.
        if (player.LevelUpgrade(0) == 5 || weapon.ListUpgrades[player.LevelUpgrade(0)].Cost > player.Currency)
        {
            weaponNotif.gameObject.SetActive(false);
        }
        else
        {
            weaponNotif.gameObject.SetActive(true);
        }

        if (player.LevelUpgrade(1) == 5 || armor.ListUpgrades[player.LevelUpgrade(1)].Cost > player.Currency)
        {
            armorNotif.gameObject.SetActive(false);
        }
        else
        {
            armorNotif.gameObject.SetActive(true);
        }

        if (player.LevelUpgrade(2) == 5 || token1.ListUpgrades[player.LevelUpgrade(2)].Cost > player.Currency)
        {
            token1Notif.gameObject.SetActive(false);
        }
        else
        {
            token1Notif.gameObject.SetActive(true);
        }

        if (player.LevelUpgrade(3) == 5 || token2.ListUpgrades[player.LevelUpgrade(3)].Cost > player.Currency)
        {
            token2Notif.gameObject.SetActive(false);
        }
        else
        {
            token2Notif.gameObject.SetActive(true);
        }

        // Each refresh schedules its own delayed check of the Upgrade button.
        StartCoroutine(WaitInteractable(player));
    }

    private IEnumerator WaitInteractable(PlayerInfo player)
    {
        yield return Yielders.WaitForSeconds(0.1f);

        // maxOut is tested first, so the cost text is not parsed when maxed; steps 1 to 9 also
        // block buying while step 10 allows it.
        if (maxOut.activeSelf || player.Currency < int.Parse(txtNumber.text) || (tutoStep != 0 && tutoStep != 10)) // prevent from buying if maxed out, missing funds or during tutorial
        {
            upgrade.interactable = false;
        }
        else
        {
            upgrade.interactable = true;
        }
    }

}

/// <summary>
/// Passed to Init; mandatoryBreak true shows the break popup, which then starts the tutorial.
/// </summary>
public class UpgradeScreenInfo : IViewInfo
{
    public bool mandatoryBreak;
}
