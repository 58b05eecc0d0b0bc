/*
 * Resolves to the GameObject this actor component sits on and gives "Self" as the default name;
 * setting Instance has no effect.
 */
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Represents the Component's GameObject as a Logic Actor.
    /// </summary>
    [AddComponentMenu("")]
    public class SelfActor : LogicActor
    {
        public SelfActor()
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "Self";
            }
        }

        public override GameObject Instance
        {
            get
            {
                return gameObject;
            }
            set
            {
            }
        }
    }
}
