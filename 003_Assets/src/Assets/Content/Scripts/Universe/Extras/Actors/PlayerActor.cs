/*
 * Gives "Player" as the default name but resolves to no GameObject: the getter always returns null
 * and the setter discards its value.
 */
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Represents the Player as a Logic Actor.
    /// </summary>
    [AddComponentMenu("")]
    public class PlayerActor : LogicActor
    {
        public PlayerActor()
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "Player";
            }
        }

        public override GameObject Instance
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
    }
}
