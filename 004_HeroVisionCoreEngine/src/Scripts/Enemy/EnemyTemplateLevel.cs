/*
 * Stat asset for one enemy level, read live by BaseEnemy, with methods that raise hit points,
 * damage and speed in place on the asset.
 */
using UnityEngine;
using Torrotor.Framework.AssetBundle;

namespace HeroVisionCore.Engine.Enemy
{
    [CreateAssetMenu(fileName = "EnemyTemplateLevel", menuName = "HeroCore/Enemy/Enemy template level")]
    public class EnemyTemplateLevel : ScriptableObject
    {
        internal AssetPath Prefab { get { return prefab; } }
        public float HitPoint { get { return hitPoint; } }
        public float Speed { get { return speed; } }
        public bool EraticMovement { get { return eraticMovement; } }
        public float FireRate { get { return fireRate; } }
        public float HitDamage { get { return hitDamage; } }
        public int RewardPoint { get { return rewardPoint; } }
        
        public void AddHitPoint(int value)
        {
            // Changes stay on the shared asset, so every enemy using this level sees the new value
            // through BaseEnemy's getters.
            hitPoint = hitPoint + value;
        }

        public void AddHitDamage(int value)
        {
            hitDamage = hitDamage + value;
        }

        public void AddSpeed(bool isIncrease)
        {
            if (!isIncrease)
                return;

            // Speed is truncated to an int and stepped from 25 to 50 and from 50 to 60; any other
            // value, and a false argument, leave it unchanged. Example: 25.7 truncates to 25 and
            // becomes 50.
            switch ((int)speed)
            {
                case 25:
                    {
                        speed = 50;
                        break;
                    }
                case 50:
                    {
                        speed = 60;
                        break;
                    }
            }
        }

        [SerializeField]
        private AssetPath prefab;
        [SerializeField]
        private float hitPoint;
        [SerializeField]
        private float speed;
        [SerializeField]
        private bool eraticMovement;
        [SerializeField]
        private float fireRate;
        [SerializeField]
        private float hitDamage;
        [SerializeField]
        private int rewardPoint;
    }
}
