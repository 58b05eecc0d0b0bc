using Inspector;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Data attached to a GameObject by key, such as its ObjectID.
    /// </summary>
    [AdvancedInspector]
    public class Metadata : MonoBehaviour
    {
        [Inspect, SerializeField]
        UDictionary<string, ScriptableObject> data = new UDictionary<string, ScriptableObject>();

        public UDictionary<string, ScriptableObject> Data
        {
            get
            {
                return data;
            }
        }

        public static Metadata GetComponent(GameObject gameObject)
        {
            return gameObject.GetComponent<Metadata>();
        }
    }
}
