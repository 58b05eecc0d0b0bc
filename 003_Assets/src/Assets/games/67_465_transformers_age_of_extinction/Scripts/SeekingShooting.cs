/*
 * Fires a volley at one random target each time the timing base class calls Firing, choosing
 * uniformly among enemies and active enemy points. It fires nothing when a manager is missing or
 * both lists are empty.
 */
using UnityEngine;

public class SeekingShooting : TimingShooting
{
    #region Private methods

    /// <summary>
    /// Spawn the missiles randomly.
    /// </summary>
    protected override void Firing()
    {
        if (EnemyManager.Instance == null || Manager<BaseManager>.Instance == null)
        {
            return;
        }

        if (EnemyManager.Instance.Enemies.Count <= 0 && Manager<BaseManager>.Instance.ActiveEnemyPoints.Count <= 0)
        {
            return;
        }

        // Index over both lists: with 2 enemies and 3 points, Random.Range(0, 5) gives 0 to 4, and
        // 3 maps to point 3 - 2 = 1.
        var index = Random.Range(0, EnemyManager.Instance.Enemies.Count + Manager<BaseManager>.Instance.ActiveEnemyPoints.Count);

        this.Animators.Play(Hand.attackAnimation);
        FiredSeekingMissiles(index < EnemyManager.Instance.Enemies.Count ? EnemyManager.Instance.Enemies[index].transform : Manager<BaseManager>.Instance.ActiveEnemyPoints[index - EnemyManager.Instance.Enemies.Count].transform);
    }

    private void FiredSeekingMissiles(Transform target)
    {
        var currentIndex = 0;

        // Fires MaxTargets missiles at the same target, cycling start points: with 3 points the
        // missiles use 0, 1, 2, 0, and so on; with none, the index stays 0.
        for (var i = 0; i < Manager<PlayerManager>.Instance.MaxTargets; i++)
        {
            FireProjectile(Manager<PlayerManager>.Instance.PlayerMissileDamages, target, currentIndex);
            currentIndex = currentIndex + 1 >= PathStartPoint.Length ? 0 : currentIndex + 1;
        }
    }

    #endregion
}
