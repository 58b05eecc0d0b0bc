using Inspector;
using UnityEngine;

/// <summary>
/// SelfDestruct removes itself from the scene on Update after a time has elapsed.
/// </summary>
/// <remarks>
/// <para>SelfDestruct is typically used with projectiles, explosions, bullet holes, and small wreckage FX.</para>
/// </remarks>
[AdvancedInspector]
public class SelfDestruct : MonoBehaviour
{
    float timer;

    [Inspect]
    public float delay = 10;

    /// <summary>
    /// Reset on every enable, so a pooled object gets the full delay again when reused.
    /// </summary>
    void OnEnable()
    {
        timer = delay;
    }

    void Update()
    {
        // Counts down in scaled frame time. With delay 10, removal happens about 10 seconds after
        // enable.
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            ObjectPoolController.Destroy(gameObject);
        }
    }
}
