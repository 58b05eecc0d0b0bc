/*
 * Gives the assigned portal transform's world position as the spawn position.
 */
using HeroVisionCore.Engine.Enemy;
using UnityEngine;

public class EnemyPortalPositionner : Positionner
{
    public Transform portalTransform;
    public override Vector3 Position => portalTransform.position;
}
