/*
 * Draws a path from the player for duration seconds and hands it to a Follower if one exists. Each
 * path goes to the end zone when the success roll passes and to a random pathfinding node
 * otherwise, and the roll repeats on every recompute. Init builds the hidden line once and
 * restarts two coroutines. AliveRoutine shows the line, then hides it and returns the follower to
 * Follow. UpdateRoutine recomputes the path each frame once the player is within one unit of its
 * last point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Dalvizo
{
	public class ShowPath : PowerUp
	{
		// Line Render related vars
		private LineRenderer line;
		private GameObject lineObject;
		public Material pathMaterial;

		private Follower follower;

		private List<Vector3> path = new List<Vector3>();

        private bool alive = false;

		public Vector3 RandomDestination
		{
			get 
			{
				// Next picks an index from 0 up to but excluding the node count, which covers
				// every valid index.
				return mazeController.GetPathfindingNodeWithIndex(random.Next(0, mazeController.GetPathfindingNodes().Count)).position;
			} 
		}

		public override void Init()
		{
			follower = FindObjectOfType<Follower>();

			// Set up line renderer
			if (!lineObject)
			{
				lineObject = new GameObject("___LineRenderer");
				lineObject.hideFlags = HideFlags.HideInHierarchy;
				line = lineObject.AddComponent<LineRenderer>();
			}

			if (pathMaterial)
			{
				line.material = pathMaterial;
			}

			line.enabled = false;

            if (!Succeeded)
            {
                path = mazeController.ReturnPath(mazeController.GetPlayer().Position, RandomDestination);
            }
            else
            {
                path = mazeController.ReturnPath(mazeController.GetPlayer().Position, mazeController.GetEndZone().position);
            }

            // The vertex count is set before SetPosition, which only accepts indexes below it.
            line.SetVertexCount(path.Count);

			int i = 0;
			
			foreach (Vector3 pos in path)
			{
				line.SetPosition(i, pos);
				i++;
			}

			if (follower)
			{
				follower.PathToDestination(path);
			}

			StopCoroutine("AliveRoutine");
			StartCoroutine("AliveRoutine");

			StopCoroutine("UpdateRoutine");
			StartCoroutine("UpdateRoutine");
		}
		
		public IEnumerator AliveRoutine()
		{
			alive = true;

			line.enabled = true;
			
			yield return new WaitForSeconds (duration);

			alive = false;
			
			line.enabled = false;

			if (follower)
			{
				follower.SetState(FollowerState.Follow);
			}
		}
		
		public IEnumerator UpdateRoutine()
		{
			while (alive)
			{
				if (Vector3.Distance(mazeController.GetPlayer().Position, path[path.Count-1]) < 1f)
				{
                    if (!Succeeded)
                    {
                        path = mazeController.ReturnPath(mazeController.GetPlayer().Position, RandomDestination);
                    }
                    else
                    {
                        path = mazeController.ReturnPath(mazeController.GetPlayer().Position, mazeController.GetEndZone().position);
                    }

					line.SetVertexCount(path.Count);

					int i = 0;
					
					foreach (Vector3 pos in path)
					{
						line.SetPosition(i, pos);
						i++;
					}

					if (follower)
					{
						follower.PathToDestination(path);
					}
				}

				yield return null;
			}
		}
	}
}
