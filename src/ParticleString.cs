/*
 * Pins a particle system's particles to the points of a BetterLineRenderer so they trace the line.
 * Initialise starts a per-frame coroutine that sets the particle limit to the line's point count
 * and moves particle i to point i. Stop ends that coroutine and starts one that removes one
 * particle per frame, then passes the transform to Pool.Despawn.
 */
using System.Collections;
using Minotia.Pool;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleString : MonoBehaviour
{
	private new BetterLineRenderer line;
	private ParticleSystem particles;
	private ParticleSystem.Particle[] emission;

	public void Initialise(BetterLineRenderer l)
	{
		this.particles = base.GetComponent<ParticleSystem>();
		this.line = l;
		base.StopCoroutine("UpdateParticlesRoutine");
		base.StartCoroutine("UpdateParticlesRoutine");
	}

	private IEnumerator UpdateParticlesRoutine()
	{
		while (true)
		{
			// Ends the loop once the line object is destroyed.
			if (!this.line)
			{
				break;
			}
			this.particles.maxParticles = this.line.PositionsCount();
			this.emission = this.particles.Particles();
			for (int i = 0; i < this.emission.Length; i++)
			{
				this.emission[i].position = this.line.GetPosition(i);
			}
			this.particles.SetParticles(this.emission, this.emission.Length);
			yield return null;
		}
		yield break;
	}

	private IEnumerator ClearParticlesRoutine()
	{
		while (this.particles.maxParticles > 0)
		{
			particles.maxParticles--;
			this.emission = particles.Particles();
			particles.SetParticles(this.emission, this.emission.Length);
			yield return null;
		}
		Pool.Despawn(base.transform);
		yield break;
	}

	public void Stop()
	{
		this.particles = base.GetComponent<ParticleSystem>();
		base.StopCoroutine("UpdateParticlesRoutine");
		base.StopCoroutine("ClearParticlesRoutine");
		base.StartCoroutine("ClearParticlesRoutine");
	}
}
