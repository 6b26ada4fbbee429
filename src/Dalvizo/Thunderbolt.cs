/*
 * Controls a thunderbolt pickup that is shown or hidden by toggling its Graphics child and
 * collider, spawning an appear or disappear effect each time. On Trigger it plays the sound,
 * raises OnCollectedEvent, tells the maze controller a thunderbolt was collected, attaches a
 * temporary effect to the player, reports analytics and a tutorial event, then runs the base
 * pickup.
 */
using UnityEngine;
using Dalvizo;

namespace Dalvizo {
	public class Thunderbolt : ItemPickup {

		public ParticleSystem appearEffect;
		public ParticleSystem disappearEffect;
		public ParticleSystem pickupEffect;
		private Collider _mCollider;
		/// <summary>
		/// Cached lazily so Show or Hide work even before OnEnable has filled the field.
		/// </summary>
		private Collider mCollider {
			get {
				if (_mCollider == null) {
					_mCollider = GetComponent<Collider> ();
				}
				return _mCollider;
			}
			set {
				_mCollider = value;
			}
		}

		private GameObject _mGraphics;
		private GameObject mGraphics {
			get {
				if (_mGraphics == null) {
					// Needs a child named Graphics; otherwise reading gameObject throws.
					_mGraphics = transform.FindChild ("Graphics").gameObject;
				}
				return _mGraphics;
			}
			set {
				_mGraphics = value;
			}
		}

		[SerializeField]
		private AudioEvent collectSound;

		public event BasicDelegate OnCollectedEvent;

		public override void OnEnable () {
			base.OnEnable ();
			// Refreshes both caches each time the object is enabled.
			mCollider = GetComponent<Collider> ();
			mGraphics = transform.FindChild ("Graphics").gameObject;
		}

		public void Show(){
			if (appearEffect) {
				ParticleSystem particle = Minotia.Pool.Pool.Spawn<ParticleSystem> (appearEffect, transform.position, transform.rotation);
			}
			mGraphics.SetActive (true);
			mCollider.enabled = true;
		}

		public void Hide(){
			if (disappearEffect) {
				ParticleSystem particle = Minotia.Pool.Pool.Spawn<ParticleSystem> (disappearEffect, transform.position, transform.rotation);
			}
			mGraphics.SetActive (false);
			mCollider.enabled = false;
		}

		public override void Trigger (Player player, IInventoryController ic, IMazeController mc, bool silent = false, bool originalTrigger = true) {

			if (collectSound.clip) {
				collectSound.PlaySfx();
			}

			if (OnCollectedEvent != null) {
				OnCollectedEvent ();
			}

			// collect item
			mazeController.CollectThunderbolt();

			if (pickupEffect) {
				ParticleSystem particle = Minotia.Pool.Pool.Spawn<ParticleSystem> (pickupEffect, transform.position, transform.rotation);
				particle.transform.parent=player.transform;
				particle.transform.localPosition = new Vector3 (0f, 0f, 0f);
				particle.transform.localRotation = Quaternion.identity;
				// The effect stays parented to the player and returns to the pool after five
				// seconds.
				Minotia.Pool.Pool.Despawn (particle.transform, 5f);
			}
			// Sends transparent black as the color argument.
			AnalyticsManager.OnPickUp (mazeController.GetMazeInfo ().levelId, mazeController.GetMazeAttempts(), this.GetType().ToString(),new Color(0f,0f,0f,0f));

			TutorialManager.TriggerEvent(GameEvent.ITEM_PICKUP,true,new object[]{this.GetType().ToString()});
			// default actions
			base.Trigger (player, ic, mc, false);
		}
	}
}
