/*
 * Handles an item pickup that works as a maze key and can be shown, hidden, moved and collected.
 * Show and Hide switch the "Graphics" child and the collider on or off and set isCurrentArtefact,
 * which FixedUpdate reads to hold the rigidbody still while the artefact is hidden. MoveToLocation
 * sets a destination that FixedUpdate steers toward on each physics step until it is within 0.1
 * units. Trigger plays a sound, raises OnCollectedEvent, reports a key to the maze controller,
 * attaches a pickup effect to the player, sends analytics and tutorial events, and then hands off
 * to ItemPickup.Trigger.
 */
using UnityEngine;
using System;

namespace Dalvizo
{
	public class Artefact : ItemPickup
	{
		/// <summary>
		/// Raised inside Trigger before the maze controller is told a key was collected.
		/// </summary>
		public event BasicDelegate OnCollectedEvent;
		[System.NonSerialized]
		public bool isArtefact;
		[System.NonSerialized]
		public bool isCurrentArtefact = true;

		public ParticleSystem appearEffect;
		public ParticleSystem disappearEffect;
		public ParticleSystem pickupEffect;

		private Collider _mCollider;
		/// <summary>
		/// Fetched lazily, so the getter still returns a collider if it is read before OnEnable
		/// assigns it.
		/// </summary>
		private Collider mCollider 
		{
			get
			{
				if( _mCollider == null )
					_mCollider = GetComponent <Collider>();

				return _mCollider;
			}
			set
			{
				_mCollider = value;
			}
		}

		private GameObject _mGraphics;
		/// <summary>
		/// Requires a direct child named "Graphics". If there is none, FindChild returns null and
		/// reading .gameObject throws.
		/// </summary>
		private GameObject mGraphics 
		{
			get
			{
				if( _mGraphics == null ) 
					_mGraphics = transform.FindChild ("Graphics").gameObject;
				
				return _mGraphics;
			}
			set
			{
				_mGraphics = value;
			}
		}

		[SerializeField]
		private AudioEvent collectSound;

		#region Movement Attributes

		[SerializeField]
		private float movementSpeed = 10f;

		private Vector3 destination;
		private bool isMoving;
		private Vector3 direction = Vector3.zero;
		private Vector3 targetVelocity = Vector3.zero;
		private Vector3 deltaVelocity = Vector3.zero;

		#endregion


		public override void OnEnable()
		{
			// The base call resets the sphere collider, scale and child positions for pooled reuse
			// and fires the Spawn animation before the references are cached again here.
			base.OnEnable ();
			mCollider = GetComponent <Collider>();
			mGraphics = transform.FindChild ("Graphics").gameObject;
		}

		public void Show()
		{
			isCurrentArtefact = true;

			if (appearEffect) {
				ParticleSystem refEffect = Minotia.Pool.Pool.Spawn<ParticleSystem> (appearEffect, transform.position, transform.rotation);
			}

			mGraphics.SetActive (true);
			mCollider.enabled = true;
		}

		public void Hide() 
		{
			isCurrentArtefact = false;

			if (disappearEffect) {
				ParticleSystem refEffect = Minotia.Pool.Pool.Spawn<ParticleSystem> (disappearEffect, transform.position, transform.rotation);
			}

			mGraphics.SetActive (false);
			mCollider.enabled = false;
		}

		public override void Trigger(Player player, IInventoryController ic, IMazeController mc, bool silent = false, bool originalTrigger = true)
		{
			if (collectSound.clip)
				collectSound.PlaySfx ();
			
			if (OnCollectedEvent != null) {
				OnCollectedEvent ();
			}
				
			// The follower rejoices on every collection.
			mazeController.GetFollower ().Rejoice ();
			if (isArtefact) {
				mazeController.CollectKey ();
			}
			else {
				mazeController.CollectKey ();
			}

			if (pickupEffect)
			{
				ParticleSystem refEffect = Minotia.Pool.Pool.Spawn<ParticleSystem> (pickupEffect, transform.position, transform.rotation);
				// Parented to the player so the effect follows them. The pool takes it back after
				// 5 seconds.
				refEffect.transform.parent = player.transform;
				refEffect.transform.localPosition = new Vector3 (0, 0.5f, 0); // This adjusts the emitter to be positioned at the center of Chlobots body
				refEffect.transform.localRotation = Quaternion.identity;
				Minotia.Pool.Pool.Despawn <Transform> (refEffect.transform, 5);
			}


			// Cleared so FixedUpdate stops any movement still running after collection.
			isCurrentArtefact = false;
			AnalyticsManager.OnPickUp (mazeController.GetMazeInfo().levelId, mazeController.GetMazeAttempts(), this.GetType().ToString(), new Color());
			TutorialManager.TriggerEvent (Dalvizo.GameEvent.ITEM_PICKUP, true, new object[]{this.GetType().ToString()});
			// Always passes silent false and originalTrigger true, whatever this call received.
			// The base then handles inventory or effects and despawns the item or flies it to the
			// screen.
			base.Trigger (player, ic, mc, false, true);
		}

		#region Movement

		/// <summary>
		/// This method is used for moving the artefact to a new location it is hovering.
		/// </summary>
		/// <param name="d">The location to be moved to.</param>
		public void MoveToLocation(Vector3 d, bool instant = false)
		{
			// Instant moves set the position directly and leave destination and isMoving as they
			// were.
			if (instant)
				transform.position = d;
			else 
			{
				destination = d;
				isMoving = true;
			}
		}

		/// <summary>
		/// Called every fixed framerate frame. This method is used for moving the artefact to a new location it is hovering.
		/// </summary>
		private void FixedUpdate()
		{
			// Stops when the artefact is hidden or close enough. For example, 0.05 units from the
			// destination counts as arrived.
			if (!isCurrentArtefact || Vector3.Distance (transform.position, destination) <= 0.1f) {
				CachedRigidbody.velocity = Vector3.zero;
				isMoving = false;
			} else if (isMoving) {
				// Example: destination 5 units along +x, speed 10, current velocity zero gives
				// deltaVelocity (10,0,0). With a 0.02 s step that is a 0.2 unit move. Any existing
				// velocity is subtracted, so it shortens the step.
				direction = (destination - transform.position).normalized;
				targetVelocity = direction * movementSpeed;
				deltaVelocity = targetVelocity - CachedRigidbody.velocity;
				CachedRigidbody.MovePosition (CachedRigidbody.position + deltaVelocity * Time.deltaTime);
				// Keeps only the horizontal part of the velocity after the move.
				CachedRigidbody.velocity = new Vector3 (CachedRigidbody.velocity.x, 0, CachedRigidbody.velocity.z);
			} else {
				// The artefact is visible and away from the destination but has no move pending,
				// so all spin and drift are cleared.
				CachedRigidbody.angularVelocity = Vector3.zero;
				CachedRigidbody.velocity = Vector3.zero;
			}
		}

		#endregion
	}
}
