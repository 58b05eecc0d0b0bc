/*
 * Drives a boss enemy that turns to face the camera, fires pooled projectiles at the player on a
 * random interval, and reacts to hit and death events from its parent Base. Start hooks it to the
 * Base and to GameplayManager events, and OnDestroy unhooks them. SpawnWait waits 5 seconds, then
 * lets Update run Attacking and starts Taunt, which opens and closes attack windows. Die and the
 * game-over handler both set isDead, which stops shooting and hit reactions.
 */
using System.Collections;
using HeroVisionCore.Engine.Manager;
using UnityEngine;

public class Megatron : MonoBehaviour
{
	[HideInInspector]
	public static readonly int hitAnimation = Animator.StringToHash("Megatron_Hit");

	[HideInInspector]
	public static readonly int DefeatAnimation = Animator.StringToHash("Megatron_Defeat");
    [SerializeField]
    private Animator megatronAnimator;
    [SerializeField]
    private Collider collider;
    [SerializeField]
    private float fireRateMin;
	[SerializeField]
	private float fireRateMax;
	[SerializeField]
	private float hitDamage;

	[SerializeField]
	private Audio.AudioItem shotSound;

    [SerializeField]
    private Transform missilePosition;
    [SerializeField]
    private GameObjectRef laserMissile;

    private Transform viewCamera;
	private bool isHit = false;
	private bool isDead = false;
	private bool isSpawned = false;
	private bool canAttack = false;
	private Transform target;
	private float attackTimer;
	private float fireRate;
    
    public void ShowCollider(bool value)
    {
        collider.enabled = value;
    }

	private void Start()
	{
		StartCoroutine(WaitPortail());
		viewCamera = ZapparManager.Instance.GetMonoCamera.transform;
		canAttack = false;
		GetComponentInParent<Base>().OnHit += Hit;
		GetComponentInParent<Base>().OnDied += Die;
		StartCoroutine(SpawnWait());
		// Start draws the first shot interval; Attacking draws a new one after every shot.
		fireRate = Random.Range(fireRateMin, fireRateMax);
		GameplayManager.Instance.OnStopSpawnEnemies += Stop;
		GameplayManager.Instance.OnGameOver += StopAttack;
		// The projectile pool is prepared only when a prefab is assigned and a pooler exists.
		if (laserMissile.Object != null && ObjectPooler.Instance != null)
		{
			ObjectPooler.Instance.SetPoolObject(laserMissile, 1, true);
		}
	}

	private void OnDestroy()
	{
		Base parentBase = GetComponentInParent<Base>();
		if (parentBase != null)
		{
			parentBase.OnHit -= Hit;
			parentBase.OnDied -= Die;
		}
		if (GameplayManager.Instance != null)
		{
			GameplayManager.Instance.OnStopSpawnEnemies -= Stop;
			GameplayManager.Instance.OnGameOver -= StopAttack;
		}
	}

	private void StopAttack()
	{
		isDead = true;
	}

	public void PlayTalkingAnimation()
	{
	}

	private IEnumerator WaitPortail()
	{
		yield return Yielders.WaitForSeconds(0.5f);
	}

	private void Die(object baseObject)
	{
		isDead = true;
		if (GameplayManager.Instance != null)
		{
			GameplayManager.Instance.OnStopSpawnEnemies -= Stop;
		}
		// With this handler removed, Stop no longer runs while the defeat animation plays.
		StartCoroutine(WaitDie());
	}

	private IEnumerator WaitDie()
	{
		megatronAnimator.Play(DefeatAnimation);
		// The defeat clip gets 3.6 seconds before the model is hidden. Destroy(this) removes only
		// this component, not the GameObject, and so triggers OnDestroy.
		yield return Yielders.WaitForSeconds(3.6f);
        GetComponentInParent<Base>().HideModel();
        Destroy(this);
	}

	private IEnumerator Taunt()
	{
		// Attacks stay off for the first 10 seconds. After that the loop alternates a 5-second
		// pause with a 7 to 15 second attack window until the Base reports death. The earliest
		// shot comes about 1 + 4 + 10 + 5 = 20 seconds after Start, plus one fire interval.
		yield return Yielders.WaitForSeconds(10f);
		Base megatronBase = GetComponentInParent<Base>();
		while (!megatronBase.IsDeath)
		{
			canAttack = false;
			yield return Yielders.WaitForSeconds(5f);
			canAttack = true;
			yield return Yielders.WaitForSeconds(Random.Range(7f, 15f));
		}
	}

	private IEnumerator SpawnWait()
	{
		yield return Yielders.WaitForSeconds(1f);
		PlayTalkingAnimation();
		yield return Yielders.WaitForSeconds(4f);
		isSpawned = true;
		StartCoroutine(Taunt());
	}

	private void Hit()
	{
		if (!isDead)
		{
			// Every hit re-enables the collider, while isHit allows the hit animation only once
			// per 2-second WaitHit window.
			collider.enabled = true;
			if (!isHit)
			{
				isHit = true;
				megatronAnimator.Play(hitAnimation);
				StartCoroutine(WaitHit());
			}
		}
	}

	private IEnumerator WaitHit()
	{
		yield return Yielders.WaitForSeconds(2f);
		isHit = false;
	}

	private void Stop()
	{
		GameplayManager.Instance.OnStopSpawnEnemies -= Stop;
		// GetComponentInChildren also searches this GameObject, so the first collider found here
		// or below is the one switched off.
		GetComponentInChildren<Collider>().enabled = false;
	}

	private void LateUpdate()
	{
		if (viewCamera != null)
		{
			base.transform.LookAt(viewCamera.position);
			// LookAt points the local forward axis at the camera, and the 180-degree turn about Y
			// makes the opposite side face it.
			base.transform.Rotate(0f, 180f, 0f);
		}
	}

	private void Update()
	{
		if (isSpawned)
		{
			Attacking();
		}
	}

	private void Attacking()
	{
		if (!isDead && canAttack)
		{
			attackTimer += Time.deltaTime;
			// With fireRate 3.2, the shot fires on the first frame where the summed frame times
			// reach 3.2. The timer then resets and a new interval is drawn.
			if (attackTimer >= fireRate)
			{
				attackTimer = 0f;
				fireRate = Random.Range(fireRateMin, fireRateMax);
				FireProjectile(GameplayManager.Instance.Player.transform);
			}
		}
	}

	private void FireProjectileInstantiate()
	{
        GameObject projectileGameObject = ObjectPooler.Instance.GetItem(laserMissile);
        projectileGameObject.transform.SetParent(missilePosition);
        projectileGameObject.transform.localPosition = Vector3.zero;
        projectileGameObject.transform.localRotation = Quaternion.identity;
        projectileGameObject.transform.localScale = Vector3.one;
        // hitDamage is truncated to int, so 12.9 becomes 12. The projectile gets a callback that
        // reads the time scale when called, not a fixed value.
        projectileGameObject.GetComponent<Projectile>().Init((int)hitDamage, target, () => Manager<Managers.TimeManager>.Instance.TimeScale);
        EnemyManager.Instance.ProjectileLaunched(projectileGameObject.GetComponent<Projectile> (), true);
    }

	private void FireProjectile(Transform target)
	{
		this.target = target;
        if (shotSound != null)
        {
            Audio.AudioManager.Play(shotSound);
        }
        FireProjectileInstantiate();
	}
}
