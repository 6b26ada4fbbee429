/*
 * Handles a pickup counted as a Hades coin. It plays its sound, reports to the maze controller,
 * attaches an effect to the player, raises OnCollectedEvent, sends analytics and then runs the
 * base ItemPickup collection.
 */
using UnityEngine;


namespace Dalvizo
{
	public class HadesCoin : ItemPickup
	{
		public event BasicDelegate OnCollectedEvent;

		public ParticleSystem pickupEffect; 

		[SerializeField]
		private AudioEvent collectSound;

		public override void Trigger(Player player, IInventoryController ic, IMazeController mc, bool silent = false, bool originalTrigger = true)
		{
			if (collectSound.clip)
				collectSound.PlaySfx ();

			// Uses the mazeController field set by Inject, not the mc parameter. base.Trigger
			// later overwrites that field with mc.
			mazeController.CollectHadesCoin ();

			if (pickupEffect)
			{
				ParticleSystem refEffect = Minotia.Pool.Pool.Spawn<ParticleSystem> (pickupEffect, transform.position, transform.rotation);
				refEffect.transform.parent = player.transform;
				refEffect.transform.localPosition = new Vector3 (0, 0.5f, 0); // This adjusts the emitter to be positioned at the center of Chlobots body
				refEffect.transform.localRotation = Quaternion.identity;
				Minotia.Pool.Pool.Despawn <Transform> (refEffect.transform, 5);
			}

			if (OnCollectedEvent != null)
			{
				OnCollectedEvent ();
			}

			AnalyticsManager.OnPickUp (mazeController.GetMazeInfo().levelId, mazeController.GetMazeAttempts(), this.GetType().ToString(), new Color());

			base.Trigger (player, ic, mc, false, true);
		}
	}
}
