/*
 * Returns the chest to the pool with no delay as soon as a Player enters its trigger.
 */
using UnityEngine;
using Minotia.Pool;

namespace Dalvizo
{
	public class Chest : MonoBehaviour
	{
		public int coinValue;
		public InventoryItem[] contents;

		private void OnTriggerEnter(Collider col)
		{
			if (col.GetComponent<Player> ()) {
				if (coinValue > 0) {
				}
				if (contents.Length > 0) {
				}
				Minotia.Pool.Pool.Despawn<Transform> (this.transform, 0);
			}
		}

	}
}
