using UnityEngine;

/// <summary>
/// Destroys this GameObject once its particle systems have stopped playing.
/// </summary>
/// <remarks>
/// <para>Assign SelfDestructFX to the root of a particle effect, or part of an effect such as an explosion or weapon muzzle flash, to completely dispose of the particle system attached to the effect immediately after its stopped emitting particles.</para>
/// </remarks>
public class SelfDestructFX : MonoBehaviour
{

    ParticleSystem[] particles;

    void Start()
    {
        // Collected once, at start. Particle systems added afterwards are not checked.
        particles = GetComponentsInChildren<ParticleSystem>();
    }

    void Update()
    {
        var stillPlaying = false;
        for (var i = 0; i < particles.Length; i++)
        {
            // A destroyed system counts as stopped.
            if (particles[i] && particles[i].isPlaying)
            {
                stillPlaying = true;
            }
        }
        // Removes the object on the first frame in which no system plays. With no particle systems
        // at all, that is the first Update.
        if (!stillPlaying)
        {
            ObjectPoolController.Destroy(gameObject);
        }
    }
}
