/*
 * Drives the tracked weapon model. Init picks the sword or the gun from the role-play flag and
 * takes the material whose _Alpha is faded. Start plays the scan intro once. LateUpdate smooths
 * the pose while tracking is seen and lets it drift while it is lost. lastTimeLost feeds both the
 * fade-in and the one-second check in EnableHand. SetTransform pins the model to a fixed offset,
 * and only in cheat mode.
 */
using System;
using UnityEngine;

public class BumblebeeGun : Hand
{
    #region Public

    [HideInInspector]
    public Material allSparkMaterial;

    [HideInInspector]
    public Material beamMaterial;

    [HideInInspector]
    public Material blackMaterial;

    [HideInInspector]
    public Material energonMaterial;

    [HideInInspector]
    public Material gunMaterial;

    [HideInInspector]
    public Material rolePlaySwordMaterial;

    [HideInInspector]
    public Material superMaterial;

    [SerializeField]
    private GameObject allSpark;

    [SerializeField]
    private GameObject auto;

    [SerializeField]
    private GameObject beam;

    [SerializeField]
    private GameObject black;

    [SerializeField]
    private GameObject energon;

    [SerializeField]
    private GameObject gun;

    [SerializeField]
    private GameObject rolePlaySword;

    [SerializeField]
    private GameObject super;

    [SerializeField]
    private Animator gunAnimator;

    [SerializeField]
    private Animator roleplayAnimator;

    /// <summary>
    /// Weight kept from the previous smoothed position each frame: 0 follows the tracked pose
    /// exactly, and values toward 1 lag further behind it.
    /// </summary>
    [SerializeField, Range(0f, 1f)]
    public float rateOfAccumulation = 0.12f;

    /// <summary>
    /// Lerp factor from the previous rotation toward the newly tracked one; at 0.88 the rotation
    /// moves 88% of the way each frame.
    /// </summary>
    [SerializeField, Range(0f, 1f)]
    public float stabilizeRotation = 0.88f;

    public bool enableStabilizeStuff = true;
    /// <summary>
    /// Fade-in speed per second for _Alpha after tracking returns; at 6 the weapon reaches full
    /// opacity about 0.17 s after lastTimeLost.
    /// </summary>
    public float rateDiscover = 6f;

    [Header("Gun Material GameObjects")]
    public Renderer gunMaterialGo;
    public Renderer allSparkMaterialGo;
    public Renderer beamMaterialGo;
    public Renderer blackMaterialGo;
    public Renderer energonMaterialGo;
    public Renderer rolePlaySwordMaterialGo;
    public Renderer superMaterialGo;

    /// <summary>
    /// True while the tracked target is visible; in LateUpdate it chooses between smoothing with
    /// fade-in and drifting.
    /// </summary>
    public bool currentlySeen;
    public Material currentWeaponMaterial;

    public GameObject weaponObject;

    /// <summary>
    /// Time.fixedTime of the last tracking loss; used for the alpha fade and for the one-second gap
    /// checked in EnableHand.
    /// </summary>
    public float lastTimeLost;

    /// <summary>
    /// Gets all spark GameObject.
    /// </summary>
    public GameObject AllSpark
    {
        get
        {
            return allSpark;
        }
    }

    /// <summary>
    /// Gets auto GameObject.
    /// </summary>
    public GameObject Auto
    {
        get
        {
            return auto;
        }
    }

    /// <summary>
    /// Gets beam GameObject.
    /// </summary>
    public GameObject Beam
    {
        get
        {
            return beam;
        }
    }

    /// <summary>
    /// Gets black GameObject.
    /// </summary>
    public GameObject Black
    {
        get
        {
            return black;
        }
    }

    /// <summary>
    /// Gets or sets current.
    /// </summary>
    public WeaponType Current
    {
        get
        {
            return current;
        }
        set
        {
            current = value;
        }
    }

    /// <summary>
    /// Gets energon GameObject.
    /// </summary>
    public GameObject Energon
    {
        get
        {
            return energon;
        }
    }

    /// <summary>
    /// Gets gun GameObject.
    /// </summary>
    public GameObject Gun
    {
        get
        {
            return gun;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether is role play.
    /// </summary>
    public bool IsRolePlay
    {
        get
        {
            return isRolePlay;
        }
        set
        {
            isRolePlay = value;
        }
    }

    /// <summary>
    /// Gets rolePlaySword GameObject.
    /// </summary>
    public GameObject RolePlaySword
    {
        get
        {
            return rolePlaySword;
        }
    }

    /// <summary>
    /// Gets super GameObject.
    /// </summary>
    public GameObject Super
    {
        get
        {
            return super;
        }
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Cached shader property ID for _Alpha, so the per-frame SetFloat calls skip a string lookup.
    /// </summary>
    public static readonly int alphaId = Shader.PropertyToID("_Alpha");

    /// <summary>
    /// Hash of the Intro animator state, played once as the scan opening.
    /// </summary>
    private static readonly int animatorArmScan = Animator.StringToHash("Intro");

    private WeaponType current;

    /// <summary>
    /// Guards Start so the intro animation and sound run once, until Reset clears it.
    /// </summary>
    private bool initialScanDone;
    public bool keyboardActivated;

    private bool isRolePlay;
    /// <summary>
    /// Smoothed position from the previous frame; it is the blend source in LateUpdate and the
    /// drift reference while unseen.
    /// </summary>
    public Vector3 lastPosition;
    public Vector3 beforeLastPosition;
    private Quaternion lastRotation;

    private float lastTimeSeen;

    #endregion

    #region Private and protected methods

    /// <summary>
    /// Clears the flag that Start checks before playing the scan intro.
    /// </summary>
    public override void Reset()
    {
        initialScanDone = false;
    }

    private void OnEnable()
    {
        PlaceGunInCorner();
    }

    private void Start()
    {
        if (initialScanDone)
        {
            return;
        }

        PlayGunAnimation(animatorArmScan);

        // Play a sound to simulate scan opening.
        if (scanOpenSound != null)
        {
            Audio.AudioManager.Play(scanOpenSound);
        }

        initialScanDone = true;

        PlaceGunInCorner();
    }

    private void LateUpdate()
    {
        var delta = 0f;
        // Keyboard mode bypasses tracking: the weapon is made fully opaque and its pose is left
        // untouched.
        if (keyboardActivated)
        {
            currentWeaponMaterial.SetFloat(alphaId, 1f);
            return;
        }

        if (currentlySeen)
        {
            if (enableStabilizeStuff)
            {
                this.beforeLastPosition = this.transform.position;
                // Zeroing the local pose makes transform.position the parent's raw tracked
                // position for this frame, which is then blended with the previous result.
                this.transform.localPosition = Vector3.zero;
                this.transform.localRotation = Quaternion.identity;
                // Exponential smoothing: with rateOfAccumulation 0.12, last x 1.0 and raw x 2.0,
                // the new x is 0.12*1.0 + 0.88*2.0 = 1.88.
                var nextPosition = rateOfAccumulation * this.lastPosition + (1f - rateOfAccumulation) * this.transform.position;
                this.transform.position = nextPosition;
                this.lastPosition = nextPosition;
                this.transform.rotation = Quaternion.Lerp(this.lastRotation, this.transform.rotation, this.stabilizeRotation);
                this.lastRotation = this.transform.rotation;
                // Fade-in ratio clamped to 1: 0.1 s after lastTimeLost with rateDiscover 6 gives
                // alpha 0.6.
                delta = Math.Min((Time.fixedTime - this.lastTimeLost) * rateDiscover, 1f);
                this.currentWeaponMaterial.SetFloat(alphaId, delta);
            }
            else
            {
                this.currentWeaponMaterial.SetFloat(alphaId, 1f);
            }
        }
        else if (enableStabilizeStuff)
        {
            // While unseen, the model moves by 5% of beforeLastPosition minus lastPosition, with z
            // ignored. For example, before (0.2,0,1) and last (0,0,1) move it by (0.01,0,0). The
            // pair is then shifted so the next frame measures from the new position.
            var positionDelta = this.beforeLastPosition - this.lastPosition;
            positionDelta.z = 0f;

            this.transform.position = this.transform.position + positionDelta * 0.05f;
            this.beforeLastPosition = this.lastPosition;
            this.lastPosition = this.transform.position;
        }
    }

    /// <summary>
    /// Visibility is the active state of weaponObject, not of this component.
    /// </summary>
    public override bool Active()
    {
        return weaponObject.activeSelf;
    }

    /// <summary>
    /// Show or hide gun.
    /// </summary>
    /// <param name="enable">Flag true to enable.</param>
    public override void EnableHand(bool enable)
    {
        weaponObject.SetActive(enable);
        // Placement runs only when more than one second of fixedTime has passed since
        // lastTimeLost.
        if (Time.fixedTime - lastTimeLost > 1f)
        {
            PlaceGunInCorner();
        }
        base.EnableHand(enable);
    }

    public void PlaceGunInCorner()
    {

    }

    public override void SetTransform(bool usingCheat)
    {
        if (!usingCheat)
        {
            return;
        }

        // Fixed offset below and ahead of the parent, mirrored on x by glove side: RIGHT gives x
        // 0.305 and any other side gives -0.305.
        this.transform.localPosition = Manager<GameManager>.Instance.GloveSide == GameManager.HandSide.RIGHT ? new Vector3(0.305f, -0.282f, 0.23f) : new Vector3(-0.305f, -0.282f, 0.23f);

        this.transform.localRotation = Quaternion.identity;

    }

    protected override void Init()
    {
        this.isRolePlay = Manager<GameManager>.Instance.IsRolePlay;
        // Role play starts with CYBER_SWORD and swaps the gun model for the sword; otherwise the
        // weapon is AUTO and the gun is left as configured.
        this.current = this.isRolePlay ? WeaponType.CYBER_SWORD : WeaponType.AUTO;

        if (this.isRolePlay)
        {
            this.gun.SetActive(false);
            this.rolePlaySword.SetActive(true);
        }

        // Renderer.material returns this renderer's own material instance, so the alpha changes in
        // LateUpdate affect only this weapon.
        this.currentWeaponMaterial = gunMaterialGo.material;
    }

    private void PlayGunAnimation(int animHash)
    {
        // Role play animates the sword rig and otherwise the gun rig, so the hash must name a
        // state in the chosen animator.
        if (this.isRolePlay)
        {
            this.roleplayAnimator.Play(animHash);
        }
        else
        {
            this.gunAnimator.Play(animHash);
        }
    }

    #endregion
}
