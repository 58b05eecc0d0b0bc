/*
 * Power-up settings asset, created from the HeroCore/PowerUp/Config menu and loaded by HeroCore to
 * build PowerUpModule. It holds the serialized template and group arrays and a spawn check
 * interval. The getters hand out the arrays themselves typed as IEnumerable, not copies.
 */
using System.Collections.Generic;
using Torrotor.Framework.Diagnostics;
using UnityEngine;

namespace HeroVisionCore.Engine.PowerUp
{
    [CreateAssetMenu(fileName = "PowerUpConfig", menuName = "HeroCore/PowerUp/Config")]
    internal sealed class PowerUpConfig : ScriptableObject
    {
        [SerializeField]
        PowerUpTemplate[] database;
        [SerializeField]
        PowerUpGroup[] powerUpGroups;
        [SerializeField]
        float spawnCheckInterval;

        public IEnumerable<PowerUpTemplate> Database
        {
            get
            {
                return database;
            }
        }

        public float SpawnCheckInterval
        {
            get
            {
                return spawnCheckInterval;
            }
        }

        public IEnumerable<PowerUpGroup> PowerUpGroups
        {
          get
            {
              return powerUpGroups;
            }
          }
        }
}
