/*
 * Holds one way of reaching a GameObject, chosen by type: through an actor's Instance, a
 * GUID-based GameObjectReference, or a direct object. The conversion to GameObject reads only the
 * field that matches type. It returns null for an unassigned actor or an unlisted type.
 */
using System;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Contains the reference information for a GameObject or LogicActor.
    /// </summary>
    [Serializable]
    public class LogicReference
    {
        public ReferenceType type;
        public GameObject gameObject;
        public GameObjectReference gameObjectReference;
        public LogicActor actor;

        public static implicit operator GameObject(LogicReference reference)
        {
            if (reference.type == ReferenceType.Actor)
            {
                if (reference.actor == null)
                {
                    return null;
                }
                else
                {
                    return reference.actor.Instance;
                }
            }
            else if (reference.type == ReferenceType.Reference)
            {
                return reference.gameObjectReference;
            }
            else if (reference.type == ReferenceType.GameObject)
            {
                return reference.gameObject;
            }
            else
            {
                return null;
            }
        }
    }
}
