/*
 * Editor asset listing the enemy templates and waves that EnemyModule indexes by id when it is
 * constructed.
 */
using UnityEngine;

namespace HeroVisionCore.Engine.Enemy
{
    [CreateAssetMenu(fileName = "EnemyModuleConfig", menuName = "HeroCore/Enemy/Config")]
    public class EnemyModuleConfig : ScriptableObject
    {
        public EnemyTemplate[] Enemies { get { return enemies; } }
        public EnemyWave[] Wave { get { return wave; } }

        [SerializeField]
        private EnemyTemplate[] enemies;
        [SerializeField]
        private EnemyWave[] wave;
    }
}
