/*
 * Enemy component whose stats are read live from its level asset; it raises Spawned on Init and
 * Killed when DispatchKilled is called.
 */
using System;
using UnityEngine;

namespace HeroVisionCore.Engine.Enemy
{
    public class BaseEnemy : MonoBehaviour
    {
        public event Action Spawned;
        public event Action Killed;

        public float HitPoint { get { return enemyTemplateLevel.HitPoint; } }
        public float Speed { get { return enemyTemplateLevel.Speed; } }
        public bool EraticMovement { get { return enemyTemplateLevel.EraticMovement; } }
        public float FireRate { get { return enemyTemplateLevel.FireRate; } }
        public float HitDamage { get { return enemyTemplateLevel.HitDamage; } }
        public int RewardPoint { get { return enemyTemplateLevel.RewardPoint; } }

        private EnemyTemplateLevel enemyTemplateLevel;

        public void Init(EnemyTemplateLevel levelInfo)
        {
            // The level is set before Spawned fires so handlers can read the stats; before Init
            // the stat getters have no level to read.
            enemyTemplateLevel = levelInfo;
            if (Spawned != null)
                Spawned();
        }

        public void DispatchKilled()
        {
            if (Killed != null)
                Killed();
        }

    }
}
