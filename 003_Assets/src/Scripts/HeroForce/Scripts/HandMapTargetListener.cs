/*
 * Shows, hides and fades a hand-held weapon model that follows a tracked target, and swaps the
 * weapon it carries. Start defers base.Start until GameManager and GameplayManager exist and the
 * hand prefab has loaded through an asset request. OnSeen then creates or re-enables the hand and
 * aligns the weapon, while OnNotSeen starts a countdown that Update drives through TrackingLost,
 * fading the weapon material and hiding the hand when it runs out. ChangeWeapon tears down the
 * current weapon after a delay, activates the new one and sets the matching gameplay and HUD
 * flags; the beam weapon hooks reticule hits to strike enemies.
 */
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Targetable;
using Inspector;
using System;
using System.Collections;
using UnityEngine;

public class HandMapTargetListener : MapTargetListener
{
    /// <summary>
    /// Assigned in Start, so with several instances this holds the one started last.
    /// </summary>
    [HideInInspector]
    public static HandMapTargetListener instance;

    [NonSerialized]
    public bool canLockOn;

    /// <summary>
    /// Gates OnSeen; OnNotSeen still runs while the hand is showing even if this is false.
    /// </summary>
    [NonSerialized]
    public bool canUseHand;

    [SerializeField]
    private Camera cameraHand;

    /// <summary>
    /// Seconds of grace after the target is lost before the hand hides; also the length of the
    /// fade.
    /// </summary>
    [SerializeField]
    private float trackingLostDelay = 1f;

    [SerializeField]
    private GloveInfos gloveInfo;

    /// <summary>
    /// Loaded by LoadHandAssetRequest; InstantiateHand clones the loaded asset.
    /// </summary>
    [SerializeField]
    private AssetPath handRepresentation;

    [SerializeField]
    private GameObject powerBeamPrefab;

    public Camera GameCamera;

    public GameObject hand;

    public BumblebeeGun handControl;

    /// <summary>
    /// Counts down while the target is lost; zero or below means no loss is pending.
    /// </summary>
    public float trackingLostTimer;

    /// <summary>
    /// Kept so DestroyHand can unload the bundle asset once the hand is gone.
    /// </summary>
    private IAssetRequest<GameObject> handAssetRequest;

    private GameObject powerBeamInstance;

    private bool showHand;

    private bool keyboardActivated;

    public BumblebeeGun HandControl
    {
        get
        {
            return this.handControl;
        }
    }

    /// <summary>
    /// False until a hand has been instantiated, and while it is disabled.
    /// </summary>
    public bool IsHandActive
    {
        get
        {
            return this.hand != null && this.hand.activeSelf;
        }
    }

    /// <summary>
    /// Stopping coroutines first keeps WaitInit or OutroAnim from touching this object after it is
    /// destroyed; removing the beam handler is harmless when it was never added.
    /// </summary>
    private void OnDestroy()
    {
        base.StopAllCoroutines();
        DestroyHand();
        if (VRUIManager.Instance != null)
            VRUIManager.Instance.CursorIn -= OnTargetableHitByReticule;
    }

    /// <summary>
    /// base.Start is not called here; WaitInit calls it once the managers and hand asset are ready.
    /// </summary>
    protected override void Start()
    {
        instance = this;
        StartCoroutine(WaitInit());
    }

    private void Update()
    {
        TrackingLost();
        Cheats();
    }

    /// <summary>
    /// Outside the Windows editor, the first call looks up and initialises the BumblebeeGun on the
    /// already created hand, so the hand must exist; in the Windows editor it relies on
    /// InstantiateHand having set handControl.
    /// </summary>
    public bool CanTarget()
    {
        if (Application.platform != RuntimePlatform.WindowsEditor && HandControl == null)
        {
            handControl = this.hand.GetComponent<BumblebeeGun>();
            handControl.Init(false);
        }

        return handControl.CanTarget();
    }

    /// <summary>
    /// Only starts the grace countdown; the hand is hidden later by TrackingLost.
    /// </summary>
    public override void OnNotSeen()
    {
        if (!canUseHand && !IsHandActive)
            return;
        base.OnNotSeen();
        TrackingLostWait();
    }

    public override void OnSeen()
    {
        if (!canUseHand)
            return;
        base.OnSeen();
        // First sighting: ShowHand instantiates the hand, which needs handAssetRequest to have
        // finished loading.
        if (handControl == null)
        {
            ShowHand(true);
        }

        // Still null if the prefab carries no BumblebeeGun.
        if (handControl == null) return;

        // Parenting under this listener makes the gun follow the tracked target.
        handControl.gameObject.transform.parent = transform;
        handControl.currentlySeen = true;
        handControl.keyboardActivated = keyboardActivated;

        // Seen again within the grace period: cancelling the countdown is enough because the hand
        // was never hidden; otherwise it was hidden or is new and must be shown.
        if (this.trackingLostTimer > 0f)
        {
            this.trackingLostTimer = 0f;
        }
        else
        {
            if (keyboardActivated)
            {
                if (Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.OSXEditor)
                {
                    handControl.SetTransform(true);
                }
            }
            ShowHand(true);
        }
        // Runs on every sighting, re-enabling shooting and restoring the weapon pose.
        SetGun();

        // During gauntlet scanning each sighting reports the glove found; ResetScan removes
        // itself, so it fires once per subscription.
        if (GameplayManager.Instance != null && GameplayManager.Instance.GameState == GameplayManager.EGameState.ScanSetupGauntlet)
        {
            GameplayManager.Instance.OnResetScan += ResetScan;
            GameplayManager.Instance.GauntletFound();
        }
    }

    /// <summary>
    /// Hiding stops the hand before disabling it; showing with no hand creates one, and hiding with
    /// no hand does nothing.
    /// </summary>
    public void ShowHand(bool isVisible)
    {
        if (this.hand != null)
        {
            if (!isVisible)
            {
                handControl.StopHand();
            }
            handControl.EnableHand(isVisible);
        }
        else
        {
            if (isVisible)
                InstantiateHand();
        }
    }

    private void DestroyHand()
    {
        if (hand != null)
            Destroy(hand);
        if (handAssetRequest != null)
        {
            this.handAssetRequest.Unload();
            this.handAssetRequest = null;
        }
    }

    /// <summary>
    /// Hash of the "Intro" animator state, played after each weapon swap.
    /// </summary>
    [HideInInspector]
    public static readonly int animatorArmScan = Animator.StringToHash("Intro");

    /// <summary>
    /// In keyboard mode (flag set or Windows editor) this listener, not the hand, is moved 0.6
    /// units in front of the mono camera; otherwise the hand sits at the listener's origin and is
    /// mirrored on X for a left glove.
    /// </summary>
    private void InstantiateHand()
    {
        bool keyboard = false;
        hand = Instantiate(handAssetRequest.Asset);
        hand.transform.SetParent(transform);

        if (keyboardActivated || Application.platform == RuntimePlatform.WindowsEditor)
        {
            keyboard = true;
            Transform trans = ZapparManager.Instance.GetMonoCamera.transform;
            transform.position = trans.position + trans.rotation * Vector3.forward * 0.6f;
        }
        else
        {
            hand.transform.localPosition = Vector3.zero;
            hand.transform.localRotation = Quaternion.identity;
            if (Manager<GameManager>.Instance.GloveSide == GameManager.HandSide.LEFT)
            {
                hand.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
        }

        // An existing handControl is kept, so only the first instantiation looks it up.
        if (this.handControl == null)
        {
            this.handControl = hand.GetComponent<BumblebeeGun>();
        }

        if (handControl != null)
        {
            handControl.Init(keyboard);
            handControl.MyCamera = this.cameraHand;
        }

        initGun();
    }

    /// <summary>
    /// Only acts while the current weapon is GUN or ROLEPLAYSWORD, choosing between them by
    /// IsRolePlay and setting the material that TrackingLost fades; other weapons are left as they
    /// are.
    /// </summary>
    private void initGun()
    {
        if (handControl.Current == WeaponType.GUN ||
            handControl.Current == WeaponType.ROLEPLAYSWORD)
        {
            if (this.handControl.IsRolePlay)
            {
                this.handControl.RolePlaySword.SetActive(true);
                this.handControl.Gun.SetActive(false);
                this.handControl.Current = WeaponType.ROLEPLAYSWORD;
                this.handControl.currentWeaponMaterial = this.handControl.rolePlaySwordMaterialGo.material;
            }
            else
            {
                this.handControl.RolePlaySword.SetActive(false);
                this.handControl.Current = WeaponType.GUN;
                this.handControl.Gun.SetActive(true);
                this.handControl.currentWeaponMaterial = this.handControl.gunMaterialGo.material;
            }
        }
    }

    /// <summary>
    /// WaitInit waits on this coroutine, so base.Start runs only after this yield resumes.
    /// </summary>
    private IEnumerator LoadHandAssetRequest()
    {
        handAssetRequest = Managers.AssetBundleManager.Instance.GetAsset<GameObject>(handRepresentation);
        yield return handAssetRequest;
    }

    /// <summary>
    /// Unsubscribes itself, so the next reset needs a new gauntlet sighting to register again.
    /// </summary>
    private void ResetScan()
    {
        GameplayManager.Instance.OnResetScan -= ResetScan;
        handControl.Reset();
    }

    /// <summary>
    /// Both branches flip the weapon with Euler(180, 0, 180); outside keyboard mode the gun's local
    /// pose is also zeroed relative to this listener.
    /// </summary>
    private void SetGun()
    {
        handControl.DontShoot = false;
        if (handControl.keyboardActivated)
        {
            handControl.weaponObject.transform.localRotation = Quaternion.Euler(180f, 0f, 180f);
        }
        else
        {
            handControl.gameObject.transform.localPosition = Vector3.zero;
            handControl.gameObject.transform.localRotation = Quaternion.identity;
            handControl.weaponObject.transform.localRotation = Quaternion.Euler(180f, 0f, 180f);
        }
    }

    /// <summary>
    /// Per frame while lost, alpha stays 1 for the first 30% of the delay, then falls linearly to
    /// 0. Example with delay 1 and timer 0.5: progress 0.5, so (1 - 0.5 - 0.3) / 0.7 ≈ 0.29 and
    /// alpha ≈ 0.71.
    /// </summary>
    private void TrackingLost()
    {
        if (this.trackingLostTimer <= 0f)
        {
            return;
        }
        this.trackingLostTimer -= Time.deltaTime;
        if (this.handControl != null && !handControl.keyboardActivated)
        {
            this.handControl.currentlySeen = false;
            float progress = (trackingLostDelay - this.trackingLostTimer) / this.trackingLostDelay;
            float alpha = 0f;
            // Estimated hand position: lastPosition plus four times the vector from lastPosition
            // to beforeLastPosition.
            Vector3 expectedPosition = this.handControl.lastPosition + 4f *
                (this.handControl.beforeLastPosition - this.handControl.lastPosition);
            Vector3 screenPoint = this.GameCamera.WorldToScreenPoint(expectedPosition);
            Rect rect = new Rect(0f, 0f, Screen.width, Screen.height);
            // Alpha is 0 when that estimate lies behind the camera or outside the screen
            // rectangle.
            if (Vector3.Dot(this.GameCamera.transform.forward, expectedPosition - this.GameCamera.transform.position) < 0f ||
                !rect.Contains(screenPoint))
            {
                alpha = 0f;
            }
            else if (progress < 0.3f)
            {
                alpha = 1f;
            }
            else
            {
                progress = (trackingLostDelay - this.trackingLostTimer - 0.3f * this.trackingLostDelay) /
                    (this.trackingLostDelay * 0.7f);
                alpha = 1f - progress;
            }
            this.handControl.currentWeaponMaterial.SetFloat(BumblebeeGun.alphaId, alpha);

            // Without stabilisation the fade is overridden and the weapon stays fully opaque until
            // hidden.
            if (!HandControl.enableStabilizeStuff)
                HandControl.currentWeaponMaterial.SetFloat(BumblebeeGun.alphaId, 1f);
        }
        // Resetting to zero clears the negative overshoot left by the last deltaTime subtraction.
        if (this.trackingLostTimer <= 0f)
        {
            ShowHand(false);
            this.trackingLostTimer = 0f;
        }
    }

    /// <summary>
    /// Without stabilisation the grace period is 0.2 seconds instead of trackingLostDelay.
    /// </summary>
    private void TrackingLostWait()
    {
        this.trackingLostTimer = this.trackingLostDelay;
        if (this.handControl != null)
        {
            this.handControl.lastTimeLost = Time.fixedTime;

            if (!handControl.enableStabilizeStuff)
                this.trackingLostTimer = 0.2f;
        }
    }

    /// <summary>
    /// Polls once per frame until both managers exist, then loads the hand before base.Start.
    /// </summary>
    private IEnumerator WaitInit()
    {
        while (Manager<GameManager>.Instance == null || GameplayManager.Instance == null)
        {
            yield return null;
        }
        yield return StartCoroutine(LoadHandAssetRequest());
        base.Start();
    }

    private void Cheats()
    {
    }

    /// <summary>
    /// The toggle changes the visible weapon only when the gun or role-play sword is current.
    /// </summary>
    public void ToggleRolePlay()
    {
        this.handControl.IsRolePlay = !this.handControl.IsRolePlay;
        initGun();
    }

    #region WeaponChange
    /// <summary>
    /// Plays animation 0 at once; OutroAnim does the swap one second later.
    /// </summary>
    public void ChangeWeapon(WeaponType type, Action animOverCallback = null)
    {
        this.handControl.PlayAnim(0);
        StartCoroutine(OutroAnim(type, animOverCallback));
    }

    /// <summary>
    /// The first switch tears down the current weapon, the second sets up the new one.
    /// </summary>
    private IEnumerator OutroAnim(WeaponType type, Action animOverCallback)
    {
        yield return Yielders.WaitForSeconds(1f);
        switch (handControl.Current)
        {
            case WeaponType.GUN:
                this.handControl.Gun.SetActive(false);
                break;
            case WeaponType.ALLSPARK:
                EnemyManager.Instance.IsAllSpark = false;
                this.handControl.AllSpark.SetActive(false);
                break;
            case WeaponType.AUTO:
                GameplayManager.Instance.AutoActivated = false;
                HudScreen.instance.ShowAuto(false);
                this.handControl.Auto.SetActive(false);
                break;
            case WeaponType.BEAM:
                HudScreen.instance.HideBeam();
                this.handControl.Beam.SetActive(false);
                VRUIManager.Instance.CursorIn -= OnTargetableHitByReticule;
                GameplayManager.Instance.BeamActivated = false;
                break;
            case WeaponType.BLACK:
                GameplayManager.Instance.SeekingActivated = false;
                HudScreen.instance.ShowSeeking(false);
                this.handControl.Black.SetActive(false);
                break;
            case WeaponType.ENERGON:
                EnemyManager.Instance.IsEnergon = false;
                this.handControl.Energon.SetActive(false);
                break;
            case WeaponType.ROLEPLAYSWORD:
                this.handControl.RolePlaySword.SetActive(false);
                break;
            case WeaponType.SUPER:
                this.handControl.Super.SetActive(false);
                this.handControl.IsSuper = false;
                break;
        }

        // Set before setup; a GUN request in role-play mode is turned into ROLEPLAYSWORD below.
        this.handControl.Current = type;
        switch (type)
        {
            case WeaponType.GUN:
                if (handControl.IsRolePlay)
                {
                    handControl.currentWeaponMaterial = this.handControl.rolePlaySwordMaterialGo.material;
                    this.handControl.RolePlaySword.SetActive(true);
                    this.handControl.Current = WeaponType.ROLEPLAYSWORD;
                }
                else
                {
                    handControl.currentWeaponMaterial = handControl.gunMaterialGo.material;
                    handControl.Gun.SetActive(true);
                }
                break;
            case WeaponType.ALLSPARK:
                this.handControl.currentWeaponMaterial = this.handControl.allSparkMaterialGo.material;
                this.handControl.AllSpark.SetActive(true);
                break;
            // AUTO and BLACK leave currentWeaponMaterial as it was, so the previous weapon's
            // material is the one faded.
            case WeaponType.AUTO:
                GameplayManager.Instance.AutoActivated = true;
                HudScreen.instance.ShowAuto(true);
                this.handControl.Auto.SetActive(true);
                break;
            case WeaponType.BEAM:
                GameplayManager.Instance.BeamActivated = true;
                handControl.currentWeaponMaterial = this.handControl.beamMaterialGo.material;
                HudScreen.instance.ShowBeam(Manager<GameManager>.Instance.GloveSide);
                this.handControl.Beam.SetActive(true);
                VRUIManager.Instance.OnBeam();
                // Removed by the BEAM teardown case and OnDestroy, so swapping BEAM to BEAM leaves
                // one subscription.
                VRUIManager.Instance.CursorIn += OnTargetableHitByReticule;
                break;
            case WeaponType.BLACK:
                GameplayManager.Instance.SeekingActivated = true;
                HudScreen.instance.ShowSeeking(true);
                this.handControl.Black.SetActive(true);
                break;
            case WeaponType.ENERGON:
                this.handControl.currentWeaponMaterial = this.handControl.energonMaterialGo.material;
                this.handControl.Energon.SetActive(true);
                break;
            case WeaponType.ROLEPLAYSWORD:
                this.handControl.currentWeaponMaterial = this.handControl.rolePlaySwordMaterialGo.material;
                this.handControl.RolePlaySword.SetActive(true);
                break;
            case WeaponType.SUPER:
                this.handControl.currentWeaponMaterial = this.handControl.superMaterialGo.material;
                this.handControl.Super.SetActive(true);
                this.handControl.IsSuper = true;
                break;
        }
        this.handControl.PlayAnim(animatorArmScan);
        // The callback runs right after PlayAnim is called, not when the animation ends.
        if (animOverCallback != null)
        {
            animOverCallback();
        }
    }
    #endregion

    #region Beam

    /// <summary>
    /// An enemy on the hit collider takes damage equal to its HealthPoints; otherwise the nearest
    /// Base in the parents is hit only when IsEnemyBase.
    /// </summary>
    private void OnTargetableHitByReticule(BaseTargetableObject target, RaycastHit raycastHit)
    {
        var enemy = raycastHit.collider.GetComponent<Enemy>();
        if (enemy)
        {
            enemy.Hit(enemy.HealthPoints, raycastHit.point);
            return;
        }

        var hitBase = raycastHit.collider.GetComponentInParent<Base>();
        if (hitBase && hitBase.IsEnemyBase)
        {
            hitBase.Hit(raycastHit.point);
        }
    }
    #endregion

    /// <summary>
    /// Position and angle for one glove side, stored per HandSide in GloveInfos.
    /// </summary>
    [Serializable]
    public class GloveInfo
    {
        public Vector3 gloveAngle;
        public Vector3 glovePosition;
    }

    [Serializable]
    private class GloveInfos : UDictionary<GameManager.HandSide, GloveInfo>
    {
    }
}
