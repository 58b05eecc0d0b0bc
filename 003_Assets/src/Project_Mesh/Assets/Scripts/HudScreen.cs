/*
 * Drives the player's heads-up display: it shows health, currency, energy, level, battery, shield,
 * beam and radio feedback. Gameplay code calls its public methods through the static instance,
 * which Start assigns. Start also subscribes to camera-rotation, currency, energy and UI-animation
 * events, and OnDestroy releases the first three. Hits flash a red overlay and shake the HUD
 * transform through coroutines. Currency and energy changes pulse their HUD icons with DOTween
 * scale tweens, using flags so pulses don't overlap. preventMoveNoise, set by
 * OnRemoveHeadsetDisplayed and cleared by StartHud, mutes the rotation-driven timeline and radio
 * audio.
 */
using System.Collections;
using UnityEngine;
using TMPro;

using Audio;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Manager;
using Utils.Control;

using ManagerPlayer = Manager<PlayerManager>;
using ManagerGame = Manager<GameManager>;
using HeroVisionCore.Engine;
using UnityEngine.UI;
using DG.Tweening;



// HudScreen Class:
public abstract class HudScreen : MonoBehaviour
{
    #region Fields

    // Instance:
    [HideInInspector]
    public static HudScreen instance = null;

    // Inspector:
    [Space(15)]
    [Header("HudScreen")]
    [SerializeField] private GameObject maskBars = null;
    /// <summary>
    /// Enabled by StartHud; the HUD wrapper stays in whatever state the scene left it until then.
    /// </summary>
    [SerializeField] private GameObject uiWrapperHud = null;
    [SerializeField] private GameObject bgRed = null;
    [SerializeField] private GameObject bgShield = null;
    [SerializeField] private AudioItem introSound = null;
    [SerializeField] private AudioItem radioSoundLeft = null;
    [SerializeField] private AudioItem radioSoundRight = null;
    [SerializeField] private AudioItem beamSound = null;
    /// <summary>
    /// Its material receives the hit position that ShieldHit computes, and its transform defines
    /// the plane that ShieldHit raycasts against.
    /// </summary>
    [SerializeField] private Renderer shieldRenderer = null;
    [SerializeField] private Animator shieldAnimator = null;
    /// <summary>
    /// Impact effect that ShieldHit moves to the hit point in HUD space; ShowShield hides it again.
    /// </summary>
    [SerializeField] private RectTransform fxImpactHit = null;
    [SerializeField] private HealthBar healthBar = null;
    [SerializeField] private TextMeshProUGUI percentText = null;
    [SerializeField] private RectTransform hudRectTransform = null;
    [SerializeField] private TextMeshProUGUI curencyText = null;
    [SerializeField] private Transform curencyHudTransform = null;
    [SerializeField] private Image energyFill = null;
    [SerializeField] private Transform energyHudTransform = null;
    [SerializeField] public GameObject levelContainer = null;
    [SerializeField] public TextMeshProUGUI levelValue = null;
    [SerializeField] public Localization.TextID textlevelValue = new Localization.TextID();
    [SerializeField] public Localization.TextID textlevelDone = new Localization.TextID();
    [SerializeField] private Animator timelineAnimator = null;
    [SerializeField] private AssetPath opShieldingEnemyAttackPath = null;
    [SerializeField] private float shakeDuration = 0.5f;
    [SerializeField] private float shakeMagnitude = 0.02f;
    /// <summary>
    /// BatteryLevel indexes slots 0 to 3 directly, so at least four images are expected.
    /// </summary>
    [SerializeField] private Image[] batteryLevels = null;
    [SerializeField] private AudioItem armorRepair = null;

    /// <summary>
    /// Beam, auto and seeking indicators come in pairs, and each method shows the one on the side
    /// opposite the given or glove hand.
    /// </summary>
    [SerializeField] private GameObject beamRight = null;
    [SerializeField] private GameObject beamLeft = null;
    [SerializeField] private GameObject autoRight = null;
    [SerializeField] private GameObject autoLeft = null;
    [SerializeField] private GameObject seekingRight = null;
    [SerializeField] private GameObject seekingLeft = null;

    [SerializeField] private UIWrapperAnimationEvent uiWrapperEvent;
    [SerializeField] private Animator uiWrapperAnimator;
    [SerializeField] private GameObject maskBackground;
    // Members:
    private bool inEnergyAnim = false;
    /// <summary>
    /// Guards the currency icon's scale pulse, so a new pulse starts only after the previous
    /// upscale has completed.
    /// </summary>
    private bool inCurencyAnim = false;
    private Vector3 shieldHitPosition = Vector3.zero;
    /// <summary>
    /// While true, OnCameraRotation ignores rotations, so no timeline animation or radio sound
    /// plays.
    /// </summary>
    private bool preventMoveNoise = false;
    /// <summary>
    /// Re-armed by each energy decrease and cleared by PlayHealFx; it keeps that coroutine waiting
    /// while decreases keep arriving.
    /// </summary>
    private bool isHealing = false;
    /// <summary>
    /// Kept from ShowBeam so HideBeam can stop the same sound instance.
    /// </summary>
    private AudioObject beam;
    /// <summary>
    /// Kept so PlayRadio does not start a second radio clip while one is still playing, and so a
    /// stop rotation can end it.
    /// </summary>
    private AudioObject audioRadio;
    /// <summary>
    /// Kept true by Shake while it runs, so ShowHit never starts a second shake.
    /// </summary>
    private bool isShaking = false;

    #endregion

    public GameObject MaskBars
    {
        get
        {
            return maskBars;
        }
    }

    public Transform EnergyHudTransform
    {
        get
        {
            return energyHudTransform;
        }
    }

    public Transform CurencyHudTransform
    {
        get
        {
            return curencyHudTransform;
        }
    }

    //Mehtods Public:
    // =========================================================================================================================
    public void StartHud()
    {
        //Should be called only by game manager:
        if (introSound != null)
        {
            AudioManager.Play(introSound);
        }
        // Clears a mute left by OnRemoveHeadsetDisplayed, so camera rotation drives the timeline
        // and radio again.
        preventMoveNoise = false;
        uiWrapperHud.SetActive(true);
    }

    /// <summary>
    /// Also cancels any running shield hit feedback: it hides the impact effect and returns the
    /// shield animator to its idle state.
    /// </summary>
    public void ShowShield(bool enabled)
    {
        if (fxImpactHit.gameObject.activeSelf)
        {
            fxImpactHit.gameObject.SetActive(false);
        }

        if (shieldAnimator != null)
        {
            shieldAnimator.Play("NoAnim");
        }

        if (bgShield != null)
        {
            bgShield.SetActive(enabled);
        }
    }

    public void ShieldHit(Transform hitTransform)
    {
        // Hits are ignored while the shield overlay is hidden.
        if (!bgShield.activeSelf || shieldRenderer == null)
        {
            return;
        }

        // The plane passes through the shield renderer, with the renderer's local up as its
        // normal; the ray runs backwards along the hitting object's forward axis.
        Plane shieldPlane = new Plane(shieldRenderer.transform.TransformDirection(Vector3.up), shieldRenderer.transform.position);
        Ray hitRay = new Ray(hitTransform.position, hitTransform.TransformDirection(Vector3.forward) * -1);

        float enter;
        // If the ray misses the plane, the shader and effect are left unchanged, but the voice
        // roll below still happens.
        if (shieldPlane.Raycast(hitRay, out enter))
        {
            Vector3 hitPoint = hitRay.GetPoint(enter);
            Vector3 localPoint = shieldRenderer.transform.InverseTransformPoint(hitPoint);

            //Animation Start:
            shieldAnimator.Play("ShieldHit");

            //Shader Position:
            //Shield Height is 6.2; Width is 8.6; Depth is 8.2;
            shieldHitPosition.x = Mathf.Clamp((localPoint.x * -1 + 4.3f) * 0.6f / 8.6f + 0.2f, 0.2f, 0.8f);
            // Both axes map the shield's local span linearly, and reversed, onto 0.2 to 0.8;
            // points past the edges clamp to the ends. For x, local 4.3 gives 0.2, 0 gives 0.5 and
            // -4.3 gives 0.8. Here local z works the same way over half-depth 4.1.
            shieldHitPosition.y = Mathf.Clamp((localPoint.z * -1 + 4.1f) * 0.6f / 8.2f + 0.2f, 0.2f, 0.8f);
            shieldRenderer.material.SetVector("Position", shieldHitPosition);
            Vector3 newFxPosition = fxImpactHit.localPosition;
            // Maps the shader range 0.2 to 0.8 onto plus or minus 582 HUD units in x and 328 in y.
            // For example, x = 0.65 gives a delta of 0.15, and 582 * 0.15 / 0.3 = 291; the sign
            // follows the delta.
            float xDelta = shieldHitPosition.x - 0.5f;
            newFxPosition.x = 582 * Mathf.Abs(xDelta) / 0.3f;
            if (xDelta < 0)
            {
                newFxPosition.x *= -1;
            }
            float yDelta = shieldHitPosition.y - 0.5f;
            newFxPosition.y = 328 * Mathf.Abs(yDelta) / 0.3f;
            if (yDelta < 0)
            {
                newFxPosition.y *= -1;
            }
            fxImpactHit.localPosition = newFxPosition;
        }
        // Each shield hit has a 2% chance to start the configured voice line through
        // GameplayManager.
        float rngVoice = UnityEngine.Random.Range(0f, 1f);
        if (rngVoice < 0.02f &&
            !opShieldingEnemyAttackPath.IsNullOrEmpty())
        {
            StartCoroutine(GameplayManager.Instance.PlayVoice(opShieldingEnemyAttackPath, 7));
        }
    }

    public void PlayerHit(float healthPercent)
    {
        // Rounds up, so 0.421 displays as 43% and any health above zero never displays as 0%.
        percentText.text = Mathf.CeilToInt(healthPercent * 100) + "%";
        healthBar.Refresh(healthPercent);

        // Hit shows the red overlay for 0.5 s and starts a shake if one is not already running.
        StartCoroutine(Hit());
    }

    public void PlayerHeal(float healthPercent)
    {
        percentText.text = Mathf.CeilToInt(healthPercent * 100) + "%";
        healthBar.Refresh(healthPercent);
    }

    /// <summary>
    /// Only the HUD's local z is changed, to 635; x and y are kept.
    /// </summary>
    public void StereoHud()
    {
        Vector3 hudPosition = hudRectTransform.localPosition;
        hudPosition.z = 635;
        hudRectTransform.localPosition = hudPosition;
    }

    /// <summary>
    /// Replaces only the text; the level container keeps its current visibility.
    /// </summary>
    public void LevelDone()
    {
        if (levelValue != null)
        {
            levelValue.text = textlevelDone.ToString();
        }
    }
    public void SetLevel(int level)
    {
        // A level of zero or below hides the container and leaves the text untouched.
        if (level > 0)
        {
            if (levelValue != null)
            {
                // The localized text serves as a format string, and the level number fills its
                // placeholder.
                levelValue.text = string.Format(textlevelValue.ToString(), level.ToString());
            }

            if (levelContainer != null && !levelContainer.activeSelf)
            {
                levelContainer.SetActive(true);
            }
        }
        else
        {
            if (levelContainer != null && levelContainer.activeSelf)
            {
                levelContainer.SetActive(false);
            }
        }
    }

    public void Reset()
    {
        percentText.text = "100%";
        healthBar.Refresh(1f);
    }

    public void ShowBeam(GameManager.HandSide handSide)
    {
        beamRight.SetActive(handSide == GameManager.HandSide.LEFT);
        beamLeft.SetActive(handSide == GameManager.HandSide.RIGHT);
        if (beamSound != null)
        {
            // Each call plays a new sound and overwrites the stored handle, so HideBeam stops only
            // the most recent one.
            this.beam = AudioManager.Play(beamSound);
        }
    }

    public void HideBeam()
    {
        this.beamRight.SetActive(false);
        this.beamLeft.SetActive(false);
        if (beam != null)
        {
            this.beam.Stop();
        }
    }

    public void ShowAuto(bool visible)
    {
        // Each flag is true only when visible is true and the glove is on the matching side, so
        // passing false hides both indicators.
        autoRight.SetActive(visible && ManagerGame.Instance.GloveSide == GameManager.HandSide.LEFT);
        autoLeft.SetActive(visible && ManagerGame.Instance.GloveSide == GameManager.HandSide.RIGHT);
    }

    public void ShowSeeking(bool visible)
    {
        seekingRight.SetActive(visible && ManagerGame.Instance.GloveSide == GameManager.HandSide.LEFT);
        seekingLeft.SetActive(visible && ManagerGame.Instance.GloveSide == GameManager.HandSide.RIGHT);
    }

    //Methods Private:
    // =========================================================================================================================

    public void OnRemoveHeadsetDisplayed()
    {
        preventMoveNoise = true;
    }
        

    /// <summary>
    /// Registered on CameraControl in Start. Left and right rotations play a side timeline and
    /// radio sound; any other value stops the timeline and radio.
    /// </summary>
    protected virtual void OnCameraRotation(RotationSide side)
    {
        if (timelineAnimator == null || preventMoveNoise)
        {
            return;
        }
        switch (side)
        {
            case RotationSide.ROTATION_LEFT:
                timelineAnimator.Play("Timeline-Left");
                PlayRadio(true);
                break;
            case RotationSide.ROTATION_RIGHT:
                timelineAnimator.Play("Timeline-Right");
                PlayRadio(false);
                break;
            default:
                timelineAnimator.Play("Stop");
                if (audioRadio != null)
                {
                    audioRadio.Stop(.5f);
                }
                break;
        }
    }

    void PlayRadio(bool isLeft)
    {
        // A new clip starts only when none is playing, so a direction change during playback keeps
        // the earlier side's clip until it ends.
        if (audioRadio == null || !audioRadio.IsPlaying)
        {
            if (isLeft)
            {
                audioRadio = AudioManager.Play(radioSoundLeft);
            }
            else
            {
                audioRadio = AudioManager.Play(radioSoundRight);
            }
        }
    }

    protected virtual void ShowHit(bool isHit)
    {
        // A second shake would capture an already jittered position as its original, so only one
        // shake runs at a time.
        if (!isShaking)
        {
            StartCoroutine(Shake());
        }

        // The red overlay tracks isHit, which Hit sets true and then false 0.5 s later.
        bgRed.SetActive(isHit);
    }

    private IEnumerator Shake()
    {
        isShaking = true;
        float shakeTimer = 0;
        Vector3 originalPos = transform.localPosition;

        while (shakeTimer < shakeDuration)
        {
            shakeTimer += Time.deltaTime;
            float percentComplete = shakeTimer / shakeDuration;
            // The damper stays at full strength for the first 75% of the duration, then falls
            // linearly to 0. At 87.5%, 4 * 0.875 - 3 = 0.5, so the damper is 0.5.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            float x = UnityEngine.Random.value * 2.0f - 1.0f;
            float y = UnityEngine.Random.value * 2.0f - 1.0f;
            x *= shakeMagnitude * damper;
            y *= shakeMagnitude * damper;

            // x and y jitter around zero instead of the original x and y; only z is kept from the
            // original position.
            transform.localPosition = new Vector3(x, y, originalPos.z);

            yield return null;
        }

        // Restores the exact position captured at the start once the duration has elapsed.
        transform.localPosition = originalPos;
        isShaking = false;
    }

    private IEnumerator Hit()
    {
        ShowHit(true);
        yield return Yielders.WaitForSeconds(0.5f);
        ShowHit(false);
    }

    private IEnumerator Heal()
    {
        yield return Yielders.WaitForSeconds(0.5f);
    }

    private IEnumerator PlayHealFx()
    {
        if (armorRepair != null)
        {
            AudioManager.Play(armorRepair);
        }

        // Loops only while another energy decrease sets isHealing again during the 0.3 s wait;
        // otherwise it finishes after one wait.
        while (isHealing)
        {
            isHealing = false;
            yield return Yielders.WaitForSeconds(0.3f);
        }
    }
    // =========================================================================================================================
    // Unity Methods:

    private void Start()
    {
        // Assigned first, so the singleton is set before the manager subscriptions below run.
        instance = this;
        if (healthBar != null)
        {
            // The text is reset together with the bar, so both start at 100%.
            percentText.text = "100%";
            healthBar.Refresh(1.0f);
        }
            
        // Each subscription here is removed in OnDestroy, so managers don't call back into a
        // destroyed HUD.
        CameraControl.OnCameraRotation += OnCameraRotation;
        ManagerPlayer.Instance.OnCurencyUpdated += CurencyUpdated;
        ManagerPlayer.Instance.OnEnergyPercentChanged += EnergyPercentChanged;
        this.curencyText.text = ManagerPlayer.Instance.Curency.ToString();
        this.energyFill.fillAmount = ManagerPlayer.Instance.EnergyPercent;

        // Starts with the shield overlay and impact effect hidden and the shield animator idle.
        this.ShowShield(false);

        // Removed by AnimationDone itself, so the wrapper intro is handled only once.
        uiWrapperEvent.OnAnimationDone += AnimationDone;
        BatteryLevel();
    }

    private void OnDestroy()
    {
        ManagerPlayer.Instance.OnCurencyUpdated -= CurencyUpdated;
        ManagerPlayer.Instance.OnEnergyPercentChanged -= EnergyPercentChanged;
        CameraControl.OnCameraRotation -= OnCameraRotation;

        StopAllCoroutines();
        instance = null;
    }

    private void CurencyUpdated(object sender, int curency)
    {
        this.curencyText.text = curency.ToString();

        // A currency value of 0 updates the text without a pulse; further updates during a pulse
        // also skip the pulse.
        if (!this.inCurencyAnim && curency > 0)
        {
            this.inCurencyAnim = true;
            // Scales up to 1.5 over 0.1 s; the completion callback clears the flag and scales back
            // to 1.0 over 0.1 s.
            this.curencyHudTransform.DOScale(1.5f, 0.1f).OnComplete(CurencyUpScaleDone);
        }
    }

    private void CurencyUpScaleDone()
    {
        this.inCurencyAnim = false;
        this.curencyHudTransform.DOScale(1.0f, 0.1f);
    }

    private void EnergyPercentChanged(float energyPercent, bool isAdded)
    {
        this.energyFill.fillAmount = energyPercent;

        if (!this.inEnergyAnim && isAdded)
        {
            this.inEnergyAnim = true;
            this.energyHudTransform.DOScale(1.5f, 0.1f).OnComplete(EnergyUpScaleDone);
        }

        if (isAdded == true)
        {
            
        }
        else
        {
            // An energy decrease plays the repair sound through PlayHealFx, but not once the
            // result screen is loaded.
            if(InGameUI.instance.IsResultScreenLoaded == false)
            {
                isHealing = true;
                StartCoroutine(PlayHealFx());
            }
        }
    }

    private void EnergyUpScaleDone()
    {
        this.inEnergyAnim = false;
        this.energyHudTransform.DOScale(1.0f, 0.1f);
    }

    private void BatteryLevel()
    {
        float batteryLevel = SystemInfo.batteryLevel;

        // Every slot is hidden first, so only the thresholds reached below end up visible.
        foreach (Image level in batteryLevels)
        {
            level.gameObject.SetActive(false);
        }

        // A negative battery level leaves every slot hidden. Otherwise slots light cumulatively:
        // 0.6 lights slots 0, 1 and 2, and 0.75 or more lights all four.
        if (batteryLevel >= 0)
        {
            batteryLevels[0].gameObject.SetActive(true);

            if (batteryLevel >= 0.25)
            {
                batteryLevels[1].gameObject.SetActive(true);
            }

            if (batteryLevel >= 0.50)
            {
                batteryLevels[2].gameObject.SetActive(true);
            }

            if (batteryLevel >= 0.75)
            {
                batteryLevels[3].gameObject.SetActive(true);
            }
        }
        else
        {
            //Device doesnt support debbug
        }
    }

    private void AnimationDone()
    {
        // Unsubscribing here makes this run once per HUD even if the wrapper animation raises the
        // event again.
        uiWrapperEvent.OnAnimationDone -= AnimationDone;
        maskBackground.SetActive(false);
        StartCoroutine(WaitEndAnimation());
    }

    private IEnumerator WaitEndAnimation()
    {
        // The wrapper animator is disabled one second after its animation reports done, which
        // leaves the UI at its final animated state.
        yield return Yielders.WaitForSeconds(1.0f);
        uiWrapperAnimator.enabled = false;
    }
}
