/*
 * Shows one directional marker per artefact in the scene for a set duration, each following the
 * player and pointing at its artefact. On a successful roll, Init collects the artefacts and
 * restarts AliveRoutine. AliveRoutine spawns the markers into currentMarkers in artefact order and
 * then runs UpdateTargets every 0.2 seconds while isActive, so only markers of artefacts flagged
 * isCurrentArtefact are visible. After duration it clears isActive and despawns the markers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Dalvizo
{
	public class DetectArtefacts : PowerUp 
	{
		public DirectionalMarker directionalMarkerPrefab;

		private bool isActive = false;

		private Player player;
		
		private List<DirectionalMarker> currentMarkers = new List<DirectionalMarker>();


		private List<Artefact> artefacts = new List<Artefact>();

		public override void Init()
		{
			// The player is looked up before the success roll, so it stays cached even when the
			// roll fails.
			if (!player)
			{
				player = FindObjectOfType<Player>();
			}

			if (!Succeeded) { return; }

			artefacts = FindObjectsOfType<Artefact>().ToList();

			if (artefacts.Count > 0)
			{
				StopCoroutine("AliveRoutine");
				StartCoroutine("AliveRoutine");
			}
		}

		public IEnumerator UpdateTargets()
		{
			while (isActive)
			{
				foreach (Artefact a in artefacts)
				{
					if (a.isCurrentArtefact)
					{
						// currentMarkers and artefacts share indexes because AliveRoutine adds
						// exactly one marker per artefact, in list order.
						if (currentMarkers[artefacts.IndexOf(a)] && currentMarkers[artefacts.IndexOf(a)].GetComponent<Renderer>())
						{
							currentMarkers[artefacts.IndexOf(a)].GetComponent<Renderer>().enabled = true;
						}
					}
					else
					{
						if (currentMarkers[artefacts.IndexOf(a)] && currentMarkers[artefacts.IndexOf(a)].GetComponent<Renderer>())
						{
							currentMarkers[artefacts.IndexOf(a)].GetComponent<Renderer>().enabled = false;
						}
					}
				}
				
				yield return new WaitForSeconds(0.2f);
			}

		}
		
		public IEnumerator AliveRoutine()
		{
			foreach (Artefact a in artefacts)
			{
				DirectionalMarker newMarker = Minotia.Pool.Pool.Spawn(directionalMarkerPrefab, player.Position, Quaternion.identity, true).GetComponent<DirectionalMarker>();
				
				currentMarkers.Add(newMarker);
				
				newMarker.SetFollowTarget(player.transform);
				
				newMarker.SetLookAtTarget(a.transform);
				
				newMarker.transform.position = newMarker.transform.position + Vector3.up;

				newMarker.isAwake = true;
			}

			isActive = true;

			StopCoroutine ("UpdateTargets");
			StartCoroutine ("UpdateTargets");

			// allow alive for the duration
			yield return new WaitForSeconds (duration);

			isActive = false;

			foreach (DirectionalMarker d in currentMarkers)
			{
				Minotia.Pool.Pool.Despawn(d.transform);
			}

			// Emptying the list lets the next run rebuild its markers starting from index zero.
			currentMarkers.Clear();
		}
	}
}
