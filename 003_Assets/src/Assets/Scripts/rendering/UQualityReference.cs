/*
 * Value returns the reference stored under QualityManager's current category when the manager
 * exists, an entry is found and its object is set. In any other case it falls back on
 * DefaultReference's object, or null when there is no default.
 */
using System.Collections.Generic;
using UnityEngine;

// A reference chosen by the current quality category, falling back on a default.
[System.Serializable]
public abstract class UQualityReference<T> where T : UnityEngine.Object
{
    protected Dictionary<QualityManager.Category, UWeakReference<T>> references;

    protected abstract UWeakReference<T> DefaultReference { get; }

    protected abstract Dictionary<QualityManager.Category, UWeakReference<T>> References { get; }

    public T Value
    {
        get
        {
            UWeakReference<T> reference;
            if (Manager<QualityManager>.Instance != null && References.TryGetValue(Manager<QualityManager>.Instance.CurrentCategory, out reference) && reference.Object != null)
                return reference.Object;
            return DefaultReference == null ? null : DefaultReference.Object;
        }
    }
}
