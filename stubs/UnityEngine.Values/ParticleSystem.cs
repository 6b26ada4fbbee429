// Stand-in for the Unity engine (UnityEngine): ParticleSystem keeping settings, play state and given particles; nothing simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position, velocity;
            public float startLifetime, remainingLifetime, startSize, rotation, angularVelocity;
            public Color32 startColor;
            public uint randomSeed;
            public float lifetime { get => remainingLifetime; set => remainingLifetime = value; }
            public float size { get => startSize; set => startSize = value; }
            public Color32 color { get => startColor; set => startColor = value; }
        }

        Particle[] particles = new Particle[0];
        int count, m_MaxParticles = 1000;
        bool controlled, playing, paused;
        float playStart, pausedAt;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float gravityModifier { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        public int maxParticles { get => m_MaxParticles; set => m_MaxParticles = Math.Max(0, value); }

        /// <summary>Live particles: those given by Emit/SetParticles, at most maxParticles.</summary>
        public int particleCount => Math.Min(count, m_MaxParticles);

        /// <summary>A system nobody has played or stopped yet counts as started when first asked, if playOnAwake (as Unity
        /// starts it on Awake); a non-looping one stops once its duration and the particles' lifetime have run out.</summary>
        public bool isPlaying
        {
            get
            {
                if (!controlled) { controlled = true; playing = playOnAwake; playStart = Time.time; }
                if (playing && !loop && Time.time - playStart >= startDelay + duration + startLifetime) playing = false;
                return playing;
            }
        }
        public bool isPaused => paused;
        public bool isStopped => !isPlaying && !paused;
        public float time
        {
            get
            {
                if (paused) return pausedAt;
                if (!isPlaying) return 0f;
                float t = (Time.time - playStart) * playbackSpeed;
                return loop && duration > 0f ? t % duration : Math.Min(t, duration);
            }
        }
        public bool IsAlive() => isPlaying || particleCount > 0;

        public void Play() => Play(true);
        public void Play(bool withChildren) => Each(withChildren, p =>
        {
            if (p.isPlaying && !p.paused) return;
            p.playStart = p.paused ? Time.time - p.pausedAt : Time.time;
            p.playing = true; p.paused = false;
        });
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Each(withChildren, p => { p.controlled = true; p.playing = false; p.paused = false; });
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) => Each(withChildren, p => { if (p.isPlaying) { p.pausedAt = p.time; p.playing = false; p.paused = true; } });
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) => Each(withChildren, p => p.count = 0);

        void Each(bool withChildren, Action<ParticleSystem> act)
        {
            if (!withChildren) { act(this); return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
        }

        /// <summary>Adds count particles at the system's origin with the start values, moving off at startSpeed.</summary>
        public void Emit(int count)
        {
            Vector3 origin = simulationSpace == ParticleSystemSimulationSpace.World && (object)transform != null ? transform.position : Vector3.zero;
            for (int i = 0; i < count && this.count < m_MaxParticles; i++)
                Add(new Particle
                {
                    position = origin, velocity = Random.onUnitSphere * startSpeed, startLifetime = startLifetime,
                    remainingLifetime = startLifetime, startSize = startSize, rotation = startRotation, startColor = startColor,
                    randomSeed = (uint)Random.Range(0, int.MaxValue),
                });
        }

        void Add(Particle p)
        {
            if (count == particles.Length) Array.Resize(ref particles, Math.Max(4, count * 2));
            particles[count++] = p;
        }

        /// <summary>Copies the live particles into the array (as many as fit) and returns how many were copied.</summary>
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particleCount, particles.Length);
            Array.Copy(this.particles, particles, n);
            return n;
        }

        /// <summary>Replaces the live particles with the first size elements of the array (at most maxParticles).</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            int n = Math.Max(0, Math.Min(Math.Min(size, particles.Length), m_MaxParticles));
            this.particles = new Particle[n];
            Array.Copy(particles, this.particles, n);
            count = n;
        }
    }
}
