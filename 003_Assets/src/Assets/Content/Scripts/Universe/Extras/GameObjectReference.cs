using System;
using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Reference to a GameObject through its unique identifier.
    /// </summary>
    /// <remarks>
    /// This class defines a variant type of LogicReference.
    /// Objects of this class are given an unique identifier and while the other type keep a reference of the Object on the editor time.
    /// This allows objects to keep a reference between scene.
    /// This means that an object can keep a link with another and while load for this class, this gameobject will be present.
    /// An object only have reference with object from the same scene.
    /// </remarks>
    [Serializable]
    [AdvancedInspector]
    public class GameObjectReference
    {
        public string name;

        /// <summary>
        /// Stored as raw bytes. Any length other than 16, including the default empty array, reads
        /// back as Guid.Empty.
        /// </summary>
        [SerializeField]
        byte[] id = new byte[0];

        public Guid ID
        {
            get
            {
                if (id.Length != 16)
                {
                    return Guid.Empty;
                }
                return new Guid(id);
            }
            set
            {
                id = value.ToByteArray();
            }
        }

        public string characterID = string.Empty;
        public string scene = string.Empty;

        /// <summary>
        /// Resolved through the ObjectID lookup, so it yields null when no active object carries
        /// this ID.
        /// </summary>
        public static implicit operator GameObject(GameObjectReference reference)
        {
            return ObjectID.GetObject(reference.ID);
        }

        /// <summary>
        /// A null object gives Guid.Empty with an empty name and scene. Otherwise the scene is the
        /// level loaded when the conversion runs.
        /// </summary>
        public static implicit operator GameObjectReference(GameObject gameObject)
        {
            GameObjectReference reference = new GameObjectReference();
            if( gameObject != null)
            {
                reference.ID = ObjectID.GetID(gameObject);
                reference.name = gameObject.name;
                reference.scene = Application.loadedLevelName;
            }
            else
            {
                reference.ID = Guid.Empty;
                reference.name = string.Empty;
                reference.scene = string.Empty;
            }
            return reference;
        }
    }
}
