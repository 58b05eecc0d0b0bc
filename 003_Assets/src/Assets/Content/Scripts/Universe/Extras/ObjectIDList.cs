/*
 * Maps GUIDs to GameObjects through an ObjectID entry stored in each object's Metadata under TAG.
 * GetID reads an object's GUID from that metadata, and GetObject resolves a GUID back to an
 * object. In play mode GetObject uses a static dictionary that Refresh rebuilds whenever a lookup
 * misses; in the editor it scans every loaded GameObject on each call. Objects with no valid ID
 * are left out of both paths.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// List and keeps all object with ID.
    /// </summary>
    /// <remarks>
    /// This class retrieves all object in a scene that have an ID and keeps a record of it.
    /// </remarks>
    [System.Serializable]
    public class ObjectID : ScriptableObject
    {
        /// <summary>
        /// Key under which the ObjectID entry is stored in an object's Metadata data.
        /// </summary>
        public const string TAG = "ObjectID";

        [SerializeField]
        byte[] id = new byte[0];

        public System.Guid ID
        {
            get
            {
                // A Guid needs exactly 16 bytes, so the initial empty array, or any other length,
                // reads as Guid.Empty.
                if (id.Length != 16)
                {
                    return System.Guid.Empty;
                }
                return new System.Guid(id);
            }
            set
            {
                id = value.ToByteArray();
            }
        }

        /// <summary>
        /// Refresh the cache
        /// </summary>
        public static void Refresh()
        {
            objects.Clear();
            GameObject[] all = Resources.FindObjectsOfTypeAll<GameObject>();
            foreach (GameObject o in all)
            {
                // FindObjectsOfTypeAll also returns objects outside the scene, so only objects
                // that ActiveInScene accepts are cached.
                if (!o.ActiveInScene())
                {
                    continue;
                }
                var id = ObjectID.GetID(o);
                if( id == System.Guid.Empty)
                {
                    continue;
                }
                // This uses indexer assignment rather than Add, so two objects with the same GUID
                // do not throw and the last one found is kept.
                objects[id] = o;
            }
        }

        private static Dictionary<System.Guid, GameObject> objects = new Dictionary<System.Guid, GameObject>();

        public static System.Guid GetID(GameObject o)
        {
            if (o == null)
            {
                return System.Guid.Empty;
            }
            Metadata metadata = Metadata.GetComponent(o);
            if (metadata == null)
            {
                return System.Guid.Empty;
            }
            ScriptableObject value;
            if( !metadata.Data.TryGetValue(TAG, out value))
            {
                return System.Guid.Empty;
            }
            ObjectID reference = value as ObjectID;
            if (reference == null)
            {
                return System.Guid.Empty;
            }
            return reference.ID;
        }

        /// <summary>
        /// Return a GameObject that exists in the scene that match this ID.
        /// </summary>
        /// <param name="id">ID to search for.</param>
        /// <returns>The GameObject with this ID or null if nothing match.</returns>
        public static GameObject GetObject(System.Guid id)
        {
            if (Application.isPlaying)
            {
                // A miss triggers a full rescan, so each lookup of an unknown GUID rescans all
                // loaded objects.
                if (objects == null || !objects.ContainsKey(id))
                {
                    Refresh();
                }

                if (!objects.ContainsKey(id))
                {
                    return null;
                }
                return objects[id];
            }
            else
            {
                GameObject[] all = Resources.FindObjectsOfTypeAll<GameObject>();
                foreach (GameObject o in all)
                {
                    if (!o.ActiveInScene())
                    {
                        continue;
                    }
                    var objectId = ObjectID.GetID(o);
                    if (objectId == System.Guid.Empty)
                    {
                        continue;
                    }
                    if(objectId == id)
                    {
                        return o;
                    }
                }
                return null;
            }
        }
    }
}
