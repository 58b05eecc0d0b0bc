/*
 * Drives one defense point in an AR level. It picks hit points, model prefab and a voice clip from
 * the DefensePointLevel table, loads them through AssetBundleManager, spawns the model under
 * itself, and then takes hits, heals and dies. Initialize starts the loading, and ActivateBase
 * must run before Update does any camera facing. MarkerFound and MarkerLost move the base on and
 * off a tracked marker. SpawnModel fills the model, damage-state, lock and animator references,
 * and DeleteCurrentModel clears them; both StartNewLevel and OnDestroy call DeleteCurrentModel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torrotor.Framework.AssetBundle;
using Managers;
using HeroVisionCore.Engine.Manager;
using Audio;
using Inspector;
using Achievement;

public class Base : Killable
{
    /// <summary>
    /// Raised once from Die, after the death sound, with this base as sender.
    /// </summary>
    public event SenderEventHandler OnDied;
    /// <summary>
    /// Raised from Hit only while the base is still alive after the damage.
    /// </summary>
    public event GenericEventHandler OnHit;

    /// <summary>
    /// Local pose captured on the first ActivateBase and reapplied by MarkerFound each time the
    /// base is reattached to a marker.
    /// </summary>
    private Vector3 startingLocalPosition;
    private Quaternion startingLocalRotation;
    private Vector3 startingLocalScale;

    [SerializeField] private Transform waypointsParent;
    [SerializeField] private List<Waypoint> waypoints;
    [SerializeField] private List<Waypoint> attackWaypoints;
    [SerializeField] private int pointID;
    [SerializeField] private DefensePointLevel defensePointLevel;
    [SerializeField] private AssetPath opAboutDestroyed;
    /// <summary>
    /// Voice clip request, loaded in SpawnDefensePoint only when the config names a path. Hit
    /// checks it for null, and DeleteCurrentModel and OnDestroy unload it.
    /// </summary>
    private IAssetRequest<AudioItem> opProtectX;
    [SerializeField] private AudioItem defenseHit;
    [SerializeField] private AudioItem defenseDestroyed;

    [Space(10), Header("Cheats")]
    [Space(5), SerializeField] private bool activateCheats;
    [Space(5), SerializeField, Inspect("IsCheatsActivated")] private bool removeHealthCheats;
    [Inspect("IsRemoveHealthCheats"), SerializeField] private int healthToRemove = 100;
    [Space(10), SerializeField] private RepairShieldUI repairShield;

    public List<Waypoint> Waypoints { get { return waypoints; } }
    public AudioItem FridayProtectX { get { return opProtectX.Asset; } }
    public List<Waypoint> AttackWaypoints { get { return attackWaypoints; } }
    /// <summary>
    /// True in simulation mode, while the heal effect is on, or whenever BaseManager's
    /// DefensePoints list does not contain this base.
    /// </summary>
    public bool IsInvisible { get { return Manager<GameManager>.Instance.IsSimulationMode || inHealingEffect || !(Manager<BaseManager>.Instance.DefensePoints.Contains(this)); } }
    public bool EnemyCanAttack { get { return !isEnemyBase; } }
    public bool IsEnemyBase { get { return isEnemyBase; } }

    private GameObject model;
    private Renderer modelRender;
    MaterialPropertyBlock propBlock;
    private DefensePointDamageState defensePointDamageState;

    private Transform viewCamera;
    /// <summary>
    /// Stays true until the first ActivateBase. While it is true, Update skips the camera facing,
    /// because viewCamera is still unset.
    /// </summary>
    private bool firstTimeShown = true;
    private bool inHealingEffect = false;
    private IAssetRequest<GameObject> defensePointAssetRequest;
    /// <summary>
    /// Set in SpawnDefensePoint from the level config. SpawnModel uses it to choose between
    /// damage-state visuals and a lock target, and Hit uses it to silence the voice lines.
    /// </summary>
    private bool isEnemyBase;
    private Animator animator;
    private readonly int animatorBeingDestroyed = Animator.StringToHash("Being Destroyed");

    /// <summary>
    /// Seconds left before a beam Hit(Vector3) can deal damage again; Update counts it down.
    /// </summary>
    private float timeBeamed;
    public bool isInvincible=false;

	public bool IsCheatsActivated()
	{
		return activateCheats;
    }

    public bool IsRemoveHealthCheats()
    {
        return activateCheats && removeHealthCheats;
    }

    public AudioItem OpProtectX { get { return opProtectX.Asset; } }
	#region mono

	private void Update()
    {
        if (timeBeamed > 0)
        {
            timeBeamed -= Time.deltaTime;
        }
        if (firstTimeShown)
            return;
        // After activation, points the waypoint holder's forward axis at the camera every frame.
        waypointsParent.LookAt(viewCamera.position);
    }

	private void OnDestroy()
	{
		// Releases the voice request before DeleteCurrentModel, so the same unload there finds it
		// null and does not run a second time.
		if (opProtectX != null) {
			opProtectX.Unload();
			opProtectX = null;
		}
		StopAllCoroutines ();
		DeleteCurrentModel ();

		if (lockInfo != null && Targeting.Instance != null)
			Targeting.Instance.UnlockTarget(lockInfo);

		// Unhooks the level-start handler added in Initialize, so the manager no longer calls into
		// a destroyed base.
		if (GameplayManager.Instance != null)
			GameplayManager.Instance.OnStartNewLevel -= StartNewLevel;
		if (Manager<BaseManager>.Instance != null)
			Manager<BaseManager>.Instance.UnregisterBase(this);
    }
    #endregion mono

    public void ActivateBase()
    {
        // The pose and camera are captured only once; later activations only register with
        // BaseManager again.
        if (firstTimeShown)
        {
            firstTimeShown = false;
            startingLocalPosition = cachedTransform.localPosition;
            startingLocalRotation = cachedTransform.localRotation;
            startingLocalScale = cachedTransform.localScale;
            viewCamera = ZapparManager.Instance.GetMonoCamera.transform;
        }

        Manager<BaseManager>.Instance.RegisterNewBase(this, isEnemyBase);
    }

    public void ShowHealhBarOnBase(bool show)
    {
        ShowHealthBar(show);
    }

    public void MarkerFound(Transform parent)
    {
        // Reparents onto the marker and overwrites the local pose with the one captured at first
        // activation, so the base sits at the same offset from the marker each time.
        cachedTransform.SetParent(parent);
        cachedTransform.localPosition = startingLocalPosition;
        cachedTransform.localRotation = startingLocalRotation;
        cachedTransform.localScale = startingLocalScale;
    }

    public void MarkerLost()
    {
        // Unity's SetParent keeps world position by default, so the detached base stays where the
        // marker was last tracked.
        if (cachedTransform != null)
            cachedTransform.SetParent(null);
    }

    public void SetHealEffect(bool isHealing)
    {
        // Repeat calls with the same state return early, so the property block is only rewritten
        // on a change. This needs a spawned model, since modelRender and propBlock are set only
        // outside simulation mode.
        if (inHealingEffect == isHealing)
        {
            return;
        }
        inHealingEffect = isHealing;

        // Reads the current block first so that other per-renderer properties survive the healing
        // flag write.
        modelRender.GetPropertyBlock(propBlock);
        propBlock.SetFloat(Manager<BaseManager>.Instance.PropertyBlockIsHealing, ((isHealing) ? 1.0f : 0.0f));
        modelRender.SetPropertyBlock(propBlock);
    }

    public void Hit(Vector3 impactPosition)
    {
        // Beam hits deal a fixed 100 damage at most once per second.
        if (timeBeamed <= 0)
        {
            timeBeamed = 1;
            Hit(100, impactPosition);
            VRUIManager.Instance.StartBeamActive(this);
        }
    }

    public override void Hit(int damage, Vector3 impactPosition)
    {
        if (isInvincible)
        {
            return;
        }

        // Kept from before the damage, to detect the first hit from full health and the crossing
        // of the 25% mark below.
        var lastHealthPercent = HealthPercent;

        if (!isDeath)
        {
            // On level 1 outside endless mode, damage is skipped when it would leave less than 10%
            // of total health, so the base cannot be destroyed there. Example: total 1000, health
            // 150, damage 100 leaves 50, which is below 100, so no damage is applied. The sound,
            // OnHit and health bar animation still run.
            if (Manager<GameManager>.Instance.IsEndlessMode || Manager<GameManager>.Instance.CurrentLevel != 1 || HealthPoints - damage >= TotalHealhPoints * 0.1f)
            {
                base.Hit(damage, impactPosition);
            }

            if (defenseHit != null)
            {
                AudioManager.Play(defenseHit);
            }

            // isDeath is read again because base.Hit may have just killed the base.
            if (!isDeath)
            {
                if(OnHit != null)
                    OnHit();
            }
            else
            {
                // On the killing hit, a model carrying PortalPoint plays its destroyed effect.
                PortalPoint megatronPortal = model.GetComponent<PortalPoint>();
		        if(megatronPortal != null)
                {
			        megatronPortal.PlayMegatronPortalDestroyed();
		        }
            }
        }
        if (!isDeath && defensePointDamageState != null)
        {
            defensePointDamageState.SetDamageState(HealthPercent);
        }

        // Voice lines play only for player bases. The protect clip plays on a hit from full
        // health, or with a 5 in 100 chance on any other hit. Otherwise the about-destroyed clip
        // plays when this hit takes health across 25%, e.g. from 0.30 to 0.20.
        if (!isEnemyBase)
        {
            if (lastHealthPercent >= 1 || Random.Range(0, 100) < 5)
            {
                if(opProtectX != null)
                {
                    GameplayManager.Instance.PlayNewVoice(opProtectX.Asset, 5);
                }
            }
            else if (lastHealthPercent > 0.25f && HealthPercent <= 0.25f && !opAboutDestroyed.IsNullOrEmpty())
            {
		        StartCoroutine(GameplayManager.Instance.PlayVoice(opAboutDestroyed, 9));
            }
        }

        // Animates the health bar from the old to the new percent, even when the level 1 rule
        // skipped the damage.
        healthBar.PlayHealthBarAnimAfterHit(lastHealthPercent, HealthPercent);
    }

    public override void Heal(int healValue)
    {
        base.Heal(healValue);

        if (defensePointDamageState != null)
        {
            defensePointDamageState.SetDamageState(HealthPercent);
        }

        // Shows the repair shield icon, which ShowRepairShieldIcon hides again after one second.
        repairShield.gameObject.SetActive(true);
        StartCoroutine(ShowRepairShieldIcon());
        healthBar.PlayHealthBarHealing(HealthPercent);
    }

    public void ResetBase()
    {
        model.SetActive(true);
        ShowHealthBar(true);
    }

    /// <summary>
    /// Unlocks the target before raising OnDied, then runs the destruction sequence as a coroutine.
    /// </summary>
    protected override void Die()
    {
        base.Die();
        if (defenseDestroyed != null)
        {
            AudioManager.Play(defenseDestroyed);
        }

        if (lockInfo != null && Targeting.Instance != null)
            Targeting.Instance.UnlockTarget(lockInfo);

        if (OnDied != null)
        {
            OnDied(this);
        }
        StartCoroutine(DieAnim());
    }

    private IEnumerator DieAnim()
    {
        // A Megatron model's death destroys the portals, all enemies and all projectiles.
        if (model.GetComponent<Megatron>() != null)
        {
            Manager<BaseManager>.Instance.DestroyPortails();
            EnemyManager.Instance.DestroyAllEnemies();
            EnemyManager.Instance.DestroyAllProjectiles();
            Destroy(lockInfo);
        }

        // Only models with an Animator play the destroy animation, wait one second and drop
        // currency at their PortalPoint; models without one go straight to hiding.
        if (animator != null)
        {
            Destroy(lockInfo);
            if (defensePointDamageState != null)
            {
                // A percent of 1.0 maps to a negative state in DefensePointDamageState, so all
                // damage visuals are hidden while the animation plays.
                defensePointDamageState.SetDamageState(1.0f);
            }
            animator.Play(animatorBeingDestroyed);

            yield return Yielders.WaitForSeconds(1.0f);

            PortalPoint point = model.GetComponent<PortalPoint>();
            if (point != null)
            {
                StartCoroutine(ItemsSpawnManager.Instance.SpawnItemsAroundObject(point.transform.position, ItemsSpawnManager.SpawnItemsType.CURENCY, ItemsSpawnManager.Instance.CurrencySpawnForBase, 0.2f));
            }
        }

        // Non-Megatron models are hidden along with their health bar. A Megatron model stays
        // visible and drops the large currency spawn instead.
        if (model.GetComponent<Megatron>() == null)
        {
            model.SetActive(false);
            ShowHealthBar(false);
        }
        else
        {
            StartCoroutine(ItemsSpawnManager.Instance.SpawnItemsAroundObject(model.transform.position, ItemsSpawnManager.SpawnItemsType.CURENCY_LARGE, ItemsSpawnManager.Instance.CurrencySpawnForMegatron, 0.2f));
        }
    }

    protected override void Initialize()
    {
        // Subscribed even in simulation mode; StartNewLevel then returns early there.
        GameplayManager.Instance.OnStartNewLevel += StartNewLevel;

        // In simulation mode no model is loaded and base Initialize is skipped, so model,
        // modelRender and propBlock stay null.
        if (!Manager<GameManager>.Instance.IsSimulationMode)
        {
            StartCoroutine(SpawnDefensePoint());
            propBlock = new MaterialPropertyBlock();
            base.Initialize();
        }
    }

    private IEnumerator SpawnDefensePoint()
    {
        AssetPath prefab;

        // On level 10 outside endless mode, every base is an enemy base. Its config entry is
        // indexed by the current count of BaseManager's EnemyPoints rather than by pointID.
        if (Manager<GameManager>.Instance.CurrentLevel == 10&&!Manager<GameManager>.Instance.IsEndlessMode)
        {
            isEnemyBase = true;
            healthPointsTotal = defensePointLevel.Levels[10].DefensePoints[Manager<BaseManager>.Instance.EnemyPoints.Count].HitPoint;
            prefab = defensePointLevel.Levels[10].DefensePoints[Manager<BaseManager>.Instance.EnemyPoints.Count].Prefab;

            if (!defensePointLevel.Levels[10].DefensePoints[Manager<BaseManager>.Instance.EnemyPoints.Count].OpProtectXpath.IsNullOrEmpty())
            {
                opProtectX = AssetBundleManager.Instance.GetAsset<AudioItem>(defensePointLevel.Levels[10].DefensePoints[Manager<BaseManager>.Instance.EnemyPoints.Count].OpProtectXpath);
                // Waits for the clip to finish loading before the prefab is requested.
                yield return opProtectX;
            }
        }
        else
        {
            isEnemyBase = defensePointLevel.Levels[Manager<GameManager>.Instance.CurrentLevel].DefensePoints[pointID].IsPlayerTargatable;

            // In endless mode, a base marked player-targetable becomes a player base that uses the
            // level 8 entry for its pointID.
            if (isEnemyBase&&Manager<GameManager>.Instance.IsEndlessMode)
            {
                isEnemyBase = false;
                healthPointsTotal = defensePointLevel.Levels[8].DefensePoints[pointID].HitPoint;
                prefab = defensePointLevel.Levels[8].DefensePoints[pointID].Prefab;
            }
            else
            {
                int curLev = Manager<GameManager>.Instance.CurrentLevel;

                if (Manager<GameManager>.Instance.IsEndlessMode)
                {
                    isEnemyBase = false;
                    // Other endless bases take a random level from 1 to 8, because the int
                    // overload of Random.Range excludes its upper bound.
                    curLev = Random.Range(1, 9);
                }
                else
                {
                    isEnemyBase = defensePointLevel.Levels[curLev].DefensePoints[pointID].IsPlayerTargatable;
                }

                healthPointsTotal = defensePointLevel.Levels[curLev].DefensePoints[pointID].HitPoint;
                prefab = defensePointLevel.Levels[curLev].DefensePoints[pointID].Prefab;
            
                if (!defensePointLevel.Levels[curLev].DefensePoints[pointID].OpProtectXpath.IsNullOrEmpty())
                {
                    opProtectX = AssetBundleManager.Instance.GetAsset<AudioItem>(defensePointLevel.Levels[curLev].DefensePoints[pointID].OpProtectXpath);
                    yield return opProtectX;
                }
            }
        }

        // The prefab loads last, and SpawnModel and the Animator lookup run only after it
        // completes.
        defensePointAssetRequest = AssetBundleManager.Instance.GetAsset<GameObject>(prefab);

        yield return defensePointAssetRequest;

        SpawnModel();
        // Searched after the model is parented under this object; it stays null for models without
        // one, which DieAnim checks.
        animator = GetComponentInChildren<Animator>();
    }

    public void StartNewLevel()
    {
        if (Manager<GameManager>.Instance.IsSimulationMode)
        {
            return;
        }

        // Drops the old model and releases its assets before the coroutine loads the config for
        // the new level.
        DeleteCurrentModel();
        StartCoroutine(SpawnDefensePoint());
        ShowHealthBar(true);
        Reset();
    }

    public void ShowModel()
    {
        model.SetActive(true);
        ShowHealthBar(true);
    }

    public void HideModel()
    {
        model.SetActive(false);
        ShowHealthBar(false);
    }

    private void SpawnModel()
    {
        // The request is kept after instantiating so DeleteCurrentModel can unload it later.
        model = Instantiate(defensePointAssetRequest.Asset);

        // Player bases get damage visuals; enemy bases expose a LockInfo for targeting instead.
        if (!isEnemyBase)
        {
            defensePointDamageState = model.GetComponent<DefensePointDamageState>();
        }
        else
        {
            lockInfo = model.GetComponentInChildren<LockInfo>();
        }

        model.transform.SetParent(cachedTransform);
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;
        modelRender = model.GetComponentInChildren<Renderer>();
        ShowHealthBar(true);
    }

    private void DeleteCurrentModel()
    {
        // Every step checks for null first, so this can run before any model exists or twice in a
        // row. Releasing both requests means a respawn loads them again.
        defensePointDamageState = null;

        if (model != null)
        {
            Destroy(model);
        }
        modelRender = null;

        if (opProtectX != null)
        {
            opProtectX.Unload();
            opProtectX = null;
        }

        if (defensePointAssetRequest != null)
        {
            defensePointAssetRequest.Unload();
            defensePointAssetRequest = null;
        }
    }

    private IEnumerator ShowRepairShieldIcon()
    {
        yield return Yielders.WaitForSeconds(1.0f);
        repairShield.gameObject.SetActive(false);
    }
}
