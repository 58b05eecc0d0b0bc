using UnityEngine;

namespace Logic
{
    /// <summary>
    /// A component kept as an asset rather than on a GameObject, such as a state action.
    /// </summary>
    public abstract class ScriptableComponent : ScriptableObject
    {
    }
}
