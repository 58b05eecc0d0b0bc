/*
 * Turns cursor hover events into target locks for the player's weapon. Once GameManager exists,
 * WaitInit subscribes to VRUIManager's cursor-in and cursor-out events. A hovered LockInfo becomes
 * the tracked target, and TrackingTarget, driven by Update, locks it after the cursor stays on it
 * for trackingTime seconds while the hand can target. Locks build up in lockedTarget up to
 * PlayerManager's MaxTargets, and Update also runs a countdown for a voice quote.
 */
using DG.Tweening;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.Targetable;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Targeting : AbstractScopedManager<Targeting>
{
    /// <summary>
    /// True when at least one locked target is tagged; for example, three locks with one tagged
    /// gives true, and LockOnTarget then tracks nothing new.
    /// </summary>
    public bool HaveTaggedEnemies
    {
        get { return lockedTarget.FindAll(target => target.isTagged).Count > 0; }
    }

    /// <summary>
    /// Returns the live list rather than a copy, so a caller that edits it changes which targets
    /// this class treats as locked.
    /// </summary>
    public List<LockInfo> AllLockedEnemy
    {
        get { return lockedTarget; }
    }

    [SerializeField]
    private Reticle reticle;

    /// <summary>
    /// Seconds the cursor must stay on one target before TrackingTarget locks it.
    /// </summary>
    [SerializeField]
    private float trackingTime;

    [SerializeField]
    private Audio.AudioItem lockSound;

    private HandMapTargetListener handMap;
    private LockInfo trackedTarget;
    /// <summary>
    /// Seconds spent on the current tracked target; it is reset on cursor-out and after each lock,
    /// but not when the tracked target changes.
    /// </summary>
    private float trackTimer;
    private List<LockInfo> lockedTarget;
    private Collider pendingTarget;
    private float timerPlayFridayDestroy;
    private Audio.AudioItem friday_DetroyX;

    public void EmptyLockedTarget()
    {
        // The list is only created in Start, so a call made before Start has nothing to clear.
        if (lockedTarget != null)
        {
            lockedTarget.Clear();
        }
    }

    /// <summary>
    /// Arms the quote countdown with value seconds and stores the clip to play when the countdown
    /// ends.
    /// </summary>
    public void TimerPlayFridayDestroy(float value, Audio.AudioItem friday)
    {
        timerPlayFridayDestroy = value;
        friday_DetroyX = friday;
    }

    /// <summary>
    ///為了切換武器重置目標
    /// </summary>
    public void HasShoot()
    {
        reticle.FullCharge = false;
    }

    void Start()
    {
        lockedTarget = new List<LockInfo>();
        StartCoroutine(WaitInit());
    }

    /// <summary>
    /// 等到GameManager初始化才能確認實體武器
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitInit()
    {
        // Polls once per frame until GameManager exists, then subscribes to the cursor events.
        while (Manager<GameManager>.Instance == null)
        {
            yield return null;
        }

        // handMap comes from this same GameObject and is read by Update and TrackingTarget.
        handMap = gameObject.GetComponent<HandMapTargetListener>();

        VRUIManager.Instance.CursorIn += OnCursorOnTarget;
        VRUIManager.Instance.CursorOut += OnCursorOffTarget;
    }

    private void OnCursorOffTarget(BaseTargetableObject target)
    {
        // Leaving a target throws away partial progress, so the cursor must stay the full
        // trackingTime again.
        pendingTarget = null;
        trackedTarget = null;
        trackTimer = 0f;
    }

    private void OnCursorOnTarget(BaseTargetableObject target, RaycastHit raycastHit)
    {
        if(!AbstractScopedManager<GameplayManager>.Instance.CanLockOn())
        {
            return;
        }

        LockOnTarget(raycastHit.collider);
    }

    /// <summary>
    /// A null collider only clears tracking. A collider under an unlocked LockInfo becomes the
    /// tracked target when it differs from the current one, no lock is tagged and fewer than
    /// MaxTargets are locked; for example, with MaxTargets 3 and three locks, nothing new is
    /// tracked.
    /// </summary>
    private void LockOnTarget(Collider collider)
    {
        if (collider != null)
        {
            lockable = collider.GetComponentInParent<LockInfo>();

            if (lockable != null && !lockable.IsLocked)
            {
                if (trackedTarget == null || trackedTarget != lockable)
                {
                    if (!HaveTaggedEnemies && AllLockedEnemy.Count < Manager<PlayerManager>.Instance.MaxTargets)
                    {
                        trackedTarget = lockable;
                        reticle.AddTarget();

                        // GameplayManager is notified each time a collider under a Megatron
                        // becomes the tracked target.
                        megatron = collider.GetComponentInParent<Megatron>();
                        if (megatron != null)
                        {
							AbstractScopedManager<GameplayManager>.Instance.MegatronFirstTimeTarget();
                        }

                        // If the quote countdown is still running when a portal of an enemy base
                        // is targeted, the quote plays now and the timer is zeroed, so TimerVoice
                        // does not play it a second time.
                        if (!Manager<GameManager>.Instance.IsSimulationMode && collider.GetComponentInParent<Base>() != null && collider.GetComponentInParent<Base>().IsEnemyBase && timerPlayFridayDestroy > 0f && collider.GetComponentInParent<PortalPoint>() != null)
                        {
                            timerPlayFridayDestroy = 0f;

                            if (friday_DetroyX != null)
                            {
                                StartCoroutine(AbstractScopedManager<GameplayManager>.Instance.PlayQuote(friday_DetroyX, (string)AbstractScopedManager<GameplayManager>.Instance.destroyEnemyShip, VoicePriority.Highest));
                            }
                        }
                    }
                }

                lockable = null;
            }
        }
        else if (trackedTarget != null)
        {
            ResetTracking();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (VRUIManager.Instance != null)
        {
            VRUIManager.Instance.CursorIn -= OnCursorOnTarget;
            VRUIManager.Instance.CursorOut -= OnCursorOffTarget;
        }
    }

    private LockInfo lockable;
    private Megatron megatron;
    private float timePercent;

    void Update()
    {
        if (AbstractScopedManager<GameplayManager>.Instance.CanLockOn())
        {
            TrackingTarget();
        }

        TimerVoice();

        if (pendingTarget && !handMap.IsHandActive)
        {
            LockOnTarget(pendingTarget);
            pendingTarget = null;
        }
    }

    private void TimerVoice()
    {
        // The countdown pauses while locking is not allowed and in simulation mode.
        if(timerPlayFridayDestroy > 0f && AbstractScopedManager<GameplayManager>.Instance.CanLockOn() && !Manager<GameManager>.Instance.IsSimulationMode)
        {
            timerPlayFridayDestroy -= Time.deltaTime;

            if(timerPlayFridayDestroy <= 0f)
            {
                timerPlayFridayDestroy = 0f;

                if (friday_DetroyX != null)
                {
                    StartCoroutine(AbstractScopedManager<GameplayManager>.Instance.PlayQuote(friday_DetroyX, (string)AbstractScopedManager<GameplayManager>.Instance.destroyEnemyShip, VoicePriority.Highest));
                }
            }
        }
    }

    /// <summary>
    /// 每個瞄準的物件保持瞄準一段時間後鎖定
    /// </summary>
    void TrackingTarget()
    {
        if (trackedTarget == null || trackedTarget.IsLocked || !handMap.CanTarget())
        {
            return;
        }

        // For example, with trackingTime 1 at about 0.016 seconds per frame, the lock happens
        // after roughly 63 frames; timePercent is the elapsed fraction and is set to 1 on lock.
        trackTimer += Time.deltaTime;
        timePercent = (trackTimer / trackingTime);

        if (trackTimer >= trackingTime)
        {
            timePercent = 1f;

            if (trackedTarget != null)
            {
                LockTarget(trackedTarget);
            }

            // After the lock, IsLocked makes the early return above skip this target until another
            // one is tracked.
            trackTimer = 0f;
        }
    }

    public System.Collections.Generic.List<LockInfo> LockedEnemyNotTag { get { return lockedTarget.FindAll(target => !target.isTagged); } }

    void LockTarget(LockInfo target)
    {
        // The IsLocked check stops a target from being added to lockedTarget twice.
        if (!target.IsLocked)
        {
            if(lockSound != null)
            {
                Audio.AudioManager.Play(lockSound, transform.position);
            }
            target.SetLocked();
            lockedTarget.Add(target);
        }
    }

    public void UnlockTarget(LockInfo target)
    {
        // The lock marker is hidden even if the target is not in the list, and the reticle resets
        // once no locks remain.
        target.HideTargetLocked();

        if (lockedTarget.Contains(target))
        {
            lockedTarget.Remove(target);
        }

        if (lockedTarget.Count == 0)
        {
            reticle.ResetTarget();
        }
    }

    public void ResetTarget()
    {
        reticle.ResetTarget();
    }

    void ResetTracking()
    {
        trackTimer = 0f;
        trackedTarget = null;
    }

    protected override void Initialize() { }
}
