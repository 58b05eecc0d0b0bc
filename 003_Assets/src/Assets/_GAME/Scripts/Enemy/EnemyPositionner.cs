/*
 * Returns a spawn position from EnemyManager each time Position is read.
 */
using HeroVisionCore.Engine.Enemy;
using HeroVisionCore.Engine.Manager;
using UnityEngine;

namespace Gameplay
{
    public class EnemyPositionner : Positionner
    {
        public override Vector3 Position => AbstractScopedManager<EnemyManager>.Instance.SpawnPosition();
    }
}
