/*
 * On a successful roll, asks the inventory to double coin gain for duration.
 */
using UnityEngine;

namespace Dalvizo
{
	public class DoubleCoins : PowerUp 
	{
		public override void Init()
		{
			if (!Succeeded) { return; }

			InventoryManager.Instance.DoubleCoinGain(duration);
		}
	}
}
