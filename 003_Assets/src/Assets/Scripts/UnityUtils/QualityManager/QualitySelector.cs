/*
 * Abstract hook whose Init QualityManager calls during Start.
 */
using UnityEngine;

public abstract class QualitySelector : ComponentMonoBehaviour
{
    public abstract void Init();
}
