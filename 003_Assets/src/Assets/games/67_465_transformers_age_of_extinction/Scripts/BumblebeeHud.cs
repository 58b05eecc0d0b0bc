/*
 * Runs the in-game HUD: the general and quote panels, the timed weapon screen and the
 * double-damage timer. A weapon power goes through ActivateWeaponScreen (set the label, hide the
 * general panel, show the screen with the weapon parts hidden), then ShowWeapon (start the
 * countdown), then WeaponPowerDone (outro and close). Update drains both countdowns each frame and
 * turns them into fill amounts. Only one general panel is tracked at a time, and ShowGeneral is
 * refused while the weapon screen is up.
 */
using System;
using System.Collections;
using Inspector;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BumblebeeHud : HudScreen
{
    private static readonly int weaponScreenIntroAnimation = Animator.StringToHash("ANIM_AvengersStones");
    private static readonly int weaponScreenOutroAnimation = Animator.StringToHash("ANIM_AvengersStones_Outro");

    #region Serialized Fields

    [Space(10f)]

    [Header("Double damage")]

    [Space(5f)]

    [SerializeField]
    private GameObject doubleDamageTimer;

    [SerializeField]
    private Image fillDoubleDamageTimer;

    [Space(10f)]
    [Header("General screen")]

    [Space(5f)]
    [SerializeField]
    private GeneralScreen generalScreen;
    [SerializeField]
    private GeneralScreen optimusPrimeScreen;

    [Space(10f)]
    [Header("Weapon screen")]

    [Space(5f)]

    [SerializeField]
    private GameObject weaponScreen;

    [SerializeField]
    private Animator weaponScreenAnimator;

    [SerializeField]
    private GameObject weapon;

    [SerializeField]
    private WeaponItemsByType weapomItemsByType;

    [Space(10f), SerializeField]
    private TextMeshProUGUI scanText;

    [SerializeField]
    private Color normalColor;

    [SerializeField]
    private Color hitColor;

    [SerializeField]
    private GameObject fpsCounter;

    #endregion

    #region Private Fields

    /// <summary>
    /// Panel now shown, or null; SelectGeneral and HideTransformersPanel keep at most one of them
    /// active.
    /// </summary>
    private GeneralScreen currentShownGeneral;
    /// <summary>
    /// Remaining and starting seconds of the weapon power; the HUD stops updating once weaponTimer
    /// reaches 0.
    /// </summary>
    private float weaponTimer;
    private float weaponTotalTime;
    /// <summary>
    /// Key into weapomItemsByType for the stone images and line driven by the weapon timer.
    /// </summary>
    private WeaponType activeStoneType;

    /// <summary>
    /// Remaining and starting seconds of double damage, drained with the TimeManager delta rather
    /// than Time.deltaTime.
    /// </summary>
    private float damageTimer;
    private float damageTotalTime;

    #endregion

    #region Public Methods

    /// <summary>
    /// Toggles the FPS Counter
    /// </summary>
    /// <param name="state">Flag true to show.</param>
    public void ToggleFpsCounter(bool state)
    {
        fpsCounter.SetActive(state);
    }

    public bool CurrentFpsCounterState()
    {
        return fpsCounter.activeSelf;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Activate weapon screen.
    /// </summary>
    /// <param name="weaponName">Weapon name.</param>
    /// <param name="type">Weapon type.</param>
    public void ActivateWeaponScreen(string weaponName, WeaponType type)
    {
        this.scanText.text = weaponName;
        this.activeStoneType = type;

        // Closes any open general or quote panel before the weapon screen is shown.
        HideTransformersPanel();

        LoadWeaponScreen();
    }

    /// <summary>
    /// Show weapon and initialize time.
    /// </summary>
    /// <param name="weaponType">WeaponType.</param>
    /// <param name="weaponTime">Weapon time.</param>
    public void ShowWeapon(WeaponType weaponType, float weaponTime)
    {
        this.weapon.SetActive(true);
        this.activeStoneType = weaponType;
        this.weaponTimer = weaponTime;
        this.weaponTotalTime = weaponTime;
        // The stone background and fill start full; ShowHero hides them again when the power ends.
        this.weapomItemsByType[this.activeStoneType].stonesBackground.gameObject.SetActive(true);
        this.weapomItemsByType[this.activeStoneType].stonesFill.fillAmount = 1f;
    }

    /// <summary>
    /// Weapon time is finished.
    /// </summary>
    public void WeaponPowerDone()
    {
        this.weaponTimer = 0f;
        this.StartCoroutine(this.ShowHeroEndPower());
    }

    public void ShowGeneral(GameplayManager.EGenerals general)
    {
        // General panels are not shown over an open weapon screen, and the request is dropped, not
        // queued.
        if (weaponScreen.activeSelf)
        {
            return;
        }
        SelectGeneral(general);
        currentShownGeneral.Activate(general);
    }

    /// <summary>
    /// Hide General HUD info.
    /// </summary>
    public void HideTransformersPanel()
    {
        if (this.currentShownGeneral != null)
        {
            this.currentShownGeneral.Deactivate();
            this.currentShownGeneral = null;
        }
    }

    /// <summary>
    /// Show quote HUD info.
    /// </summary>
    /// <param name="quote">Quote marker data.</param>
    public void ShowQuote(string quote)
    {
        // Quotes always use the OPTIMUS_PRIME panel.
        SelectGeneral(GameplayManager.EGenerals.OPTIMUS_PRIME);


        if (this.currentShownGeneral != null)
        {
            this.currentShownGeneral.Activate(quote);
        }
    }

    private void SelectGeneral(GameplayManager.EGenerals general)
    {
        // OPTIMUS_PRIME has its own panel and every other general shares generalScreen. Switching
        // panels deactivates the old one first, while selecting the same one again keeps it open.
        var selectedGeneral = general == GameplayManager.EGenerals.OPTIMUS_PRIME ? this.optimusPrimeScreen : this.generalScreen;

        if (this.currentShownGeneral != null && selectedGeneral != this.currentShownGeneral)
        {
            this.HideTransformersPanel();
        }

        this.currentShownGeneral = selectedGeneral;
    }

    public void ShowDamageTimer(float damageTime)
    {
        this.doubleDamageTimer.SetActive(true);
        this.fillDoubleDamageTimer.fillAmount = 1f;
        this.damageTimer = damageTime;
        this.damageTotalTime = damageTime;
    }

    public void DoubleDamageDone()
    {
        this.damageTimer = 0f;
        this.doubleDamageTimer.SetActive(false);
    }

    private void Update()
    {
        WeaponTimerAnim();
        DamageTimerUpdate();
    }

    private void DamageTimerUpdate()
    {
        // A time of 0 or less never starts the countdown, which also keeps damageTotalTime from
        // being 0 in the division below.
        if (this.damageTimer <= 0f)
        {
            return;
        }

        this.damageTimer -= Manager<TimeManager>.Instance.DeltaTime;

        if (this.damageTimer <= 0f)
        {
            this.damageTimer = 0f;
        }

        // Fill ratio: 3 s left of 10 gives 0.3.
        this.fillDoubleDamageTimer.fillAmount = this.damageTimer / this.damageTotalTime;
    }

    /// <summary>
    /// Weapon timer update.
    /// </summary>
    private void WeaponTimerAnim()
    {
        if (this.weaponTimer <= 0f)
        {
            return;
        }

        // Uses Time.deltaTime, unlike the double-damage timer.
        this.weaponTimer -= Time.deltaTime;

        if (this.weaponTimer <= 0f)
        {
            this.weaponTimer = 0f;
        }

        this.weapomItemsByType[this.activeStoneType].stonesFill.fillAmount = this.weaponTimer / this.weaponTotalTime;
        // The line's y follows the ratio: 98 when full, -2 at half, and -102 when empty.
        this.weapomItemsByType[this.activeStoneType].line.transform.localPosition = new Vector3(0f, -102f + this.weaponTimer / this.weaponTotalTime * 200f, 0f);
    }

    /// <summary>
    /// Show weapon screen.
    /// </summary>
    private void LoadWeaponScreen()
    {
        ShowWeaponHeroScreen();
    }

    /// <summary>
    /// Hides the weapon and its stone background but leaves the weapon screen itself up.
    /// </summary>
    private void ShowHero()
    {
        this.weapon.SetActive(false);
        this.weapomItemsByType[activeStoneType].stonesBackground.gameObject.SetActive(false);
    }

    /// <summary>
    /// End of power: hide the weapon, wait 2 s, play the outro, wait 1.5 s, then set the animator
    /// to the intro state and close the screen, 3.5 s in all.
    /// </summary>
    private IEnumerator ShowHeroEndPower()
    {
        this.ShowHero();
        yield return Yielders.WaitForSeconds(2f);
        this.weaponScreenAnimator.Play(weaponScreenOutroAnimation);
        yield return Yielders.WaitForSeconds(1.5f);
        this.weaponScreenAnimator.Play(weaponScreenIntroAnimation);
        this.weaponScreen.SetActive(false);
    }

    private void ShowWeaponHeroScreen()
    {
        this.weaponScreen.SetActive(true);
        this.ShowHero();
    }

    #endregion

    #region Serialized Classes

    /// <summary>
    /// Per-weapon HUD parts: the stone background, the fill image showing time left, and the line
    /// moved by WeaponTimerAnim.
    /// </summary>
    [Serializable]
    public class WeaponItems
    {
        #region Public Fields

        public Image stonesBackground;

        public Image stonesFill;

        public RectTransform line;

        #endregion

    }

    /// <summary>
    /// A concrete, non-generic subclass gives the serializer a fixed type for the
    /// weapon-type-to-items map.
    /// </summary>
    [Serializable]
    private class WeaponItemsByType : UDictionary<WeaponType, WeaponItems>
    {
    }

    #endregion

}
