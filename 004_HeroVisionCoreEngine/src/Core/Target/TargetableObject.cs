/*
 * Empty abstract subclass of the dwell-timer base; concrete subclasses still supply Done.
 */
using UnityEngine;

namespace HeroVisionCore.Engine.Targetable
{
    public abstract class TargetableObject : BaseTargetableObject
    {
    }
}
