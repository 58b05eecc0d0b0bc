/*
 * A serializable GameObject reference that can differ by quality category. It holds a default
 * reference plus Inspector-edited overrides keyed by category.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameObjectQualityReference : UQualityReference<GameObject>
{
    [SerializeField]
    private GameObjectRef defaultReference;
    override protected UWeakReference<GameObject> DefaultReference { get { return defaultReference; } }
    [System.Serializable] private class GameObjectQualityRefDictionary : Inspector.UDictionary<QualityManager.Category, GameObjectRef> { }

    [SerializeField]
    private GameObjectQualityRefDictionary serializedReferences = new GameObjectQualityRefDictionary();

    override protected Dictionary<QualityManager.Category, UWeakReference<GameObject>> References
    {
        get
        {
            // The runtime dictionary is built from the serialized entries on first access and
            // reused afterwards. Dictionary.Add throws if a key repeats.
            if (references == null)
            {
                references = new Dictionary<QualityManager.Category, UWeakReference<GameObject>>();
                foreach (var serializedReference in serializedReferences)
                    references.Add(serializedReference.Key, serializedReference.Value);
            }
            return references;
        }
    }
}
