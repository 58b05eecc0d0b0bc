/*
 * Runs the life of one enemy. Once its BaseEnemy component raises Spawned, the enemy flies along
 * DOTween paths to waypoints around the closest base. At the end of each path it draws its next
 * action from a weighted table chosen for the current level: attack the base, fly to an attack
 * waypoint and shoot the player, idle, or move again. Update builds up a fire timer while an
 * attack is armed. Each shot launches a pooled projectile and starts a new move, so moves and
 * actions alternate in a loop. On death it stops all motion, plays the destroy animation, drops
 * pickups, updates achievements and endless-mode points, and then destroys the GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using HeroVisionCore.Engine.Enemy;
using HeroVisionCore.Engine.Manager;
using Inspector;
using Managers;
using UnityEngine;

public class Enemy : Killable
{
    /// <summary>
    /// Kinds of action DoNextAction can pick; each ProbabilityInfo entry pairs one of these with a
    /// weight.
    /// </summary>
    public enum ProbabilityType
    {
        ATTACK_BASE,
        ATTACK_PLAYER,
        WAIT_IDLE
    }

    private enum AttackType
    {
        NONE,
        PLAYER,
        BASE
    }
    
    private enum EnemyType
    {
        TYPE_FTUE, TYPE_1, TYPE_2, TYPE_3
    }

    /// <summary>
    /// In endless mode AfterDeath scores a kill from this: TYPE_1 gives 10, TYPE_2 gives 25, and
    /// any other type gives 50, including TYPE_FTUE and TYPE_3.
    /// </summary>
    [SerializeField] private EnemyType enemyType;
    [SerializeField] private Audio.AudioItem shotSound;
    [SerializeField] private Audio.AudioItem enemyHit;
    [SerializeField] private Audio.AudioItem enemyDestroyed;
    [Space(10), Header("Items spawn"), Space(5)]
    [SerializeField, Range(0, 1f)] private float chanceForAnItem = 0.5f;
    /// <summary>
    /// Range for the number of intermediate points on later moves: the ceiling of a random value
    /// between x and y, so (0, 3) yields 0 to 3 points.
    /// </summary>
    [SerializeField] private Vector2 erraticPoint = new Vector2(0, 3);
    /// <summary>
    /// Range of the sideways offset given to each intermediate point, used only when
    /// baseEnemy.EraticMovement is set.
    /// </summary>
    [SerializeField] private Vector2 erraticRadius = new Vector2(0, 0.2f);
    [SerializeField] private int attackPerWave = 3;
    /// <summary>
    /// Seconds WaitIdle pauses before DoNextAction draws again.
    /// </summary>
    [SerializeField] private float waitItemTime = 1f;
    
    /// <summary>
    /// Default action table; levels 8 and 9 use their own tables. Initialize picks one table once.
    /// DoNextAction reads the weights cumulatively, so any roll past their total falls through to
    /// MoveToBase.
    /// </summary>
    [SerializeField] private List<ProbabilityInfo> probabilityInfo;
    [SerializeField] private List<ProbabilityInfo> probabilityInfoLevel8;
    [SerializeField] private List<ProbabilityInfo> probabilityInfoLevel9;

    [SerializeField] private Transform missilePosition;
    [SerializeField] private GameObjectRef laserMissile;

    /// <summary>
    /// When set, a passing drop roll spawns both currency and energy instead of one of them.
    /// </summary>
    [SerializeField] private bool spawnBothItems;
    [SerializeField] private SpawnItem curencySpawn;
    [SerializeField] private SpawnItem energySpawn;

    /// <summary>
    /// Both warnings are hidden in Initialize; attackWarning2 is also hidden at the moment a player
    /// shot fires.
    /// </summary>
    [Space(10)] [SerializeField] private GameObject attackWarning1;
    [SerializeField] private GameObject attackWarning2;
    
    [Inspect, SerializeField] protected Animator animator;

    /// <summary>
    /// Hashed once so the animator.Play calls avoid string lookups.
    /// </summary>
    private readonly int animatorFire = Animator.StringToHash("Fire");
    private readonly int animatorBeingDestroyed = Animator.StringToHash("Being_Destroyed");
    private readonly int animatorBeingAttacked = Animator.StringToHash("Being_Attacked");
    
    /// <summary>
    /// Target of the armed attack; FireProjectileAnim sets it back to NONE after each launch.
    /// </summary>
    private AttackType attackType;
    /// <summary>
    /// Armed by AttackBase and AttackPlayerCallback, and cleared by Attacking once the timer is
    /// reached, so each arming gives at most one shot.
    /// </summary>
    private bool isAttacking;
    public bool isAllSpark;
    public bool isEnergon;

    /// <summary>
    /// Checked by Attacking and AttackPlayer and again in DoNextAction; DisableAi, EnableAi and
    /// FTUEEnemy change it.
    /// </summary>
    public bool canAttack = true;

    /// <summary>
    /// Grows only while an attack is armed and is compared against baseEnemy.FireRate.
    /// </summary>
    private float attackTimer;
    private int attackCounter;

    private Base targetBase;
    /// <summary>
    /// Holds the target between FireProjectile and the delayed coroutine that launches the
    /// projectile.
    /// </summary>
    private Transform target;
    private Enemy otherTarget;
    /// <summary>
    /// Last base waypoint chosen; it is left out of the next pick so that consecutive moves differ
    /// when the base has more than one waypoint.
    /// </summary>
    private Waypoint currentTargetWaypoint;
    /// <summary>
    /// Invoked from Destroy before the GameObject is destroyed; FTUEEnemy subscribes to it.
    /// </summary>
    public System.Action onDestroyed;

    private BaseEnemy baseEnemy;

    /// <summary>
    /// Update does nothing until Spawned is raised, and Destroy clears this flag again.
    /// </summary>
    private bool isSpawned;
    
    private Renderer enemyRenderer;
    private MaterialPropertyBlock propBlock;
    /// <summary>
    /// Current movement sequence: Die kills it and PauseTween pauses or resumes it.
    /// </summary>
    private Sequence moveSequence;

    private List<ProbabilityInfo> levelProbabilty;
    
    /// <summary>
    /// A fresh copy of dropPos for each drop. Every spawned item removes the offset it used, so up
    /// to nine items land at different offsets.
    /// </summary>
    private List<Vector3> randomDropPos;
    /// <summary>
    /// Local offsets around the enemy used as landing spots for dropped items.
    /// </summary>
    private Vector3[] dropPos = new[]
    {
        Vector3.zero,
        new Vector3(0.3f,0,0),
        new Vector3(-0.3f,0,0),
        new Vector3(-0.17f,0.15f,0.2f),
        new Vector3(0.17f,0.15f,0.2f),
        new Vector3(-0.17f,-0.15f,0.2f),
        new Vector3(0.17f,-0.15f,0.2f),
        new Vector3(0,0.2f,0),
        new Vector3(0,-0.2f,0)
    };

    /// <summary>
    /// Kept so OnDestroy can stop a pending idle wait.
    /// </summary>
    private Coroutine waitIdleCoroutine;

    public bool IsAllSpark
    {
        get { return isAllSpark; }
        set { isAllSpark = value; }
    }

    public bool IsEnergon
    {
        get { return isEnergon; }
        set { isEnergon = value; }
    }

    /// <summary>
    /// The animation and sound run only while isDeath is still false after base.Hit has run, so a
    /// killing hit gets no hit feedback.
    /// </summary>
    public override void Hit(int damage, Vector3 impactPosition)
    {
        base.Hit(damage, impactPosition);

        if (!isDeath && animator != null)
        {
            animator.Play(animatorBeingAttacked);
        }
        if (!isDeath && enemyHit != null)
        {
            Audio.AudioManager.Play(enemyHit);
        }
    }

    /// <summary>
    /// Hides the warnings, pre-pools 15 missiles and attaches a BaseEnemy. It subscribes to
    /// Spawned, which starts all movement, and registers with EnemyManager. Finally it caches the
    /// render state, scales health by difficulty and picks the action table.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        if (attackWarning1 != null) attackWarning1.SetActive(false);
        if (attackWarning2 != null) attackWarning2.SetActive(false);
        
        isSpawned = false;
        if (laserMissile.Object != null && AbstractScopedManager<ObjectPooler>.Instance != null)
        {
            AbstractScopedManager<ObjectPooler>.Instance.SetPoolObject(laserMissile, 15);
        }
        baseEnemy = gameObject.AddComponent<BaseEnemy>();
        baseEnemy = GetComponent<BaseEnemy>();

        // The handler unsubscribes itself, so it runs only once.
        baseEnemy.Spawned += BaseEnemyOnSpawned;
        if (AbstractScopedManager<EnemyManager>.Instance != null)
        {
            AbstractScopedManager<EnemyManager>.Instance.EnemySpawned(this);
        }

        enemyRenderer = GetComponentInChildren<Renderer>();
        propBlock = new MaterialPropertyBlock();

        if (Manager<GameManager>.Instance.GetDifficulty == GameManager.Difficulty.HARD)
        {
            this.SetHealth(healthPointsTotal * 2);
        }
        else if (Manager<GameManager>.Instance.GetDifficulty == GameManager.Difficulty.MEDIUM)
        {
            // MEDIUM multiplies health by 1.5 and truncates, so 15 becomes 22; HARD doubles it.
            this.SetHealth((int)(healthPointsTotal * 1.5));
        }
        
        if (Manager<GameManager>.Instance.CurrentLevel == 8)
        {
            levelProbabilty = probabilityInfoLevel8;
        }
        else if (Manager<GameManager>.Instance.CurrentLevel == 9)
        {
            levelProbabilty = probabilityInfoLevel9;
        }
        else
        {
            levelProbabilty = probabilityInfo;
        }
    }

    /// <summary>
    /// Without an animator, AfterDeath runs in the same frame; otherwise it runs after a 0.6 s
    /// wait.
    /// </summary>
    private IEnumerator DieAnim()
    {
        if (animator != null)
        {
            animator.Play(animatorBeingDestroyed);
            yield return Yielders.WaitForSeconds(0.6f);
        }

        AfterDeath();
    }

    /// <summary>
    /// Destroy must stay last because it destroys the GameObject and releases baseEnemy. If several
    /// achievements complete on one kill, NewAchievement keeps the last one assigned.
    /// </summary>
    private void AfterDeath()
    {
        SpawnItems();
        
        if (Manager<GameManager>.Instance.IsEndlessMode)
        {
            if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[17].AddProgression())
            {
                Manager<AchievementManager>.Instance.NewAchievement = 17;
            }

            if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[18].AddProgression())
            {
                Manager<AchievementManager>.Instance.NewAchievement = 18;
            }
            
            if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[19].AddProgression())
            {
                Manager<AchievementManager>.Instance.NewAchievement = 19;
            }
        }
        else
        {
            AbstractScopedManager<EnemyManager>.Instance.addEnemyKill();

            if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[6].AddProgression())
            {
                Manager<AchievementManager>.Instance.NewAchievement = 6;
            }

            if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[7].AddProgression())
            {
                Manager<AchievementManager>.Instance.NewAchievement = 7;
            }
            
            // Achievements 3 to 5 progress only while achievement 5's progression is below this
            // level's kill count.
            if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[5].Progression <
                AbstractScopedManager<EnemyManager>.Instance.EnemysKillThisLevel)
            {
                if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[3].AddProgression())
                {
                    Manager<AchievementManager>.Instance.NewAchievement = 3;
                }

                if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[4].AddProgression())
                {
                    Manager<AchievementManager>.Instance.NewAchievement = 4;
                }

                if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[5].AddProgression())
                {
                    Manager<AchievementManager>.Instance.NewAchievement = 5;
                }
            }
        }

        if (Manager<GameManager>.Instance.IsEndlessMode)
        {
            int pointToAdd;

            if (enemyType == EnemyType.TYPE_1)
            {
                pointToAdd = 10;
            }
            else if(enemyType == EnemyType.TYPE_2)
            {
                pointToAdd = 25;
            }
            else
            {
                pointToAdd = 50;
            }

            // Example: TYPE_2 on MEDIUM gives 25 × 1.5 = 37.5, truncated to 37; TYPE_3 on HARD
            // gives 100.
            if (Manager<GameManager>.Instance.GetDifficulty == GameManager.Difficulty.HARD)
            {
                pointToAdd *= 2;
            }
            else if (Manager<GameManager>.Instance.GetDifficulty == GameManager.Difficulty.MEDIUM)
            {
                pointToAdd = (int) (pointToAdd * 1.5f);
            }
            AbstractScopedManager<GameplayManager>.Instance.AddPoints(pointToAdd);
        }
        
        Destroy();
    }

    /// <summary>
    /// Kill(false) stops the path without completing it, so its trailing DoNextAction never runs.
    /// StopAllCoroutines cancels a pending shot or idle wait, and it comes before the death
    /// coroutine starts so that coroutine survives.
    /// </summary>
    protected override void Die()
    {
        base.Die();

        if (enemyDestroyed != null)
        {
            Audio.AudioManager.Play(enemyDestroyed);
        }

        AbstractScopedManager<EnemyManager>.Instance.RemoveUnlockedTarget(lockInfo);
        AbstractScopedManager<EnemyManager>.Instance.EnemyDestroyed(this);

        Destroy(GetComponent<LockInfo>());

        if (moveSequence != null)
        {
            moveSequence.Kill(false);
        }

        StopAllCoroutines();
        StartCoroutine(DieAnim());
    }

    protected override void DeathExplosion()
    {
        if (deathFX != null)
        {
            // The death effect spawns at a quarter of its scale.
            GameObject spawned = deathFX.Spawn(gameObject);
            spawned.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
        }
    }

    /// <summary>
    /// The effect is placed at the enemy's position, not at impactPosition.
    /// </summary>
    protected override void ShowHitFX(Vector3 impactPosition)
    {
        if (hitFX == null) return;

        var spawned = hitFX.Spawn(gameObject);
        spawned.transform.position = cachedTransform.position;
    }

    public void DisableAi()
    {
        canAttack = false;
    }
    
    /// <summary>
    /// Setting the timer to FireRate means the next armed attack fires on its first Update instead
    /// of waiting again.
    /// </summary>
    public void EnableAi()
    {
        canAttack = true;
        attackTimer = baseEnemy.FireRate;
    }

    /// <summary>
    /// Does nothing when no sequence is stored.
    /// </summary>
    public void PauseTween(bool isPaused)
    {
        if (moveSequence != null)
        {
            if (isPaused)
            {
                moveSequence.Pause();
            }
            else
            {
                moveSequence.Play();
            }
        }
    }

    /// <summary>
    /// Takes the health total from BaseEnemy.HitPoint, starts the first move toward the closest
    /// base, and makes the health bar face the camera.
    /// </summary>
    private void BaseEnemyOnSpawned()
    {
        baseEnemy.Spawned -= BaseEnemyOnSpawned;

        isSpawned = true;
        healthPointsTotal = (int) baseEnemy.HitPoint;

        targetBase = Manager<BaseManager>.Instance.GetClosest(cachedTransform.position);
        MoveToBase(true);
        
        healthBar.SetLookAtTarget(ZapparManager.Instance.GetMonoCamera.transform);
    }

    private void Update()
    {
        if (isSpawned)
        {
            Attacking();
        }
    }

    /// <summary>
    /// Stops the idle wait and any other coroutines and drops references to the base, the other
    /// target and baseEnemy.
    /// </summary>
    private void OnDestroy()
    {
        if (waitIdleCoroutine != null)
        {
            StopCoroutine(waitIdleCoroutine);
            waitIdleCoroutine = null;
        }
        StopAllCoroutines();

        baseEnemy = null;
        targetBase = null;
        otherTarget = null;
    }

    /// <summary>
    /// onDestroyed fires first, then BaseEnemy is told of the kill. Unity's Destroy(gameObject) is
    /// deferred, so the code after it still runs this frame.
    /// </summary>
    private void Destroy()
    {
        onDestroyed?.Invoke();
        
        isSpawned = false;
        baseEnemy.DispatchKilled();
        Destroy(gameObject);
        
        baseEnemy = null;
    }

    /// <summary>
    /// When the base is invisible, the enemy moves off instead of firing. A player shot hides the
    /// warning and switches the shader from charging to firing. Either shot later calls MoveToBase
    /// from the fire coroutine, which keeps the loop going.
    /// </summary>
    private void Attacking()
    {
        if (!isAttacking || !canAttack) return;

        attackTimer += Time.deltaTime;
        if (attackTimer >= baseEnemy.FireRate)
        {
            switch (attackType)
            {
                case AttackType.BASE:
                    if (targetBase.IsInvisible)
                    {
                        MoveToBase(false);
                    }
                    else
                    {
                        FireProjectile(targetBase.transform);
                    }
                    break;
                case AttackType.PLAYER:
                    if (attackWarning2.activeSelf)
                    {
                        attackWarning2.SetActive(false);
                    }

                    enemyRenderer.GetPropertyBlock(propBlock);
                    propBlock.SetFloat(AbstractScopedManager<EnemyManager>.Instance.PropertyBlockIsCharging, 0);
                    propBlock.SetFloat(AbstractScopedManager<EnemyManager>.Instance.PropertyBlockIsFiring, 1);
                    enemyRenderer.SetPropertyBlock(propBlock);

                    FireProjectile(AbstractScopedManager<GameplayManager>.Instance.Player.transform);
                    break;
                default:
                    isAttacking = false;
                    break;
            }
            
            isAttacking = false;
        }
    }

    /// <summary>
    /// false marks the approach (charging 1, firing 1); true sets firing to 0 and leaves charging
    /// as it was until Attacking changes it at fire time.
    /// </summary>
    private void WarningAttack(bool willShot)
    {
        enemyRenderer.GetPropertyBlock(propBlock);
        if (!willShot)
        {
            propBlock.SetFloat(AbstractScopedManager<EnemyManager>.Instance.PropertyBlockIsCharging, 1);
            propBlock.SetFloat(AbstractScopedManager<EnemyManager>.Instance.PropertyBlockIsFiring, 1);
        }
        else
        {
            propBlock.SetFloat(AbstractScopedManager<EnemyManager>.Instance.PropertyBlockIsFiring, 0);
        }
        enemyRenderer.SetPropertyBlock(propBlock);
    }

    /// <summary>
    /// Refreshes targetBase to the base closest to the enemy before picking one of its attack
    /// waypoints at random.
    /// </summary>
    private Waypoint GetRandomAttackWaypoint()
    {
        targetBase = Manager<BaseManager>.Instance.GetClosest(cachedTransform.position);
        return targetBase.AttackWaypoints[Random.Range(0, targetBase.AttackWaypoints.Count)];
    }

    /// <summary>
    /// The path's duration is the distance divided by Speed times TimeManager's DeltaTime. The
    /// enemy faces the player along the way, and the attack is armed only when the path ends.
    /// </summary>
    private void AttackPlayer()
    {
        if (!canAttack) return;
        
        WarningAttack(false);
        var waypoint = GetRandomAttackWaypoint();
        Vector3 waypointPosition = waypoint.RandomizedPosition;
        float distance = (cachedTransform.position - waypointPosition).magnitude;

        moveSequence = DOTween.Sequence();
        TweenerCore<Vector3, Path, PathOptions> pathTween = cachedTransform.DOPath(new[] {waypointPosition},
            distance / (baseEnemy.Speed * Manager<TimeManager>.Instance.DeltaTime), PathType.CatmullRom, PathMode.Full3D)
            .SetLookAt(AbstractScopedManager<GameplayManager>.Instance.Player.transform)
            .OnUpdate(OnPathUpdate);

        moveSequence.Append(pathTween);
        moveSequence.AppendCallback(AttackPlayerCallback);
    }

    /// <summary>
    /// Clearing moveSequence keeps PauseTween away from the finished sequence.
    /// </summary>
    private void AttackPlayerCallback()
    {
        WarningAttack(true);
        
        moveSequence = null;
        
        attackType = AttackType.PLAYER;
        isAttacking = true;
    }

    private void AttackBase()
    {
        attackType = AttackType.BASE;
        isAttacking = true;
    }

    /// <summary>
    /// The missile is parented to missilePosition with its local transform reset. Its time scale is
    /// passed as a lambda, so later changes reach it. The launch report reads attackType before it
    /// resets to NONE, so these two steps must keep their order.
    /// </summary>
    private IEnumerator FireProjectileAnim()
    {
        if (animator != null)
        {
            animator.Play(animatorFire);
            yield return Yielders.WaitForSeconds(0.8f);
        }
        
        if (shotSound != null)
        {
            Audio.AudioManager.Play(shotSound);
        }
        
        GameObject spawnedMissile = AbstractScopedManager<ObjectPooler>.Instance.GetItem(laserMissile);
        spawnedMissile.transform.SetParent(missilePosition);
        spawnedMissile.transform.localPosition = Vector3.zero;
        spawnedMissile.transform.localRotation = Quaternion.identity;
        spawnedMissile.transform.localScale = Vector3.one;
        spawnedMissile.GetComponent<Projectile>().Init((int) baseEnemy.HitDamage, this.target, () => Manager<TimeManager>.Instance.TimeScale);
        AbstractScopedManager<EnemyManager>.Instance.ProjectileLaunched(spawnedMissile.GetComponent<Projectile>(), attackType == AttackType.PLAYER);
        
        attackType = AttackType.NONE;
        MoveToBase();
    }

    private void FireProjectile(Transform target)
    {
        // Stored in a field because the coroutine reads it after the fire delay.
        this.target = target;

        StartCoroutine(FireProjectileAnim());
    }

    /// <summary>
    /// Returns without moving when the closest base or a waypoint is missing. A first move routes
    /// through EnemyManager's MidPoint before it reaches the waypoint.
    /// </summary>
    private void MoveToBase(bool isFirstMove = false)
    {
        targetBase = Manager<BaseManager>.Instance.GetClosest(cachedTransform.position);

        Waypoint targetWaypoint = GetRandomBaseWaypoint();
        List<Vector3> pathPoints = new List<Vector3>();

        if (targetWaypoint == null) return;

        if (isFirstMove)
        {
            bool isMidPoint = false;
            // The dot product uses the base's position from the world origin. TopPoint is added
            // when that direction is more than about 60° from the head's forward and the head
            // pitch is between 0 and 25; eulerAngles.x lies in 0 to 360, so values near 360 fail.
            if (Vector3.Dot(targetBase.transform.position.normalized,
                AbstractScopedManager<VRUIManager>.Instance.HeadTransform.forward) < 0.5f)
            {
                isMidPoint = AbstractScopedManager<VRUIManager>.Instance.HeadTransform.eulerAngles.x <= 25;
            }

            if (isMidPoint)
            {
                pathPoints.Add(AbstractScopedManager<EnemyManager>.Instance.MidPoint.RandomizedPosition);
                pathPoints.Add(AbstractScopedManager<EnemyManager>.Instance.TopPoint.RandomizedPosition);
                pathPoints.Add(targetWaypoint.RandomizedPosition);
            }
            else
            {
                pathPoints.Add(AbstractScopedManager<EnemyManager>.Instance.MidPoint.RandomizedPosition);
                pathPoints.Add(targetWaypoint.RandomizedPosition);
            }
        }
        else
        {
            Vector3 waypointPosition = targetWaypoint.RandomizedPosition;

            Vector3 direction = (waypointPosition - cachedTransform.position).normalized;
            float distance = (waypointPosition - cachedTransform.position).magnitude;

            // The count i is computed once. The points are spaced evenly on the straight line:
            // with i = 2 and a distance of 3, they sit 1 and 2 units along. Each point is pushed
            // by spread along the cross product of the two positions, turned by a random angle
            // about the line. That cross product is zero when both positions line up with the
            // origin, and then there is no offset.
            for (int i = Mathf.CeilToInt(Random.Range(erraticPoint.x, erraticPoint.y)), j = 0; j < i; j++)
            {
                float spread = baseEnemy.EraticMovement ? Random.Range(erraticRadius.x, erraticRadius.y) : 0;
                Vector3 pos = cachedTransform.position + (j + 1) * (distance / (i + 1)) * direction;
                Quaternion rot = Quaternion.AngleAxis(Random.Range(0, 360), direction);
                Vector3 randPos = pos + rot * Vector3.Cross(cachedTransform.position, waypointPosition).normalized * spread;

                pathPoints.Add(randPos);
            }

            pathPoints.Add(waypointPosition);
        }

        // Sums straight-line segment lengths from the current position through every point. The
        // duration is that total divided by Speed times DeltaTime, multiplied by 2.5 on the first
        // move and by 2 on later moves.
        float totalDistance = (cachedTransform.position - pathPoints.ElementAt(0)).magnitude;
        for (int i = 0; i < pathPoints.Count - 1; i++)
        {
            totalDistance += (pathPoints.ElementAt(i + 1) - pathPoints.ElementAt(i)).magnitude;
        }

        float duration = isFirstMove ? 2.5f : 2f;
        moveSequence = DOTween.Sequence();
        TweenerCore<Vector3, Path, PathOptions> pathTween = cachedTransform.DOPath(pathPoints.ToArray(),
                totalDistance / (baseEnemy.Speed * Manager<TimeManager>.Instance.DeltaTime) * duration,
                PathType.CatmullRom, PathMode.Full3D)
            .SetLookAt(targetBase.transform)
            .OnUpdate(OnPathUpdate);
        moveSequence.Append(pathTween);
        moveSequence.AppendCallback(DoNextAction);
    }

    private void StartWaitIdle()
    {
        waitIdleCoroutine = StartCoroutine(WaitIdle());
    }

    /// <summary>
    /// The handle is cleared before DoNextAction so a new idle wait can store its own.
    /// </summary>
    private IEnumerator WaitIdle()
    {
        yield return Yielders.WaitForSeconds(waitItemTime);
        waitIdleCoroutine = null;
        DoNextAction();
    }

    /// <summary>
    /// Walks the weights cumulatively. With ATTACK_BASE 0.5, ATTACK_PLAYER 0.3 and WAIT_IDLE 0.2, a
    /// roll of 0.65 falls in [0.5, 0.8) and picks ATTACK_PLAYER. Each break, and any roll at or
    /// above the total (the roll can equal 1), falls through to MoveToBase.
    /// </summary>
    private void DoNextAction()
    {
        float probabilityValue = Random.Range(0f, 1f);
        float currentProbability = 0;
        float nextProbability = 0;

        for (int i = 0; i < levelProbabilty.Count; i++)
        {
            nextProbability = currentProbability + levelProbabilty[i].probability;
            if (probabilityValue >= currentProbability && probabilityValue < nextProbability)
            {
                if (levelProbabilty[i].type == ProbabilityType.ATTACK_BASE)
                {
                    if (targetBase == null)
                    {
                        break;
                    }

                    if (targetBase.IsDeath)
                    {
                        break;
                    }

                    if (!targetBase.EnemyCanAttack || targetBase.IsInvisible)
                    {
                        // A base that can't be attacked or is invisible gets an even chance of a
                        // new move or an idle wait.
                        if (Random.Range(0f, 100f) < 50f)
                        {
                            MoveToBase(false);
                        }
                        else
                        {
                            StartWaitIdle();
                        }
                    }
                    else
                    {
                        AttackBase();
                    }
                }
                else if (levelProbabilty[i].type == ProbabilityType.WAIT_IDLE)
                {
                    StartWaitIdle();
                }
                else if (levelProbabilty[i].type == ProbabilityType.ATTACK_PLAYER)
                {
                    if (!AbstractScopedManager<EnemyManager>.Instance.CanAttackPlayer || !canAttack)
                    {
                        break;
                    }

                    AttackPlayer();
                }

                return;
            }

            currentProbability += levelProbabilty[i].probability;
        }

        MoveToBase();
    }
    
    /// <summary>
    /// Copies the list so that removing the previous waypoint leaves the base's own list unchanged.
    /// A previous waypoint from another base matches nothing, so nothing is removed.
    /// </summary>
    private Waypoint GetRandomBaseWaypoint()
    {
        if (targetBase == null)
        {
            targetBase = Manager<BaseManager>.Instance.GetClosest(cachedTransform.position);
        }

        if (targetBase == null) return null;
        
        List<Waypoint> waypoints = new List<Waypoint>(targetBase.Waypoints);
        if (currentTargetWaypoint != null)
        {
            waypoints.Remove(currentTargetWaypoint);
        }
        currentTargetWaypoint = waypoints[Random.Range(0, waypoints.Count)];
        return currentTargetWaypoint;
    }

    /// <summary>
    /// Keeps only the yaw, so SetLookAt never tilts or rolls the enemy.
    /// </summary>
    private void OnPathUpdate()
    {
        cachedTransform.localRotation = Quaternion.Euler(0, cachedTransform.localRotation.eulerAngles.y, 0);
    }

    /// <summary>
    /// On a passing roll without spawnBothItems, an Energon enemy drops energy. Other enemies drop
    /// coins when randType is 0 or isAllSpark is set, and energy otherwise. On a failed roll,
    /// AllSpark and Energon enemies still drop their own item without the bonus.
    /// </summary>
    private void SpawnItems()
    {
        randomDropPos = new List<Vector3>(dropPos);
        float random = Random.Range(0f, 1f);
        if (random <= chanceForAnItem)
        {
            if (spawnBothItems)
            {
                SpawnCoins();
                SpawnEnergy();
            }
            else
            {
                int randType = Random.Range(0, 2);
                if (!isEnergon)
                {
                    if (randType == 0 || isAllSpark)
                    {
                        SpawnCoins();
                    }
                    else
                    {
                        SpawnEnergy();
                    }
                }
                else
                {
                    SpawnEnergy();
                }
                
            }
        }
        else
        {
            if (isAllSpark)
            {
                SpawnObject(curencySpawn, false);
            }

            if (IsEnergon)
            {
                SpawnObject(energySpawn, false);
            }
        }
    }
    
    /// <summary>
    /// The item is counted as collected (2 with the bonus, 1 without) only when it matches the
    /// enemy's flag. Random.Range's maximum is exclusive for ints, so the +1 includes max: with min
    /// 1 and max 3 the bonus gives 2, 4 or 6 items. Each item starts at the enemy and flies to its
    /// own drop offset.
    /// </summary>
    private void SpawnObject(SpawnItem item, bool bonus)
    {
        if (item == curencySpawn && isAllSpark)
        {
            if (bonus)
            {
                AbstractScopedManager<GameplayManager>.Instance.AddItemCollected(2);
            }
            else
            {
                AbstractScopedManager<GameplayManager>.Instance.AddItemCollected(1);
            }
        }
        else if(item == energySpawn && isEnergon)
        {
            if (bonus)
            {
                AbstractScopedManager<GameplayManager>.Instance.AddItemCollected(2);
            }
            else
            {
                AbstractScopedManager<GameplayManager>.Instance.AddItemCollected(1);
            }
        }
        int nbItem = Random.Range(item.min, item.max + 1);
        if (bonus)
        {
            nbItem *= 2;
        }
        for (int i = 0; i < nbItem; i++)
        {
            int randInd = Random.Range(0, randomDropPos.Count);
            
            if (AbstractScopedManager<ItemsSpawnManager>.Instance == null)
            {
                new ItemsSpawnManager();
            }
            
            GameObject spawned = AbstractScopedManager<ItemsSpawnManager>.Instance.SpawnItem(item.type);
            spawned.transform.position = cachedTransform.position;
            spawned.GetComponent<AutoCollectItem>().Init(cachedTransform.position + randomDropPos[randInd]);
            randomDropPos.RemoveAt(randInd);
        }
    }

    private void SpawnCoins()
    {
        SpawnObject(curencySpawn, IsAllSpark);
    }

    private void SpawnEnergy()
    {
        SpawnObject(energySpawn, IsEnergon);
    }
}
