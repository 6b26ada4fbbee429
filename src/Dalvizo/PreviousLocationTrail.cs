/*
 * Records the player's route as a line for duration seconds, starting from where the power-up was
 * used. Init builds the hidden line object once, resets the path to the current position, spawns a
 * particle effect bound to the BetterLineRenderer and restarts AliveRoutine. AliveRoutine turns
 * the line on and runs UpdateTrail, then stops the effect and hides the line.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Dalvizo
{
	public class PreviousLocationTrail : PowerUp 
	{
		// Line Render related vars
		private LineRenderer line;
		private GameObject lineObject;
		public Material pathMaterial;
		
		private List<Vector3> path = new List<Vector3>();

		private bool isActive = false;

		public ParticleString particleStringEffect;

		private BetterLineRenderer betterLine;
		
		private ParticleString stringParticleReference;

		public override void Init()
		{
			if (!Succeeded) { return; }

			// Set up line renderer
			if (!lineObject)
			{
				lineObject = new GameObject("___LineRenderer");
				lineObject.hideFlags = HideFlags.HideInHierarchy;
				line = lineObject.AddComponent<LineRenderer>();
				betterLine = lineObject.AddComponent<BetterLineRenderer>();
				
				line.SetWidth(0.125f, 0.125f);
			}

			if (pathMaterial)
			{
				line.material = pathMaterial;
			}
			
			line.enabled = false;
			path.Clear();

			path.Add(mazeController.GetPlayer().Position);
				
			line.SetVertexCount(path.Count);

			// If a trail from an earlier use is still running, its effect is stopped before a new
			// one is spawned.
			if (isActive && stringParticleReference != null) { stringParticleReference.Stop(); }
			stringParticleReference = Minotia.Pool.Pool.Spawn(particleStringEffect, Vector3.zero, Quaternion.identity, true);
			stringParticleReference.Initialise(betterLine);

			StopCoroutine("AliveRoutine");
			StartCoroutine("AliveRoutine");
		}

		public IEnumerator UpdateTrail()
		{
			while (isActive)
			{
				// Points within 0.1 units of the last one are skipped, so standing still adds
				// nothing. Only the newest point is pushed to betterLine on each 0.2-second step.
				if (Vector3.Distance(mazeController.GetPlayer().Position, path[path.Count-1]) > .1f)
				{
					path.Add(mazeController.GetPlayer().Position);
				}

				line.SetVertexCount(path.Count);
				betterLine.SetPosition(path.Count - 1, path[path.Count - 1]);
				
				yield return new WaitForSeconds(0.2f);
			}
		}
		
		public IEnumerator AliveRoutine()
		{
			isActive = true;

			line.enabled = true;

			StopCoroutine ("UpdateTrail");
			StartCoroutine ("UpdateTrail");

			yield return new WaitForSeconds (duration);

			stringParticleReference.Stop();

			isActive = false;
			
			line.enabled = false;
			
		}
	}
}
