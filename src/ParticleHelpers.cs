/*
 * Extension helpers that read particles out of a ParticleSystem, find which of several positions
 * is nearest a particle, and move particles toward or away from a point with linear falloff.
 * Particles returns a copy of the live particles. The pull and push methods change that copy and
 * write it back with SetParticles, and the write-back is what applies the changes.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ParticleHelpers
{
    public static float Distance(this ParticleSystem.Particle particle, Vector3 target)
    {
        return Vector3.Distance(particle.position, target);
    }

    public static Vector3 NearestPosition(this ParticleSystem.Particle particle, List<Vector3> positions)
    {
        // For an empty list the result is Vector3.zero, with a warning.
        if (positions.Count == 0)
        {
            Debug.LogWarning("'ParticleSystem.Particle.NearestPosition' returned 'Vector3.zero' because 'positions' did not contain a value.");
            return Vector3.zero;
        }

        int nearestIndex = 0;
        // The loop starts at 0, so the first element is compared with itself. The strict < keeps
        // the earliest index when distances tie.
        for (int i = 0; i < positions.Count; i++)
        {
            if (Distance(particle, positions[i]) < Distance(particle, positions[nearestIndex]))
                nearestIndex = i;
        }

        return positions[nearestIndex];
    }

    public static Vector3 NearestPosition(this ParticleSystem.Particle particle, Vector3[] positions)
    {
        // Uses the ToList extension from ArrayHelpers.
        return NearestPosition(particle, positions.ToList());
    }

    public static ParticleSystem.Particle[] Particles(this ParticleSystem particleSystem)
    {
        // The array is sized to particleCount so GetParticles fills it with all current particles.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount]; 
        particleSystem.GetParticles(particles);
        return particles;
    }

    public static List<Vector3> InitialPositions(this ParticleSystem particleSystem)
    {
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
        particleSystem.GetParticles(particles);
        List<Vector3> initialPositions = new List<Vector3>();
        foreach(ParticleSystem.Particle particle in particles)
        {
            initialPositions.Add(particle.position);
        }
        return initialPositions;
    }

    public static void PullParticlesToPoint(this ParticleSystem p, Vector3 position, float radius, float power)
    {
        ParticleSystem.Particle[] Particles = p.Particles();
        for (int particleIdx = 0; particleIdx < Particles.Length; particleIdx++)
        {
            Vector3 targDir = position - Particles[particleIdx].position;
            // The falloff is linear. With radius 10, a particle 4 units away gets factor 0.6, and
            // one 10 or more units away gets 0.
            float forceFactor = Mathf.Clamp01(1f - targDir.magnitude / radius);
            // Each call moves a particle power times factor units. A particle exactly at the point
            // has a zero direction and does not move.
            Particles[particleIdx].position += targDir.normalized * power * forceFactor;
        }
        p.SetParticles(Particles, Particles.Length);
    }

    public static void PushParticlesFromPoint(this ParticleSystem p, Vector3 position, float radius, float power)
    {
        ParticleSystem.Particle[] Particles = p.Particles();
        for (int particleIdx = 0; particleIdx < Particles.Length; particleIdx++)
        {
            // The direction is reversed from PullParticlesToPoint, so particles move outward with
            // the same falloff.
            Vector3 targDir = Particles[particleIdx].position - position;
            float forceFactor = Mathf.Clamp01(1f - targDir.magnitude / radius);
            Particles[particleIdx].position += targDir.normalized * power * forceFactor;
        }
        p.SetParticles(Particles, Particles.Length);
    }
}
