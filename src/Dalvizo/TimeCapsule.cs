/*
 * Handles pickup of a time capsule: plays the sound, tells the maze controller to collect it,
 * attaches a pickup effect to the player, raises OnCollectedEvent, reports analytics and runs the
 * base pickup.
 */
using UnityEngine;
using Dalvizo;

namespace Dalvizo {
	public class TimeCapsule : ItemPickup {

		public ParticleSystem pickupEffect;

		[SerializeField]
		private AudioEvent collectSound;

		public event BasicDelegate OnCollectedEvent;

		public override void Trigger (Player player, IInventoryController ic, IMazeController mc, bool silent = false, bool originalTrigger = true) {
			if (collectSound.clip) {
				collectSound.PlaySfx();
			}
			mazeController.CollectTimeCapsule();
			if (pickupEffect) {
				ParticleSystem particle = Minotia.Pool.Pool.Spawn<ParticleSystem> (pickupEffect, transform.position, transform.rotation);
				particle.transform.parent=player.transform;
				particle.transform.localPosition = new Vector3 (0f, 0.5f, 0f);
				particle.transform.localRotation = Quaternion.identity;
				// The effect is parented half a unit above the player and returned to the pool
				// after five seconds.
				Minotia.Pool.Pool.Despawn (particle.transform, 5f);
			}
			if (OnCollectedEvent != null) {
				OnCollectedEvent ();
			}
			AnalyticsManager.OnPickUp (mazeController.GetMazeInfo ().levelId, mazeController.GetMazeAttempts(), this.GetType().ToString(),new Color(0f,0f,0f,0f));

			base.Trigger (player, ic, mc, false);
		}
	}
}
