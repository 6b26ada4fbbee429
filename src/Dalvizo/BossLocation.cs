using UnityEngine;
using Minotia.Pool;

namespace Dalvizo
{
	/// <summary>
	/// Spawn point for a boss; the tile is handed to the boss's Inject together with the
	/// controllers.
	/// </summary>
	public class BossLocation : MonoBehaviour
	{
		public IMazeController mazeController;
		public IInventoryController inventoryController;
		public Tile mTile;

		//*NOTE: The variable "boss" is a GameObject so that no behaviours are initialised
		//		 until this script chooses to initialise it
		[System.NonSerialized]
		public GameObject boss;
		public Boss behavior;

		[System.NonSerialized]
		public bool blocked;

		public void Inject(IInventoryController ic, IMazeController mc)
		{
			mazeController = mc;
			inventoryController = ic;

			// Needs behavior assigned; the boss gets this location's tile, so mTile must be set
			// before Inject.
			behavior.Inject (ic, mc, mTile);
		}

	}
}
