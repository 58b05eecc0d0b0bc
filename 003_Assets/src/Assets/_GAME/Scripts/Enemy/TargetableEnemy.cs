/*
 * Enemy target whose Done override does nothing when called.
 */
using HeroVisionCore.Engine.Targetable;

public class TargetableEnemy : TargetableObject
{
    protected override void Done()
    {
    }
}
