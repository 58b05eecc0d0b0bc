/*
 * Base class for a weapon hand that fires homing projectiles at enemies locked by Targeting. Init
 * subscribes to game over, runs the subclass Init, starts loading the pooled projectile asset and
 * places the hand. EnableHand(true) arms the hand only when locked enemies exist. After that,
 * Update accumulates time and launches one volley through ShootTargets once the load time has
 * passed. A volley splits MaxTargets missiles across the locked targets. Every fired Projectile
 * stays in firedProjectiles until its destroy event returns it to the pool, and no new volley or
 * target can start while any remain.
 */
using System.Collections;
using System.Collections.Generic;
using Audio;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Manager;
using UnityEngine;

public abstract class Hand : MonoBehaviour
{
    [SerializeField]
    private float generalLoadTime = 0.1f;

    [SerializeField]
    private AssetPath projectileRepresentation;

    [SerializeField]
    private AudioItem projectileSound;

    [SerializeField]
    private Transform projectilePositionUp;

    [SerializeField]
    private Transform[] pathStartPoint;

    [Inspector.Inspect]
    [SerializeField]
    protected Animator[] animators;

    [Inspector.Inspect]
    [SerializeField]
    protected AudioItem scanOpenSound;

    [HideInInspector]
    public static readonly int attackAnimation = Animator.StringToHash("Attack");
    [HideInInspector]
    public static readonly int outroAnimation = Animator.StringToHash("Outro");

    [SerializeField]
    private GameObject launchFx;

    public bool DontShoot;

    private Transform camReticleRef;

    private float shootTimer;

    private float timeToLoad;

    private bool canShotTarget;

    private bool handLoaded;

    private IAssetRequest<GameObject> projectileAssetRequest;

    /// <summary>
    /// Indices of targets that receive one missile above the even share in the current volley;
    /// rebuilt by each ShootTargets call.
    /// </summary>
    private List<int> missileExtraTargetIndex = new List<int>();
    private List<Projectile> firedProjectiles = new List<Projectile>();

    private bool isSuper = false;

    private float timeAutoLoad = 0.2f;
    private int damageAutoGun = 25;
    private Vector3 superScale = new Vector3(2f, 2f, 2f);
    private int missileDamages = 1;

    public bool HandLoaded { get { return handLoaded; } }

    public Transform ProjectilePositionUp { get { return projectilePositionUp; } }

    public bool IsSuper { get { return isSuper; } set { isSuper = value; } }

    private Camera myCamera;
    public Camera MyCamera { get { return myCamera; } set { myCamera = value; } }

    /// <summary>
    /// Subscribes StopHand to game over. OnDestroy removes this subscription, so Init must not run
    /// twice without a matching destroy.
    /// </summary>
    public void Init(bool usingCheat)
    {
        shootTimer = 0f;
        GameplayManager.Instance.OnGameOver += StopHand;
        Init();
        StartCoroutine(LoadProjectileAssetRequest());
        SetTransform(usingCheat);
    }

    public void StopHand()
    {
        shootTimer = 0f;
        canShotTarget = false;
        if (animators != null)
        {
            for (int i = 0; i < animators.Length; i++)
            {
                animators[i].StopPlayback();
            }
        }
        ActiveLauchFx(false);
    }

    public bool CanTarget()
    {
        return firedProjectiles.Count == 0;
    }

    public abstract bool Active();

    public abstract void Reset();

    public abstract void SetTransform(bool usingCheat);

    protected abstract void Init();

    public virtual void SetHandSide()
    {

    }

    public virtual void EnableHand(bool enable)
    {
        if (enable)
        {
            InitLoadingShoot();
        }
    }

    protected virtual void InitReady()
    {
        timeToLoad = generalLoadTime;
        canShotTarget = true;
    }

    /// <summary>
    /// Arms the hand only if Targeting holds locked enemies; otherwise canShotTarget stays as it
    /// was and Shot keeps returning early.
    /// </summary>
    private void InitLoadingShoot()
    {
        if (Targeting.Instance.LockedEnemyNotTag.Count == 0)
        {
            return;
        }
        InitReady();
    }



    /// <summary>
    /// Ends at once when no projectile path is set, leaving projectileAssetRequest null. Otherwise
    /// it waits for the asset and registers a pool of 6 instances.
    /// </summary>
    private IEnumerator LoadProjectileAssetRequest()
    {
        if (projectileRepresentation.IsNullOrEmpty())
        {
            yield break;
        }
        projectileAssetRequest = Managers.AssetBundleManager.Instance.GetAsset<GameObject>(projectileRepresentation);
        yield return projectileAssetRequest;
        if (ObjectPooler.Instance != null)
            ObjectPooler.Instance.SetPoolObject(projectileAssetRequest.Asset, 6, true);
        //If there is an animation before missile launch this WaitForSeconds must be sync with the anim
        yield return Yielders.WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Gates each frame in order: hand active and not disabled, armed, and no beam, auto or seeking
    /// mode. Only then does the timer advance.
    /// </summary>
    void Shot()
    {
        if (!Active() || DontShoot)
        {
            return;
        }

        if (!canShotTarget)
        {
            return;
        }

        if (GameplayManager.Instance.BeamActivated || GameplayManager.Instance.AutoActivated || GameplayManager.Instance.SeekingActivated)
        {
            return;
        }

        shootTimer += Time.deltaTime;

        // Clearing canShotTarget makes this fire once; a new volley needs InitReady to arm the
        // hand again.
        if (shootTimer >= timeToLoad && !Targeting.Instance.HaveTaggedEnemies && firedProjectiles.Count == 0)
        {
            canShotTarget = false;
            StartCoroutine(ShootTargets());
        }
    }

    void FiredSeekingMissiles(Transform target)
    {
        int indexPosStart = 0;

        for (int i = 0; i < Manager<PlayerManager>.Instance.MaxTargets; i++)
        {
            FireProjectile(target, indexPosStart);
            // Cycles through the start points, so with 3 points the missiles use 0, 1, 2, 0, …
            indexPosStart = (indexPosStart + 1) >= pathStartPoint.Length ? 0 : indexPosStart + 1;
        }
    }

    /// <summary>
    /// Returns the pool, detaches from any projectiles still in flight and from game over, unloads
    /// the asset and then stops animators and launch effects.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (ObjectPooler.Instance != null && projectileAssetRequest != null)
            ObjectPooler.Instance.RemoveItemPool(projectileAssetRequest.Asset);

        for (int i = 0; i < firedProjectiles.Count; i++)
        {
            firedProjectiles[i].OnProjectileDestroy -= MissileDestroyed;
        }
        firedProjectiles.Clear();

        if (projectileAssetRequest != null)
        {
            projectileAssetRequest.Unload();
            projectileAssetRequest = null;
        }

        if (GameplayManager.Instance != null)
        {
            GameplayManager.Instance.OnGameOver -= StopHand;
        }

        StopHand();
    }

    void Update()
    {
        Shot();
    }

    IEnumerator ShootTargets()
    {
        PalmMapTargetListener.instance.ActivateShield(false);
        Targeting.Instance.HasShoot();
        // Copied so that changes Targeting makes to its list during the volley do not affect this
        // loop.
        List<LockInfo> targets = new List<LockInfo>(Targeting.Instance.LockedEnemyNotTag);
        int nbTargets = targets.Count;

        ActiveLauchFx(true);

        missileExtraTargetIndex.Clear();

        if (nbTargets > 0)
        {
            PlayAnim(attackAnimation);

            int nbMissiles = Manager<PlayerManager>.Instance.MaxTargets;
            // Example: MaxTargets 5 and 2 targets gives 2 missiles each with 1 left over. Both
            // indices are listed, one is removed at random, and the remaining target gets 3.
            int nbMissilePerTarget = nbMissiles / nbTargets;

            int nbExtraMissiles = nbMissiles - (nbTargets * nbMissilePerTarget);
            bool extraTarget = nbExtraMissiles > 0;

            if (extraTarget)
            {
                for (int i = 0; i < nbTargets; i++)
                {
                    missileExtraTargetIndex.Add(i);
                }

                while (missileExtraTargetIndex.Count > nbExtraMissiles)
                {
                    missileExtraTargetIndex.RemoveAt(Random.Range(0, missileExtraTargetIndex.Count));
                }
            }

            int targetIndex = 0;
            int nbMissileForTarget = 0;
            int indexPosStart = 0;

            GameplayManager.Instance.ResetVolley();

            while (targetIndex < nbTargets)
            {
                // Targets already tagged receive no missiles, and their share is not given to the
                // others.
                if (!targets[targetIndex].isTagged)
                {
                    targets[targetIndex].isTagged = true;
                    nbMissileForTarget = nbMissilePerTarget;
                    if (missileExtraTargetIndex.Contains(targetIndex))
                    {
                        nbMissileForTarget++;
                    }

                    for (int i = 0; i < nbMissileForTarget; i++)
                    {
                        if (targets[targetIndex] == null)
                        {
                            Targeting.Instance.UnlockTarget(targets[targetIndex]);
                        }
                        else
                        {
                            FireProjectile(targets[targetIndex].transform, indexPosStart);
                        }
                        // Start points continue cycling across targets rather than restarting for
                        // each target.
                        indexPosStart = (indexPosStart + 1) >= pathStartPoint.Length ? 0 : indexPosStart + 1;
                    }
                }
                targetIndex++;
            }
        }
        else
        {
            Targeting.Instance.ResetTarget();
        }
        yield return Yielders.WaitForSeconds(0.2f);
    }

    /// <summary>
    /// An argument of 0 (the default) plays the outro hash and the scan-open sound.
    /// </summary>
    public void PlayAnim(int anim = 0)
    {
        if (anim == 0)
        {
            anim = outroAnimation;

            if (scanOpenSound != null)
            {
                AudioManager.Play(scanOpenSound);
            }
        }

        // Each weapon type has a fixed animator slot from 0 to 7, so the animators array must be
        // ordered to match. Any other type plays nothing.
        switch (HandMapTargetListener.instance.HandControl.Current)
        {
            case WeaponType.ALLSPARK:
                animators[0].Play(anim);
                break;
            case WeaponType.AUTO:
                animators[1].Play(anim);
                break;
            case WeaponType.BEAM:
                animators[2].Play(anim);
                break;
            case WeaponType.BLACK:
                animators[3].Play(anim);
                break;
            case WeaponType.ENERGON:
                animators[4].Play(anim);
                break;
            case WeaponType.GUN:
                animators[5].Play(anim);
                break;
            case WeaponType.ROLEPLAYSWORD:
                animators[6].Play(anim);
                break;
            case WeaponType.SUPER:
                animators[7].Play(anim);
                break;
        }
    }

    void FireProjectile(Transform target, int indexStartPos)
    {
        if (projectileRepresentation == null)
        {
            return;
        }

        GameObject proj = ObjectPooler.Instance.GetItem(projectileAssetRequest.Asset);

        if (proj != null)
        {
            proj.transform.SetParent(this.projectilePositionUp);
            proj.transform.localPosition = Vector3.zero;
            proj.transform.localRotation = Quaternion.identity;
            // Resets the local pose so every pooled projectile starts at the launch point,
            // whatever its previous use. Super shots are scaled 2× and deal double
            // PlayerMissileDamages.
            proj.transform.localScale = isSuper ? superScale : Vector3.one;

            Projectile projectile = proj.GetComponent<Projectile>();
            if (projectile != null)
            {
                missileDamages = isSuper ? Manager<PlayerManager>.Instance.PlayerMissileDamages * 2 : Manager<PlayerManager>.Instance.PlayerMissileDamages;
                // The projectile starts its path at the given start point; the callback passed in
                // always returns 1.
                projectile.Init(missileDamages, target, pathStartPoint[indexStartPos].position, () => { return 1f; });
                projectile.OnProjectileDestroy += MissileDestroyed;

                firedProjectiles.Add(projectile);
            }
            if (projectileSound != null)
            {
                AudioManager.Play(projectileSound, this.projectilePositionUp.position);
            }
        }
    }

    void ActiveLauchFx(bool enabled)
    {
        if (launchFx != null)
        {
            launchFx.SetActive(enabled);
        }
    }

    /// <summary>
    /// Unsubscribes before returning the projectile to the pool so a reused instance does not call
    /// this hand again. Removing it from the list lets CanTarget and Shot proceed once the list is
    /// empty.
    /// </summary>
    void MissileDestroyed(Projectile projectile)
    {
        projectile.OnProjectileDestroy -= MissileDestroyed;
        ObjectPooler.Instance.ReturnItem(projectile.gameObject);
        firedProjectiles.Remove(projectile);
    }
}
