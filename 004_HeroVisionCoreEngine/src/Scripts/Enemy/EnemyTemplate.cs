/*
 * Enemy definition asset pairing an EnemyId with per-level stat assets and a Positionner;
 * EnemyModule looks it up by its id.
 */
using UnityEngine;
using Torrotor.Framework.AssetBundle;

namespace HeroVisionCore.Engine.Enemy
{
    [CreateAssetMenu(fileName = "Enemy", menuName = "HeroCore/Enemy/Enemy template")]
    public class EnemyTemplate : ScriptableObject
    {
        public EnemyId EnemyId { get { return enemyId; } }
        public EnemyTemplateLevel[] Levels { get { return levels; } }
        public Positionner Positionner { get { return positionner; } }

        [SerializeField]
        private EnemyId enemyId;
        [SerializeField]
        private EnemyTemplateLevel[] levels;
        [SerializeField]
        private Positionner positionner;
    }
}
