/*
 * The base class for homing projectiles. Init stores the damage, target and a time-scale callback,
 * resolves the Killable on the target or a parent, then calls the subclass's StartMoving. Until a
 * subclass sets canMove, Update's Move does nothing. Move steps toward the target, optionally adds
 * jitter, turns to face it and, within 0.1 units, hits the Killable or destroys the target object
 * before raising OnProjectileDestroy. With no Killable, a trigger contact with an Enemy or an
 * enemy Base also deals damage.
 */
using System;
using UnityEngine;

public abstract class Projectile : MonoBehaviour
{
    #region Body

    #region Nested Types

    public delegate void ProjectileEventHandler(Projectile projectile);

    #endregion

    #region Protected Methods

    /// <summary>
    /// Each subclass begins motion here and is responsible for eventually setting canMove.
    /// </summary>
    protected abstract void StartMoving();

    #endregion
    #region SerializeFields and Properties

    /// <summary>
    /// Not read in this class; subclasses use it as a travel duration.
    /// </summary>
    [SerializeField, Inspector.Inspect, Space(10f)] protected float timeToTarget = 0.3f;
    [SerializeField, Inspector.Inspect] protected float projectileSpeed = 10f;
    /// <summary>
    /// The fraction of the remaining turn applied each frame by Slerp. 0.7 closes 70% of the angle
    /// per frame, and 1 snaps straight to the target.
    /// </summary>
    [SerializeField, Inspector.Inspect, Range(0, 1)] protected float homingSensitivity = 0.7f;

    [SerializeField] private bool useRandomMovement = false;
    [SerializeField, Inspector.Inspect("UseRandomMovement")] private float randomTime = 0.3f;
    /// <summary>
    /// Half-ranges for the jitter on x and y; z uses 0 to this value.
    /// </summary>
    [SerializeField, Inspector.Inspect("UseRandomMovement")] private Vector3 moveRdmValue = new Vector3(.03f, .03f, .03f);
    
    public bool UseRandomMovement() { return this.useRandomMovement; }

    #endregion

    #region Protected fields

    protected Transform targetTransform;
    /// <summary>
    /// The Killable on the target or its nearest parent. When it is null, damage comes only from
    /// trigger contacts.
    /// </summary>
    protected Killable lockedTarget;
    protected Vector3 firstPathPosition;

    protected bool canMove;
    protected bool useFirstPath;

    protected int damages = 1;

    /// <summary>
    /// Supplied by the caller. Subclasses read it for tween time scales, while Move uses
    /// TimeManager's DeltaTime.
    /// </summary>
    protected Func<float> currentTimeScale;
    protected Vector3 relativePos;
    protected Quaternion lookRotation;
    protected float timerRandom;
    protected float xRdmValue;
    protected float yRdmValue;
    protected float zRdmValue;

    protected Transform cachedTransform;

    #endregion
    #region Events and Delegates

    /// <summary>
    /// The only end-of-life signal. The projectile's own Destroy raises it but leaves the
    /// GameObject alive.
    /// </summary>
    public event ProjectileEventHandler OnProjectileDestroy;

    #endregion
    #region Public Methods

    /// <summary>
    /// A null target returns before any field is set and StartMoving is never called, so the
    /// projectile stays idle.
    /// </summary>
    public void Init(int damages, Transform target, Func<float> currentTimeScale)
    {
        if (target == null)
        {
            return;
        }
        this.currentTimeScale = currentTimeScale;
        this.damages = damages;

        targetTransform = target;

        // Falls back to a parent Killable, so a target can be a child part of the damageable
        // object.
        lockedTarget = targetTransform.gameObject.GetComponent<Killable>();
        if (lockedTarget == null)
        {
            lockedTarget = targetTransform.gameObject.GetComponentInParent<Killable>();
        }

        StartMoving();
    }

    public void Init(int damages, Transform target, Vector3 firstPathPosition, Func<float> currentTimeScale)
    {
        this.firstPathPosition = firstPathPosition;
        // Set before delegating, so it stays true even if the target turns out to be null.
        useFirstPath = true;

        Init(damages, target, currentTimeScale);
    }

    #endregion
    #region Unity Methods

    protected void OnDestroy()
    {
        // Stops launch coroutines, such as MissileProjectile's Fire, when the object is destroyed.
        StopAllCoroutines();
    }

    protected virtual void Move()
    {
        if (!canMove)
        {
            return;
        }
        // If the target disappears mid-flight, the projectile ends without hitting anything.
        if (targetTransform == null)
        {
            Destroy();
            return;
        }

        // MoveTowards never overshoots. At speed 10 with a delta of 0.02, each step covers at most
        // 0.2 units.
        cachedTransform.position = Vector3.MoveTowards(cachedTransform.position, targetTransform.position,
            Manager<Managers.TimeManager>.Instance.DeltaTime * projectileSpeed);

	    if (useRandomMovement)
	    {
	    	timerRandom += Manager<Managers.TimeManager>.Instance.DeltaTime;
			// New offsets are rolled every randomTime seconds and reused every frame until then.
			if (timerRandom >= randomTime)
			{
				timerRandom = 0f;
				xRdmValue = UnityEngine.Random.Range(-moveRdmValue.x, moveRdmValue.x);
				yRdmValue = UnityEngine.Random.Range(-moveRdmValue.y, moveRdmValue.y);
				// z is never negative, so the jitter only adds along the target's forward axis.
				zRdmValue = UnityEngine.Random.Range(0f, moveRdmValue.z);
			}

			// The offsets are applied in the target transform's axes, not the projectile's own.
			transform.Translate(xRdmValue, yRdmValue, zRdmValue, targetTransform);
	    }

	    relativePos = targetTransform.position - cachedTransform.position;
        // Skipped at zero distance, where LookRotation has no direction to face.
        if (relativePos != Vector3.zero)
        {
            lookRotation = Quaternion.LookRotation(relativePos);
            cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, lookRotation, homingSensitivity);
        }

        float distance = Vector3.Distance(targetTransform.position, cachedTransform.position);
        // Hit is decided by distance, not collision: anything within 0.1 units counts.
        if (distance <= 0.1f)
        {
            if (lockedTarget != null)
            {
                // Damage is applied at the Killable's own position, not at the projectile.
                lockedTarget.Hit(damages, lockedTarget.transform.position);
            }
            else
            {
                // The overload with an argument is Unity's Object.Destroy, which removes the
                // target object itself.
                Destroy(targetTransform.gameObject);
            }
            Destroy();
        }
    }

    protected void Update()
    {
        Move();
    }

    #endregion
    #region Inner Methods

    /// <summary>
    /// Ends the projectile without destroying the GameObject; subscribers to OnProjectileDestroy
    /// decide what happens to it.
    /// </summary>
    protected void Destroy()
    {
        StopAllCoroutines();
        if (OnProjectileDestroy != null)
        {
            OnProjectileDestroy(this);
        }
    }

    #endregion

    #region Event Handlers

    private void Awake()
    {
        // Cached once so Move and the subclasses avoid repeated transform lookups.
        cachedTransform = transform;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Trigger hits count only when Init found no Killable; a Killable target is hit solely by
        // distance in Move.
        if (lockedTarget == null)
        {
            Enemy enemy = other.GetComponentInParent<Enemy>();
            if (enemy != null)
            {
	            enemy.Hit(damages, other.transform.position);
				// Destroys the tracked target object as well as hitting the enemy touched.
				Destroy(targetTransform.gameObject);
                Destroy();
            }
            else
            {
                Base hitBase = other.GetComponentInParent<Base>();
	            // A Base is damaged only when it belongs to the enemy; other bases let the
	            // projectile pass through.
	            if (hitBase && hitBase.IsEnemyBase)
	            {
		            hitBase.Hit(damages, other.transform.position);

		            Destroy(targetTransform.gameObject);
		            Destroy();
	            }
            }
        }
    }

    #endregion

    #endregion
}
