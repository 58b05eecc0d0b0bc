/*
 * Keeps the tutorial enemy from attacking and flags GameplayManager when the player locks onto it
 * and when it is destroyed.
 */
using HeroVisionCore.Engine.Manager;
using UnityEngine;

public class FTUEEnemy : MonoBehaviour
{
    private void Start()
    {
        Enemy ai = GetComponent<Enemy>();
        ai.canAttack = false;
        ai.GetComponent<LockInfo>().onLocked += () => AbstractScopedManager<GameplayManager>.Instance.hasLockedOntoFTUEEnemy = true;
        ai.onDestroyed += () => AbstractScopedManager<GameplayManager>.Instance.hasDestroyedFTUEEnemy = true;
    }
}
