/*
 * Stores its target as a GameObjectReference. Reading Instance looks the object up by GUID, and
 * writing it records the object's ID, name and loaded scene.
 */
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Represents a GameObject as a Logic Actor.
    /// </summary>
    [AddComponentMenu("")]
    [AdvancedInspector]
    public class GameObjectReferenceActor : LogicActor
    {
        [SerializeField, Inspect]
        GameObjectReference instance;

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
