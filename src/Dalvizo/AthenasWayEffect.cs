/*
 * Shows the route from the follower to the maze end zone after the fire-powerup event. The
 * one-shot handler points the target at the follower's geometry, asks the maze controller for a
 * path, gives it to the follower and starts ActiveRoutine. ActiveRoutine flies a particle along
 * the waypoints, waits 10 seconds and calls Remove, which sends the follower back to the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Minotia.Pool;

namespace Dalvizo
{
	public class AthenasWayEffect : ItemEffect
	{
		private const float EFFECT_DURATION = 10;
		private const float PATH_DISTANCE = 0.5f;
		private const float PATH_SPEED = 10;
		private const float EMISSION_RATE = 10f;

		private ParticleSystem activeParticle; 
		private Transform activeParticleTransform;
        private List<Vector3> path = new List<Vector3>();

        public override void Apply(ItemPickup p)
        {
            path.Clear();

            this.mazeController.GetFollower().OnFirePowerupEvent += HandleOnFirePowerupEvent;

            base.Apply(p);
        }

        void HandleOnFirePowerupEvent ()
        {
            this.mazeController.GetFollower().OnFirePowerupEvent -= HandleOnFirePowerupEvent;

            _target = this.mazeController.GetFollower().geometryObject.transform;
            // The path field is replaced by the list from ReturnPath, and the follower and
            // RouteToDestinationRoutine are given that same list.
            path = this.mazeController.ReturnPath(target.position, this.mazeController.GetEndZone().position);
            this.mazeController.GetFollower().PathToDestination(path);
            for (int i=0; i < path.Count; i++)
            {
                Vector3Helpers.Add(path[i], itemData.activeParticle.offset);
            }

            StartCoroutine(ActiveRoutine());
        }

        public override IEnumerator ActiveRoutine()
		{
			activeParticleTransform = AddActiveEffect(false);
			activeParticle = this.activeParticleTransform.GetComponent<ParticleSystem>();

			yield return StartCoroutine(RouteToDestinationRoutine());
			yield return new WaitForSeconds(10);

			Remove();
		}

		private IEnumerator RouteToDestinationRoutine()
		{
			int index = 0;
			activeParticle.emissionRate = EMISSION_RATE;
			// The loop ends when this component's own transform is within PATH_DISTANCE of the
			// last waypoint, or when the index reaches the last waypoint.
			while (Vector3.Distance(transform.position, path[path.Count - 1]) >= PATH_DISTANCE)
			{
				activeParticleTransform.position = Vector3.MoveTowards(activeParticleTransform.position, path[index], Time.deltaTime * PATH_SPEED);
				activeParticleTransform.LookAt(path[index], Vector3.up);

				if (Vector3.Distance(activeParticleTransform.position, path[index]) <= PATH_DISTANCE)
				{
					// Clamp keeps the index inside the list. With 4 points the index reaches 3
					// right after the particle comes within 0.5 of path[2], and the break below
					// ends the walk there.
					index = Mathf.Clamp(index + 1, 0, path.Count - 1);
				}
				if (index == path.Count - 1)
				{
					break;
				}
				yield return null;
			}
			activeParticle.emissionRate = 0;
        }

        public override void Remove()
        {
            this.mazeController.GetFollower().ReturnToPlayer();
            Pool.Despawn<Transform>(activeParticleTransform);
            _target = mazeController.GetFollower().transform;
            base.Remove();
        }
	}
}
