using UnityEngine;

// A serialized reference to a prefab.
[System.Serializable]
public class GameObjectRef : UWeakReference<GameObject>
{
}
