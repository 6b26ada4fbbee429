/*
 * A loot coin that blinks in a loop until collected. It stays visible for activeTime seconds, then
 * hidden for inactiveTime, with optional pooled particle effects at each switch. When a Player
 * touches it, the loop stops, the pickup effect is attached to the player and the coin returns to
 * the pool. Its OnTriggerEnter replaces LootItem's, so no power-up is used.
 */
using UnityEngine;
using System.Collections;
using Minotia.Pool;

namespace Dalvizo
{
	public class Coin : LootItem
	{
		
		public int coinValue = 10;
		public float activeTime = 10;
		public float inactiveTime = 5;
		private bool isAlive = true;
		
		public ParticleSystem appearEffect;
		public ParticleSystem disappearEffect;
		
		private Renderer mRenderer;
		private Collider mCollider;

		public void Start()
		{
			mRenderer = GetComponent<Renderer>();
			mCollider = GetComponent <Collider>();
			// Started by name so that StopCoroutine("Alive") in OnTriggerEnter can stop it.
			if (isAlive)
				StartCoroutine("Alive");
		}
		
		public IEnumerator Alive()
		{
			while(isAlive)
			{
				ParticleSystem refInactiveEffect = null;
				ParticleSystem refActiveEffect = null;
				
				// The visible phase comes first.
				yield return new WaitForSeconds (activeTime);
				
				if(disappearEffect)
					refInactiveEffect = Minotia.Pool.Pool.Spawn<ParticleSystem>(disappearEffect, transform.position, transform.rotation);
				
				// The coin cannot be collected while hidden.
				mRenderer.enabled = false;
				mCollider.enabled = false;
				
				if(refInactiveEffect && refInactiveEffect)
					Minotia.Pool.Pool.Despawn<Transform> (refInactiveEffect.transform, inactiveTime);
				
				// With the defaults, each cycle is 10 s visible followed by 5 s hidden.
				yield return new WaitForSeconds (inactiveTime);
				
				if (appearEffect)
					refActiveEffect = Minotia.Pool.Pool.Spawn<ParticleSystem> (appearEffect, transform.position, transform.rotation);
				
				mRenderer.enabled = true;
				mCollider.enabled = true;
				
				// Each effect is returned to the pool after the length of the phase it starts.
				if (refActiveEffect)
					Minotia.Pool.Pool.Despawn<Transform> (refActiveEffect.transform, activeTime);
				
				
				// Waits one extra frame before the next cycle. The loop ends once isAlive is
				// false.
				yield return null;
				
			}
		}

		public override void OnTriggerEnter(Collider col)
		{
			if (col.GetComponent<Player> ()) 
			{				
				// Cleared as well as stopping the coroutine, so the loop condition also fails.
				isAlive = false;
				StopCoroutine ("Alive");
				
				if (pickupEffect)
				{
					ParticleSystem refEffect = Minotia.Pool.Pool.Spawn<ParticleSystem> (pickupEffect, transform.position, transform.rotation);
					refEffect.transform.parent = col.transform;
					refEffect.transform.localPosition = new Vector3 (0, 0.5f, 0); // This adjusts the emitter to be positioned at the center of Chlobots body
					refEffect.transform.localRotation = Quaternion.identity;
					Minotia.Pool.Pool.Despawn <Transform> (refEffect.transform, 5);
				}

				Minotia.Pool.Pool.Despawn<Transform> (transform, 0);
			}
		}
	}
}
