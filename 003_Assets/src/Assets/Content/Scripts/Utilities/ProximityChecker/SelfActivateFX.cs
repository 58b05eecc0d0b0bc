using Inspector;
using UnityEngine;

/// <summary>
/// Shows and plays FX nearby, and turns them off if this script checks theyre too far away.
/// </summary>
/// <remarks>
/// <para>Attach SelfActivateFX to a FX GameObject that plays at frequent occurances, such as falling leaves.</para>
/// </remarks>
[AdvancedInspector]
public class SelfActivateFX : MonoBehaviour {

    /// <summary>
    /// Mirrors whether emission is on; the inspector shows it but cannot edit it.
    /// </summary>
    [Inspect, ReadOnly]
    public bool enabled;
    [Inspect]
    public ParticleSystem[] systems;

    GameObject cameraGO;
    [Inspect]
    public float distance;
    float sqrdistance;

    void Start()
    {
        Disable();
        // Squared once so Update can compare against SqrMagnitude without a square root; e.g.
        // distance 10 gives 100.
        sqrdistance = distance * distance;
    }

    void Update()
    {
        // Until a main camera exists nothing is tested. The frame that finds one skips the
        // distance test, so emission keeps its last state for that frame.
        if(cameraGO == null || !cameraGO)
        {
            if(Camera.main != null)
            {
                cameraGO = Camera.main.gameObject;
            }
            return;
        }

        //If camera is near
        if (Vector3.SqrMagnitude(transform.position - cameraGO.transform.position) < sqrdistance)
        {
            Enable();
        }
        else
        {
            Disable();
        }
    }

    void Disable()
    {
        enabled = false;
        foreach(var system in systems)
        {
            system.enableEmission = false;
        }
    }

    void Enable()
    {
        enabled = true;
        foreach (var system in systems)
        {
            system.enableEmission = true;
        }
    }
}
