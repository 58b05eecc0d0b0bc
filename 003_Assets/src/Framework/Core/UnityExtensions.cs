using UnityEngine;

public static class UnityExtensions
{
    // True for an active object of a loaded scene (not a prefab or an asset).
    public static bool ActiveInScene(this GameObject gameObject)
    {
        return gameObject.activeInHierarchy && gameObject.scene.IsValid();
    }

    public static void ResetLocalRotation(this Transform transform)
    {
        transform.localRotation = Quaternion.identity;
    }
}
