using UnityEngine;

/// <summary>
/// Particle system which can work when TimeScale == 0. 
/// </summary>
public class ParticleNoTimeScale : MonoBehaviour
{
    private ParticleSystem particle;
    private ParticleSystemRenderer psRenderer;


    void Awake()
    {
        particle = GetComponent<ParticleSystem>();
        psRenderer = GetComponent<ParticleSystemRenderer>();

        psRenderer.sortingOrder = 1;
    }

    void Update()
    {

        // Simulate with unscaled time only while paused; at normal time scale the particle system
        // advances itself, so stepping it here too would double its speed.
        if (Time.timeScale < 0.01f) //if game on pause
            particle.Simulate(Time.unscaledDeltaTime, true, false);
    }
}
