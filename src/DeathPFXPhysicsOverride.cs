/*
 * Each physics step, nudges live particles inside a Water-layer collider toward floatVelocity by
 * at most maxVelocityChange, then writes them back.
 */
using UnityEngine;

public class DeathPFXPhysicsOverride : MonoBehaviour
{

    ParticleSystem pfx;
    ParticleSystem.Particle[] particles;

    [SerializeField] Vector3 floatVelocity;
    [SerializeField] float maxVelocityChange;

    // Use this for initialization
    void Start()
    {
        pfx = GetComponent<ParticleSystem>();
        particles = new ParticleSystem.Particle[pfx.main.maxParticles];
    }

    private void FixedUpdate()
    {
        int live = pfx.GetParticles(particles);
        for (int i = 0; i < live; i++)
        {
            // A zero-radius circle makes this a point test at the particle's position.
            if (Physics2D.OverlapCircle(particles[i].position, 0, 1 << LayerMask.NameToLayer("Water")))
            {
                particles[i].velocity = Vector3.MoveTowards(particles[i].velocity, floatVelocity, maxVelocityChange);
            }
        }


        pfx.SetParticles(particles, live);
    }
}
