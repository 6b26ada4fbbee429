/*
 * On entering a Player's trigger, uses the power-up named by item, attaches the pickup effect to
 * the player at effectVerticaloffset and returns itself to the pool.
 */
using UnityEngine;

namespace Dalvizo
{
	public class LootItem : MonoBehaviour
	{	
		public ParticleSystem pickupEffect; 
		public InventoryItem item;

		/// <summary>
		/// Height of the effect above the player's origin, in the player's local space.
		/// </summary>
		public float effectVerticaloffset = 0.75f;

		public virtual void OnTriggerEnter(Collider col)
		{
			if (col.GetComponent<Player> ()) 
			{
				if (item) 
				{
					// The power-up is used the moment the item is touched.
					PowerUpManager.Instance.UsePowerUp (item.details.identifier);
				}

				if (pickupEffect)
				{
					ParticleSystem refEffect = Minotia.Pool.Pool.Spawn<ParticleSystem> (pickupEffect, transform.position, transform.rotation);
					refEffect.transform.parent = col.transform;
					refEffect.transform.localPosition = new Vector3 (0, effectVerticaloffset, 0); // This adjusts the emitter to be positioned at the center of Chlobots body
					refEffect.transform.localRotation = Quaternion.identity;
					Minotia.Pool.Pool.Despawn <Transform> (refEffect.transform, 5);
				}

				Minotia.Pool.Pool.Despawn<Transform> (transform, 0);
			}
		}
	}
}
