/*
 * Once BSShield is called, overwrites the velocity of every live particle each frame, so the whole
 * system streams sideways and downward.
 */
using UnityEngine;
using System;

public class BlockConfingo: MonoBehaviour
{
    bool _IsBlock = false;
    float distance = 10.0f;
    float dir = 1.0f;

    public void BSShield()
    {
        // Range with int bounds excludes the max, so rand is 0 or 1, a coin flip between left and
        // right.
        int rand = UnityEngine.Random.Range(0, 2);
        if(rand == 0)
        {
            dir = -1.0f;
        }
        _IsBlock = true;
    }

    private void LateUpdate()
    {
        if(!_IsBlock)
        {
            return;
        }

        ParticleSystem ps = this.GetComponent<ParticleSystem>();
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
        int live = ps.GetParticles(particles);
        for(int i = 0; i < live; i++)
        {
            // With distance 10 and dir -1 this gives (-10, -5, 0).
            particles[i].velocity = new Vector3(distance * dir, -distance / 2, 0);
        }

        ps.SetParticles(particles, live);
    }
}
