using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// When invoked, instantiates the actor that is a spawner.
    /// The actor prefab is instanced at the location and rotation of this GameObject.
    /// </summary>
    [Descriptor(Name = "Spawn Actor")]
    [AddComponentMenu("")]
    [AdvancedInspector]
    class SpawnAction : LogicAction
    {
        [Inspect, SerializeField]
        LogicReference target;
        [Inspect, SerializeField]
        Vector3 position;
        [Inspect, SerializeField]
        Vector3 rotation;

        /// <summary>
        /// Returns true when the actor is not a spawn actor, so the sequence is not held up.
        /// Otherwise it returns true only once an instance exists.
        /// </summary>
        public override bool Play()
        {
            var actor = Actor as SpawnActor;
            if (actor == null)
            {
                return true;
            }

            // If the actor template has not yet been spawn, but the prefab is specified
            if (actor.Instance == null && actor.Template != null)
            {
                // This runs only when there is no instance yet, so repeated plays reuse the first
                // spawned object.
                actor.Instance = GameObject.Instantiate(actor.Template);
                GameObject other = target;
                if (other != null)
                {
                    // With a target, position and rotation are offsets from the target. For
                    // example, a target at (2,0,5) with position (0,1,0) places the instance at
                    // (2,1,5).
                    actor.Instance.transform.position = new Vector3(other.transform.position.x + position.x,
                                                                    other.transform.position.y + position.y,
                                                                    other.transform.position.z + position.z);
                    actor.Instance.transform.eulerAngles = new Vector3(other.transform.eulerAngles.x + rotation.x,
                                                                       other.transform.eulerAngles.y + rotation.y,
                                                                       other.transform.eulerAngles.z + rotation.z);
                }
                else
                {
                    // Without a target, the fields are used as world position and Euler angles.
                    actor.Instance.transform.position = position;
                    actor.Instance.transform.eulerAngles = rotation;
                }
            }

            return actor.Instance != null;
        }
    }
}
