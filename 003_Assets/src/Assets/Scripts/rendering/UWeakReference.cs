using UnityEngine;

// A serialized reference to an asset, read through Object or an explicit cast.
[System.Serializable]
public class UWeakReference<T> where T : UnityEngine.Object
{
    [SerializeField]
    private T reference;

    public T Object
    {
        get { return reference; }
    }

    public static explicit operator T(UWeakReference<T> weakReference)
    {
        return weakReference == null ? null : weakReference.reference;
    }
}
