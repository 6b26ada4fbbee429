/*
 * Fires coloured homing missiles from the target's position once the follower raises its
 * fire-powerup event. One missile goes toward every Artefact in the scene and one goes toward the
 * maze end zone. Apply subscribes a one-shot handler that starts ActiveRoutine. That routine
 * spawns a volley, waits 8.5 seconds, has the follower cast the powerup, waits the cast duration,
 * spawns a second volley and then removes the effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Minotia.Pool;

namespace Dalvizo
{
	public class AphroditesDesireEffect : ItemEffect
	{
        private const float EFFECT_DURATION = 10;
        private const float SPECIAL_OBJECT_VERTICAL_OFFSET = 0.5f;
        private const float SPECIAL_DURATION = 15f;

        private float endTime;   
        private Transform endZone;

        private ParticleSystem activeParticle;
        private Transform activeParticleTransform;
        /// <summary>
        /// Entry i pairs with homingMissiles[i], and homingMissiles has one extra entry at the end
        /// for the end-zone missile.
        /// </summary>
        private List<Artefact> artefacts = new List<Artefact>();
        private List<Transform> homingMissiles = new List<Transform>();

        public override void Apply(ItemPickup p)
        {
            this.mazeController.GetFollower().OnFirePowerupEvent += HandleOnFirePowerupEvent;

            base.Apply(p);
        }

        void HandleOnFirePowerupEvent ()
        {
            // Unsubscribing first makes the handler run once per Apply, so a later fire event does
            // not start a second routine.
            this.mazeController.GetFollower().OnFirePowerupEvent -= HandleOnFirePowerupEvent;

            StartCoroutine(ActiveRoutine());
        }

        public override IEnumerator ActiveRoutine()
		{
			activeParticleTransform = AddActiveEffect(true);
            SpawnSpecialObjects();

            yield return new WaitForSeconds(8.5f);
            
			this.mazeController.GetFollower().CastPowerup();

            yield return new WaitForSeconds(CAST_DURATION);

			SpawnSpecialObjects();

			Remove();
		}
		
		public override void Remove()
		{
			// Despawns the transform that ActiveRoutine stored from AddActiveEffect, so Remove
			// relies on ActiveRoutine having run first.
			Pool.Despawn<Transform>(activeParticleTransform);
			base.Remove();
		}

        List<Artefact> GetActiveArtefacts()
        {
            // This is a scene-wide search on every call, and FindObjectsOfType returns only active
            // objects, so inactive artefacts get no missile.
            return ArrayHelpers.ToList<Artefact>(Object.FindObjectsOfType<Artefact>());
        }

        void SpawnSpecialObjects()
        {
            // Missiles from the previous volley stay alive. They are only dropped from the lists
            // and end through their own DestroyIn timer.
            artefacts.Clear();
            homingMissiles.Clear();

            if (endZone == null)
            {
                endZone = this.mazeController.GetEndZone();
            }

            foreach (Artefact artefact in this.GetActiveArtefacts())
            {
                this.artefacts.Add(artefact);
                this.homingMissiles.Add(Pool.Spawn<Transform>(itemData.specialObject.transform, (target.position + (new Vector3(0f, SPECIAL_OBJECT_VERTICAL_OFFSET, 0f))), target.rotation, true));
                this.homingMissiles[this.homingMissiles.Count - 1].GetComponent<ParticleSystem>().startColor = new Color(0f / 255f, 35f / 255f, 255f / 255f, 255f / 255f);
                Renderer[] renderers = this.homingMissiles[this.homingMissiles.Count - 1].GetComponentsInChildren<Renderer>();
                foreach (Renderer r in renderers)
                {
                    // Reading r.material gives each renderer its own material instance, so the RGB
                    // (0, 35, 255) tint does not change the shared prefab material.
                    r.material.SetColor("_TintColor", new Color(0f / 255f, 35f / 255f, 255f / 255f, 255f / 255f));
                }
            }

            // One extra missile tinted RGB (0, 255, 0) is always added after the artefact loop, so
            // a scene with no artefacts still gets exactly one missile, aimed at the end zone.
            this.homingMissiles.Add(Pool.Spawn<Transform>(itemData.specialObject.transform, (target.position + (new Vector3(0f, SPECIAL_OBJECT_VERTICAL_OFFSET, 0f))), target.rotation, true));
            this.homingMissiles[this.homingMissiles.Count - 1].GetComponent<ParticleSystem>().startColor = new Color(0f / 255f, 255f / 255f, 0f / 255f, 255f / 255f);
            Renderer[] renderers2 = this.homingMissiles[this.homingMissiles.Count - 1].GetComponentsInChildren<Renderer>();
            foreach (Renderer r2 in renderers2)
            {
                r2.material.SetColor("_TintColor", new Color(0f / 255f, 255f / 255f, 0f / 255f, 255f / 255f));
            }

            for (int i=0; i < artefacts.Count; i++)
            {
                var moveTo = this.artefacts[i].transform.position;
                // The direction is fixed at spawn time toward the artefact's position at that
                // moment. For example, going from (0, 0.5, 0) to (3, 0.5, 4) gives (0.6, 0, 0.8),
                // which is scaled to (1.2, 0, 1.6).
                Vector3 stepTowards = (moveTo - this.homingMissiles[i].transform.position).normalized;
                var movement = (stepTowards * 2f);
                var thrusterControl = this.homingMissiles[i].GetComponent<SM_moveThis_C>();
                
                thrusterControl.translationSpeedX = movement.x;
                thrusterControl.translationSpeedY = movement.y;
                thrusterControl.translationSpeedZ = movement.z;

                thrusterControl.DestroyIn(SPECIAL_DURATION);
            }

            {
                var moveTo = endZone.position;
                Vector3 stepTowards = (moveTo - this.homingMissiles[this.homingMissiles.Count -1].transform.position).normalized;
                // The end-zone missile uses twice the artefact speed factor, and like the others
                // it is timed out after SPECIAL_DURATION (15 s).
                var movement = stepTowards * 4f;
                var thrusterControl = this.homingMissiles[this.homingMissiles.Count - 1].GetComponent<SM_moveThis_C>();

                thrusterControl.translationSpeedX = movement.x;
                thrusterControl.translationSpeedY = movement.y;
                thrusterControl.translationSpeedZ = movement.z;

                thrusterControl.DestroyIn(SPECIAL_DURATION);
            }
        }
	}
}
