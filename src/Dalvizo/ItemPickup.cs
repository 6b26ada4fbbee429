/*
 * Serves as the base for world items collected when a Player touches them. Inject stores the
 * controllers and may start a despawn timer. OnEnable resets pooled state, and OnDisable puts
 * child positions back as recorded at enable. Trigger either adds the item to the inventory, with
 * extra clones when the coin multiplier is above 1, or applies an item effect through the
 * follower. It then raises OnItemCollectedEvent and either flies the item to a screen corner or
 * despawns it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Dalvizo
{
	/// <summary>
	/// The code also calls GetComponent&lt;Animator&gt;, so an Animator must be present too.
	/// </summary>
	[RequireComponent(typeof(SphereCollider))]
	public class ItemPickup : MinotiaBehaviour
	{
		public ItemData itemData;
		public bool addToInventory;

		public IInventoryController inventoryController;
		public IMazeController mazeController;

		private SphereCollider _sCol;
		private SphereCollider sCol
		{
			get
			{
				if (_sCol == null)
					_sCol = GetComponent<SphereCollider> ();
				return _sCol;
			}
			set
			{
				_sCol = value;
			}
		}

		/// <summary>
		/// Only OnEnable sets this in the code shown. It gates the collection ending in Trigger.
		/// </summary>
		private bool existsInWorldSpace;

		[SerializeField]
		private bool moveToScreenSpace;
		[SerializeField]
		private Vector2 screenSpaceTarget = new Vector2(0.05f, 0.95f);

		[SerializeField]
		private ParticleSystem screenExplodeEffect;

		/// <summary>
		/// Seconds before the item despawns on its own. Zero or less means it never does.
		/// </summary>
		[SerializeField]
		private float despawnAfter;

		/// <summary>
		/// Direct children's local positions, captured on each enable.
		/// </summary>
		Dictionary<Transform, Vector3> originalPos = new Dictionary<Transform, Vector3>();


		public void Inject(IInventoryController ic, IMazeController mc)
		{
			inventoryController = ic;
			mazeController = mc;

			// Only positive values start the timer.
			if (despawnAfter > 0)
				StartCoroutine (DespawnIn (despawnAfter));
		}

		public void SetMoveToScreenSpace(bool move)
		{
			moveToScreenSpace = move;
		}

		IEnumerator DespawnIn(float time)
		{
			yield return new WaitForSeconds (time);
			GetComponent<Animator> ().SetTrigger("Despawn");
			// The collider is disabled so the item cannot be collected during the 2 s despawn
			// animation.
			GetComponent<Collider> ().enabled = false;
			yield return new WaitForSeconds (2);
			Minotia.Pool.Pool.Despawn<ItemPickup> (this, 0);
		}

		public void SetDespawnTime(float despawn)
		{
			despawnAfter = despawn;
		}

		public float GetDespawnTime()
		{
			return despawnAfter;
		}

		public event BasicDelegate OnItemCollectedEvent;

		public virtual void OnEnable()
		{
			existsInWorldSpace = true;
			sCol = GetComponent<SphereCollider> ();
			sCol.enabled = true;
			transform.localScale = Vector3.one;
			// Cleared first because pooled objects are enabled again, and Dictionary.Add throws on
			// a duplicate key.
			originalPos.Clear ();
			foreach (Transform item in transform) {
				originalPos.Add (item, item.localPosition);
			}
			GetComponent<Animator> ().SetTrigger("Spawn");
		}

		public virtual void OnDisable()
		{
			// Puts each child back at the position captured in OnEnable.
			foreach (Transform item in originalPos.Keys) {
				if(originalPos.ContainsKey(item))
					item.localPosition = originalPos[item];
			}
		}
		
		public virtual void OnTriggerEnter(Collider col)
		{
			Player targetPlayer = col.GetComponent<Player>();
			if (targetPlayer)
				Trigger (targetPlayer, inventoryController, mazeController);
		}

		public void DelayedTrigger(Player player, IInventoryController ic, IMazeController mc, float seconds, bool silent = false, bool originalTrigger = true)
		{
			// Runs on the player, so the delay survives even if this pickup is deactivated or
			// despawned first.
			player.StartCoroutine (DelayedTriggerRoutine (player, ic, mc, seconds, silent, originalTrigger));
		}

		private IEnumerator DelayedTriggerRoutine(Player player, IInventoryController ic, IMazeController mc, float seconds, bool silent = false, bool originalTrigger = true)
		{
			yield return new WaitForSeconds (seconds);
			Trigger (player, ic, mc, silent, originalTrigger);
		}

		public virtual void Trigger(Player player, IInventoryController ic, IMazeController mc, bool silent = false, bool originalTrigger = true)
		{
			// Replaces the injected controllers with the ones passed in.
			inventoryController = ic;
			mazeController = mc;

			// The tutorial event fires only while the player has control.
			if (itemData && player.GetCanControl())
				TutorialManager.TriggerEvent (Dalvizo.GameEvent.ITEM_PICKUP, true, new object[]{ itemData.descriptiveName });
			
			if (itemData && addToInventory)
			{
				if (itemData.collectSound.clip && !silent)
					itemData.collectSound.PlaySfx ();
				
				// Adds the template when one is set, otherwise itemData itself, in
				// itemData.amount.
				inventoryController.AddItem (itemData.template ? itemData.template : itemData, itemData.amount);

				// Only the first trigger grants extras, and the clones pass originalTrigger false
				// so they do not repeat this.
				if (originalTrigger && mazeController.GetChloeCoinMultiplier () > 1)
				{
					// The handler removes itself first, so it runs once per subscription.
					mazeController.GetFollower ().OnReleaseItemEvent += HandleOnReleaseExtraCoinEvent;
					mazeController.GetFollower ().Rejoice ();
				}

				if (itemData && itemData.applyParticle.particle)
				{
					Transform pickUpParticleTransform = Minotia.Pool.Pool.Spawn<Transform> (itemData.applyParticle.particle.transform, player.transform.position + itemData.applyParticle.offset, player.transform.transform.rotation);
					pickUpParticleTransform.parent = player.transform;
					// The particle lives for twice its own duration.
					Minotia.Pool.Pool.Despawn <Transform> (pickUpParticleTransform, itemData.applyParticle.particle.duration * 2);
				}
			}
			else if(itemData && !addToInventory)
			{
				if (itemData.collectSound.clip && !silent)
					itemData.collectSound.PlaySfx ();
				

				AnalyticsManager.OnPickUp (mazeController.GetMazeInfo ().levelId, mazeController.GetMazeAttempts (), itemData.descriptiveName, new Color ());


				// The effect is built on the follower's geometryObject, then injected, given the
				// item data and applied with this pickup.
				ItemEffect effectScript = itemData.ApplyEffectScript (mc.GetFollower ().geometryObject);

				if (effectScript) {
					effectScript.Inject (mazeController, inventoryController);
					effectScript.SetItemData (itemData);
					effectScript.Apply (this);
				}

				mc.GetFollower ().ItemPickedUp ();
			}

			if (existsInWorldSpace) {

				if (OnItemCollectedEvent != null) {
					OnItemCollectedEvent ();
				}

				// Either flies to the HUD, which despawns at the end, or despawns now.
				if (moveToScreenSpace)
					StartCoroutine (MoveToHeadsUpDisplay ());
				else
					Minotia.Pool.Pool.Despawn (transform, 0);
			}
		}

		private void HandleOnReleaseExtraCoinEvent()
		{
			mazeController.GetFollower ().OnReleaseItemEvent -= HandleOnReleaseExtraCoinEvent;

			// Example: a multiplier of 3 spawns clones for i=1 and i=2, so 3 credits in total.
			for (int i = 1; i < mazeController.GetChloeCoinMultiplier(); i++)
			{
				// Each clone spawns 0.75 units above the follower and triggers at once with the
				// player.
				ItemPickup clone = Minotia.Pool.Pool.Spawn<ItemPickup> (this, mazeController.GetFollower ().geometryObject.transform.position + new Vector3 (0, 0.75f, 0), Quaternion.identity);

				if (clone != null)
				{
					clone.Inject (inventoryController, mazeController);
					clone.Trigger (mazeController.GetPlayer (), inventoryController, mazeController, false, false);
				}
			}
		}

		public IEnumerator MoveToHeadsUpDisplay()
		{
			// moveSpeed grows by 1 unit/s every second. Scale drops by 1 per second and is clamped
			// to 0.5–1, so it reaches half size after about 0.5 s.
			float moveSpeed = 10f;
			float scale = 1f;
			bool tooFar = true;
			// Disabled so the item cannot be triggered again while it flies.
			sCol.enabled = false;

			while (tooFar)
			{
				// Recomputed each frame at depth 1 from the main camera, so the target follows
				// camera motion. The flight ends within 1 unit of it.
				Vector3 screenPos = new Vector3 (screenSpaceTarget.x * Screen.width, screenSpaceTarget.y * Screen.height, 1);
				Vector3 worldPos = Camera.main.ScreenToWorldPoint (screenPos);

				transform.position = Vector3.MoveTowards (transform.position, worldPos, moveSpeed*Time.deltaTime);

				moveSpeed += Time.deltaTime;

				scale = Mathf.Clamp (scale - Time.deltaTime, .5f, 1);
				transform.localScale = Vector3.one * scale;
			
				if (Vector3.Distance (transform.position, worldPos) < 1)
					tooFar = false;

				yield return null;
			}

			// Credits itemData.amount coins. Without item data, anything but a Thunderbolt counts
			// as an artefact.
			if (itemData)
				mazeController.CollectCoin (itemData.amount);
			else if (GetType () != typeof(Thunderbolt))
				mazeController.CollectArtefact ();
			
			if (screenExplodeEffect)
			{
				ParticleSystem refExplodeEffect = Minotia.Pool.Pool.Spawn<ParticleSystem> (screenExplodeEffect, transform.position, transform.rotation);
				refExplodeEffect.transform.localPosition = transform.localPosition;
				refExplodeEffect.transform.localRotation = Quaternion.identity;
				Minotia.Pool.Pool.Despawn<Transform> (refExplodeEffect.transform, 5);
			}

			Minotia.Pool.Pool.Despawn<Transform> (transform, 0);
		}


	}
}
