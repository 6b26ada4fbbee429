/*
 * Leaves a particle trail behind the player for 30 seconds after the follower's fire-powerup
 * event. The one-shot handler points the effect's target at the player and starts ActiveRoutine.
 * ActiveRoutine records a path point whenever the player has moved far enough and emits particles
 * only on those frames. Remove stops emission and points the target back at the follower's
 * geometry object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Minotia.Pool;

namespace Dalvizo
{
	public class AriandnesStringEffect : ItemEffect
	{
		private const float EFFECT_DURATION = 30;
		private const float DISTANCE = 0.05f;
		private const float EMISSION_RATE = 10f;

		private ParticleSystem activeParticle; 
		private Transform activeParticleTransform;

        private float endTime;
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
            
            _target = this.mazeController.GetPlayer().transform;

            StartCoroutine(ActiveRoutine());
        }

        public override IEnumerator ActiveRoutine()
		{
			activeParticleTransform = AddActiveEffect(true);
			activeParticle = activeParticleTransform.GetComponent<ParticleSystem>();

			endTime = Time.time + EFFECT_DURATION;
			
			Vector3 start = target.position;
			Vector3Helpers.Add(start, itemData.activeParticle.offset);
			path.Add(start);

			while (Time.time < endTime)
			{
				// This compares against the last recorded point, not last frame's position, so
				// slow movement builds up until it passes 0.05. For example, 0.08 away adds a
				// point and sets emission to 10, while 0.03 away sets emission to 0.
				if (Vector3.Distance(target.position, path[path.Count - 1]) > DISTANCE)
				{
					Vector3 newPos = target.position;
					Vector3Helpers.Add(newPos, itemData.activeParticle.offset);
					path.Add(newPos);
					activeParticle.emissionRate = EMISSION_RATE;
				}
				else
				{
					activeParticle.emissionRate = 0;
				}

				yield return null;
			}
			
			Remove();
		}

		public override void Remove()
		{
			activeParticle.emissionRate = 0;
			_target = mazeController.GetFollower().geometryObject.transform;
			base.Remove();
		}
	}
}
