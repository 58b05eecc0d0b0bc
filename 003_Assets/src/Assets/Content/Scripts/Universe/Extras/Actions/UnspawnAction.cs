using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// When invoked, destroys the instance spawned by the actor.
    /// </summary>
    [Descriptor(Name = "Unspawn Actor")]
    [AddComponentMenu("")]
    [AdvancedInspector]
    public class UnspawnAction : LogicAction
    {
        /// <summary>
        /// Always reports success, even when the actor is not a spawn actor and nothing is
        /// destroyed.
        /// </summary>
        public override bool Play()
        {
            var actor = Actor as SpawnActor;
            if (actor != null)
            {
                actor.Unspawn();
            }

            return true;
        }
    }
}
