/*
 * Wraps a serialized GameObject as a logic actor; Instance reads and writes the public instance
 * field, so both routes share one value.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Represents a GameObject as a Logic Actor.
    /// </summary>
    [AdvancedInspector]
    [AddComponentMenu("")]
    public class GameObjectActor : LogicActor
    {
        [SerializeField]
        public GameObject instance;

        [Inspect]
        public override GameObject Instance
        {
            get
            {
                return instance;
            }
            set
            {
                instance = value;
            }
        }
    }
}
