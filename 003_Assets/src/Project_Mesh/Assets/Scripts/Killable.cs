/*
 * Base for objects that take damage. Awake caches the transform and calls Initialize, which by
 * default calls Reset to fill health. Hit subtracts damage and calls Die once, raising Died, when
 * health reaches zero or below; otherwise it spawns the hit effect. It also refreshes the optional
 * health bar and, if the target survives, releases its targeting lock. Heal clamps health into
 * range, and subclasses can override the effect and death hooks.
 */
using HeroVisionCore.Engine;
using HeroVisionCore.Engine.Manager;
using System;
using UnityEngine;
using ManagerGame = Manager<GameManager>;
public abstract class Killable : MonoBehaviour
{
	[Space(10)]
	[Header("Health")]
	[Space(5)]
	[Inspector.Inspect(Priority = 0)]
	[SerializeField]
	protected int healthPointsTotal = 10;

	[Inspector.Inspect(Priority = 1)]
	[SerializeField] private bool useHealthBar = true;

	[Inspector.Inspect("IsUsingHealthBar", Priority = 2)]
	[SerializeField]
	protected HealthBar healthBar;

	[Inspector.Inspect("IsUsingHealthBar", Priority = 2)]
	[SerializeField]
	protected bool displayWhenFullHealth = true;

	[Space(10)]
	[Header("FX")]
	[Space(5)]
	[Inspector.Inspect(Priority = 3)]
	[SerializeField]
	protected FX.FXDefinition deathFX;
	
	[Inspector.Inspect(Priority = 4)]
	[SerializeField]
	protected FX.FXDefinition hitFX;

    [Inspector.Inspect(Priority = 5)]
    [SerializeField]
    protected FX.FXDefinition healFX;

	[Space(10)]
	[Header("Lock Info")]
	[Inspector.Inspect(Priority = 6)]
	[SerializeField]
	protected LockInfo lockInfo;

	/// <summary>
	/// Toggled by ShowCollider and re-enabled after a surviving hit.
	/// </summary>
	[SerializeField] private Collider collider;
	
	public event Action Died;

	/// <summary>
	/// Can go below zero on a killing hit; Heal clamps it back into 0 to total.
	/// </summary>
	private int healthPoints;

	protected bool isDeath = false;

	protected Transform cachedTransform;

    public void ShowCollider(bool value)
    {
        if (collider != null)
        {
            collider.enabled = value;
        }
    }

	public LockInfo GetLockInfo()
	{
		return lockInfo;
	}
	
	public bool IsDeath
	{
		get { return isDeath; }
	}
	
	public int HealthPoints
	{
		get { return healthPoints; }
	}

	public int TotalHealhPoints
	{
		get { return healthPointsTotal; }
	}

	public float HealthPercent 
	{
		// Cast before dividing, so 3 of 10 gives 0.3 instead of integer 0.
		get { return (float) healthPoints / healthPointsTotal; }
	}

	public bool IsUsingHealthBar()
	{
		return useHealthBar;
	}

	/// <summary>
	/// Sets enemy max health point
	/// </summary>
	public void SetHealth(int value)
	{
		// Sets both maximum and current health, so the object ends up at full health.
		healthPointsTotal = value;
		healthPoints = value;
	}

	public virtual void Hit(int damage, Transform impactTransform)
	{
		Hit(damage, impactTransform.position);
	}

	public virtual void Hit(int damage, Vector3 impactPosition)
	{
		// The isDeath guard means Die runs only on the first hit that takes health to zero or
		// below; later hits change nothing.
		if (isDeath)
			return;

		healthPoints -= damage;

		if (healthPoints <= 0)
		{
			isDeath = true;
			Die();
		}
		else
		{
			ShowHitFX(impactPosition);
		}

		if (useHealthBar && healthBar != null)
		{
			healthBar.Refresh(HealthPercent);

            // A hit shows the bar even when Reset hid it at full health.
            if (!healthBar.GetComponent<Canvas>().enabled) 
            {
                healthBar.GetComponent<Canvas>().enabled = true;
            }
		}

		if (lockInfo != null)
		{
			// Only a surviving target gets untagged and unlocked from the Targeting manager, and
			// regains its collider.
			if (HealthPercent > 0)
			{
				lockInfo.isTagged = false;
				AbstractScopedManager<Targeting>.Instance.UnlockTarget(lockInfo);

				if(!isDeath && collider != null)
				{
					collider.enabled = true;
				}
			}
		}
	}

	public virtual void Heal(int healValue, Vector3 healPosition)
	{
		Heal(healValue);
		ShowHealFX(healPosition);
	}

	public virtual void Heal(int healValue)
	{
		// Health stays between 0 and total: 8 + 5 with a total of 10 gives 10.
		healthPoints = UnityEngine.Mathf.Clamp(healthPoints + healValue, 0, healthPointsTotal);
		
		if(useHealthBar && healthBar != null)
		{
			healthBar.Refresh(HealthPercent);
		}
	}

	public void Reset()
	{
		isDeath = false;
		healthPoints = healthPointsTotal;

		gameObject.SetActive(true);
		
		if(useHealthBar && healthBar != null)
		{
			// Right after refilling, HealthPercent is 1, so the bar appears only if
			// displayWhenFullHealth is set.
			if(displayWhenFullHealth || HealthPercent < 1)
			{
                if (!healthBar.GetComponent<Canvas>().enabled)
                {
                    healthBar.GetComponent<Canvas>().enabled = true;
                }
                healthBar.Refresh(HealthPercent);
                // Called with the same value twice, which sets the bar to the current health.
                healthBar.PlayHealthBarAnimAfterHit(HealthPercent, HealthPercent);
            }
			else
			{
				healthBar.GetComponent<Canvas>().enabled = false;
			}
		}
	}

	protected virtual void Initialize()
	{
		Reset();
	}
	
	protected virtual void DeathExplosion()
	{
		if(deathFX == null)
			return;

		GameObject fx = deathFX.Spawn(gameObject);
		fx.transform.position = transform.position;
	}

	protected virtual void ShowHitFX(Vector3 position)
	{
		if(hitFX == null)
			return;
		
		GameObject fx = hitFX.Spawn(gameObject);
		fx.transform.position = position;
	}

    protected virtual void ShowHealFX(Vector3 position)
    {
        if (healFX == null)
        {
            return;
        }

        GameObject fx = healFX.Spawn(gameObject);
        fx.transform.position = position;
    }

    protected virtual void Die()
	{
		DeathExplosion();

		// Subscribers hear about the death only after the death effect has spawned.
		if (Died != null)
			Died();
	}

	protected void ShowHealthBar(bool isVisible)
	{
		if(useHealthBar && healthBar != null)
		{
			healthBar.gameObject.SetActive(isVisible);
		}
	}

	private void Awake()
	{
		cachedTransform = transform;
		Initialize();
	}
}
