using UnityEngine;

namespace Minotia
{
	/// <summary>
	/// A class for grouping together particles that fire all at the same time
	/// </summary>
	[System.Serializable]
	public class ParticleEvent
	{
		public ParticleSystem particle;
		public Vector3 offset;
	
		/// <summary>
		/// Spawn particle system with transform
		/// </summary>
		/// <param name="transform"> Transform.</param>
		/// <returns> Returns the spawned particle system, or null if none is set.</returns>
		public ParticleSystem Spawn(Transform transform)
		{
			if (particle == null)
				return null;
			// Uses the transform's rotation; the Vector3 overload uses no rotation.
			return Minotia.Pool.Pool.SpawnParticles(particle, transform.position + offset, transform.rotation, true);
		}
	
		/// <summary>
		/// Spawn particle system with a position
		/// </summary>
		/// <param name="position"> Position in worldspace.</param>
		/// <returns> Returns the spawned particle system, or null if none is set.</returns>
		public ParticleSystem Spawn(Vector3 position)
		{
			if (particle == null)
				return null;
			return Minotia.Pool.Pool.SpawnParticles(particle, position + offset, Quaternion.identity, true);
		}
	
		/// <summary>
		/// Spawn particle system with position and rotation
		/// </summary>
		/// <param name="position"> Position in world space.</param>
		/// <param name="rotation"> Rotation in world space.</param>
		/// <returns> Returns the spawned particle system, or null if none is set.</returns>
		public ParticleSystem Spawn(Vector3 position, Quaternion rotation)
		{
			if (particle == null)
				return null;
			return Minotia.Pool.Pool.SpawnParticles(particle, position + offset, rotation, true);
		}
	}
	
}
