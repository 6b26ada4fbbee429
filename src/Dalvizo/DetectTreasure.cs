/*
 * When the success roll passes, points a pooled directional marker from the player toward the
 * nearest chest for duration seconds. AliveRoutine spawns a marker only when none is held, a
 * prefab is set and a chest exists. It then aims the marker through NearestChest and despawns it
 * after the wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Dalvizo
{
	public class DetectTreasure : PowerUp 
	{
		public DirectionalMarker directionalMarkerPrefab;
		private DirectionalMarker thisMarker;

		public override void Init()
		{
			if (!Succeeded) { return; }

			StopCoroutine("AliveRoutine");
			StartCoroutine("AliveRoutine");
		}
		
		public IEnumerator AliveRoutine()
		{
			if (!thisMarker && directionalMarkerPrefab && NearestChest())
			{
                thisMarker = Minotia.Pool.Pool.Spawn(directionalMarkerPrefab, mazeController.GetPlayer().Position, Quaternion.identity, true).GetComponent<DirectionalMarker>();
			}

			if (thisMarker)
			{
				thisMarker.SetFollowTarget(mazeController.GetPlayer().transform);
				
				thisMarker.SetLookAtTarget(NearestChest());
				
				thisMarker.transform.position = thisMarker.transform.position + Vector3.up;
				
				thisMarker.isAwake = true;
			}

			yield return new WaitForSeconds (duration);
			
			if (thisMarker)
			{
				Minotia.Pool.Pool.Despawn(thisMarker.transform);
			}
		}

		/// <summary>
		/// Scans every chest by straight-line distance to the player and returns null when there
		/// are none. On a tie it keeps the earlier chest, because the comparison is strict.
		/// </summary>
		public Transform NearestChest()
		{
			List<Chest> allChests = FindObjectsOfType<Chest>().ToList();

            if (allChests.Count == 0) 

            {
                return null;
            }

            Transform nearestChest = allChests[0].transform;
			
			foreach (Chest c in allChests)
			{
                if (Vector3.Distance(c.transform.position, mazeController.GetPlayer().Position) < Vector3.Distance(nearestChest.position, mazeController.GetPlayer().Position))
				{
					nearestChest = c.transform;
				}
			}

			return nearestChest;
		}
	}
}
