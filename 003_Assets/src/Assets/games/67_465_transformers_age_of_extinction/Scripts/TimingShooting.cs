/*
 * Base class for weapons that shoot on a fixed interval. Start loads the projectile prefab from an
 * asset bundle, pre-pools six copies, and after a 0.2 s delay sets readyToShoot. Each Update then
 * adds frame time and, once shootingTime is reached, calls the subclass's Firing, which spawns
 * shots through FireProjectile. Projectiles come from the ObjectPooler and go back to it from
 * MissileDestroyed. Game over stops shooting, and a re-enable re-arms it only after loading has
 * finished.
 */
using System.Collections;
using System.Collections.Generic;
using Audio;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Manager;
using Inspector;
using Managers;
using UnityEngine;

public abstract class TimingShooting : MonoBehaviour
{
    #region Protected fields

    [Inspect, SerializeField]
    protected Animator animators;

    /// <summary>
    /// Projectiles in flight; FireProjectile adds each one and MissileDestroyed removes it.
    /// </summary>
    protected List<Projectile> firedProjectiles = new List<Projectile>();

    #endregion

    #region Private fields

    [SerializeField]
    private AssetPath projectileRepresentation;

    [SerializeField]
    private AudioItem projectileSound;

    [SerializeField]
    private Transform projectilePositionUp;

    /// <summary>
    /// Optional launch points; FireProjectile indexes this array when it is non-empty.
    /// </summary>
    [SerializeField]
    private Transform[] pathStartPoint;

    /// <summary>
    /// Seconds between shots, counted by Shot.
    /// </summary>
    [SerializeField]
    private float shootingTime;

    private Transform camReticleRef;

    private IAssetRequest<GameObject> projectileAssetRequest;

    /// <summary>
    /// isLoaded marks a finished load; readyToShoot gates Shot and is cleared by Stop.
    /// </summary>
    private bool isLoaded;
    private bool readyToShoot;
    private float shootTimer;

    private float timeToLoad;
    /// <summary>
    /// Extra wait after the asset is loaded and pooled, before the first shot can be counted.
    /// </summary>
    private float timeAutoLoad = 0.2f;

    private Camera myCamera;

    #endregion

    #region Private and protected properties

    /// <summary>
    /// Return form AssetBundle actions.
    /// </summary>
    protected IAssetRequest<GameObject> ProjectileAssetRequest
    {
        get
        {
            return this.projectileAssetRequest;
        }
    }

    /// <summary>
    /// Animator gun shoot.
    /// </summary>
    protected Animator Animators
    {
        get
        {
            return this.animators;
        }
    }

    /// <summary>
    /// Return camera for move animation.
    /// </summary>
    protected Camera MyCamera
    {
        get
        {
            return this.myCamera;
        }
    }

    protected AudioItem ProjectileSound
    {
        get
        {
            return projectileSound;
        }
    }

    protected Transform ProjectilePositionUp
    {
        get
        {
            return projectilePositionUp;
        }
    }

    protected Transform[] PathStartPoint
    {
        get
        {
            return pathStartPoint;
        }
    }

    #endregion

    #region Private and protected methods

    protected void FireProjectile(int damages, Transform target, int indexStartPos)
    {
        // Uses the loaded asset, which exists once readyToShoot is set, and Shot calls Firing only
        // in that state.
        var missileItem = AbstractScopedManager<ObjectPooler>.Instance.GetItem(this.projectileAssetRequest.Asset);

        // Parenting to the muzzle and resetting the local pose and scale clear whatever a reused
        // pooled item carried from its last use.
        missileItem.transform.SetParent(this.projectilePositionUp);
        missileItem.transform.localPosition = Vector3.zero;
        missileItem.transform.localRotation = Quaternion.identity;
        missileItem.transform.localScale = Vector3.one;

        var projectile = missileItem.GetComponent<Projectile>();
        // With no path start points, the camera's forward vector is passed in place of a start
        // position.
        projectile.Init(damages, target, PathStartPoint.Length>0? PathStartPoint[indexStartPos].position : myCamera.transform.forward, () =>
        {
            return 1f;
        });

        // Each shot subscribes once and MissileDestroyed unsubscribes; otherwise a pooled
        // projectile fired again would run the handler twice.
        projectile.OnProjectileDestroy += MissileDestroyed;

        this.firedProjectiles.Add(projectile);

        if (this.ProjectileSound != null)
        {
            Audio.AudioManager.Play(this.ProjectileSound, this.ProjectilePositionUp.position);
        }
    }

    /// <summary>
    /// Initialize shooting.
    /// </summary>
    private void Start()
    {
        this.Init();
    }

    /// <summary>
    /// Shoot Missiles.
    /// </summary>
    private void Update()
    {
        this.Shot();
    }

    /// <summary>
    /// Initialize timer automatic shooting.
    /// </summary>
    private void Init()
    {
        shootTimer = 0f;
        // Subscribed here and removed in OnDestroy.
        AbstractScopedManager<GameplayManager>.Instance.OnGameOver += Stop;

        this.myCamera = ZapparManager.Instance.GetMonoCamera.GetComponent<Camera>();

        // Shooting stays off until this coroutine finishes.
        this.StartCoroutine(this.LoadProjectileAssetRequest());
    }

    private void Stop()
    {
        this.shootTimer = 0f;
        this.readyToShoot = false;

        if (this.animators != null)
        {
            this.animators.StopPlayback();
        }
    }

    private void OnDestroy()
    {
        // The manager can already be gone during teardown, so the handler is removed only if it
        // still exists.
        if (AbstractScopedManager<GameplayManager>.Instance != null)
        {
            AbstractScopedManager<GameplayManager>.Instance.OnGameOver -= Stop;
        }
    }

    /// <summary>
    /// On gun change activation resume time.
    /// </summary>
    private void OnEnable()
    {
        // Resumes shooting after a re-enable, but never before the asset has loaded.
        if (this.isLoaded && !this.readyToShoot)
        {
            this.readyToShoot = true;    
        }
    }

    /// <summary>
    /// Load from AssetBundle the missiles.
    /// </summary>
    /// <returns>Return loaded assets.</returns>
    private IEnumerator LoadProjectileAssetRequest()
    {
        if (!this.projectileRepresentation.IsNullOrEmpty())
        {
            yield return null;
        }

        this.projectileAssetRequest = AssetBundleManager.Instance.GetAsset<GameObject>(this.projectileRepresentation);
        yield return this.projectileAssetRequest;

        if (AbstractScopedManager<ObjectPooler>.Instance != null)
        {
            // Pre-fills the pool with six projectile instances.
            AbstractScopedManager<ObjectPooler>.Instance.SetPoolObject(this.projectileAssetRequest.Asset, 6, true);
        }

        yield return Yielders.WaitForSeconds(this.timeAutoLoad);
        this.isLoaded = true;
        this.readyToShoot = true;

    }

    /// <summary>
    /// Return item pool list.
    /// </summary>
    /// <param name="projectile">Projectile (missile).</param>
    private void MissileDestroyed(Projectile projectile)
    {
        projectile.OnProjectileDestroy -= MissileDestroyed;
        AbstractScopedManager<ObjectPooler>.Instance.ReturnItem(projectile.gameObject);
        firedProjectiles.Remove(projectile);
    }

    protected abstract void Firing();

    /// <summary>
    /// Add time to automatic shooting.
    /// </summary>
    private void Shot()
    {
        if (!this.readyToShoot)
        {
            return;
        }

        shootTimer += Time.deltaTime;

        // The timer restarts at 0 after a shot, so overshoot is dropped: with shootingTime 0.5 and
        // 0.2 s frames, shots come 0.6 s apart.
        if (shootTimer >= shootingTime)
        {
            Firing();
            shootTimer = 0f;
        }
    }

    #endregion
}
