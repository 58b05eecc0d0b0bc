/*
 * A projectile variant whose shot at the player is tweened rather than steered. When the locked
 * target is a Player, StartMoving tweens its position and facing to a point just in front of the
 * mono camera over timeToPlayer, and hits the player when the move completes. For any other target
 * it only enables the base homing Move. For player shots, Move just keeps both tweens' time scales
 * matched to the supplied callback.
 */
using DG.Tweening;
using UnityEngine;

public class LaserProjectile : Projectile
{
    #region Private Fields

    private Tweener moveTweener;
    private Tweener lookAtTweener;
    private bool isMovingTarget;
    private bool isPlayerTarget;

    #endregion

    [SerializeField]
    private float timeToPlayer = 4;

    protected override void StartMoving()
    {
        Vector3 targetPosition = targetTransform.position;
        var adaptedTimeToTarget = timeToTarget;
        // Detaching makes the projectile move in world space, independent of whatever it was
        // parented to.
        cachedTransform.SetParent(null);
        
        if (lockedTarget is Player)
        {
            isPlayerTarget = true;
            adaptedTimeToTarget = timeToPlayer;
            
            var position = ZapparManager.Instance.GetMonoCamera.transform.position;
            
            var rotation = ZapparManager.Instance.GetMonoCamera.transform.rotation;
            
            // A point 0.1 units ahead of the camera along the camera's own facing.
            var forwardOffset = Vector3.forward * 0.1f;
            
            targetPosition =  position + (rotation * forwardOffset);

            moveTweener = cachedTransform.DOMove(targetPosition, adaptedTimeToTarget).SetEase(Ease.InQuad).OnComplete(AtPlayerDestination);
            lookAtTweener = cachedTransform.DOLookAt(targetPosition, adaptedTimeToTarget, AxisConstraint.None, null);
        }

        // Set for every target. For non-player targets this is the only setup, and movement comes
        // from the base Move at projectileSpeed.
        canMove = true;
    }

    protected override void Move()
    {
        if (!canMove)
        {
            return;
        }
        if (isPlayerTarget)
        {

            if (moveTweener != null)
                moveTweener.timeScale = currentTimeScale();
            if (lookAtTweener != null)
                lookAtTweener.timeScale = currentTimeScale();

            // Returns before base.Move, so player shots are never steered by the homing code.
            return;
        }
        base.Move();
    }

    private void AtPlayerDestination()
    {
        lockedTarget.Hit(damages, transform);
         // Calls the projectile's own Destroy, which only stops coroutines and raises
         // OnProjectileDestroy.
         Destroy();
    }

    private void OnEnable()
    {
        // Clears the flags so a re-enabled projectile stays still until StartMoving runs again.
        canMove = false;
        isPlayerTarget = false;
    }
}
