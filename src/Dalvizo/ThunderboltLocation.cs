/*
 * Links a spawn spot to its Thunderbolt, passes the maze and inventory controllers through, shows
 * or hides the bolt on request, and tracks whether the player stands inside its trigger.
 */
using UnityEngine;

namespace Dalvizo {
	public class ThunderboltLocation : MonoBehaviour {

		public IMazeController mazeController;
		public IInventoryController inventoryController;
		public Tile mTile;
		[System.NonSerialized]
		public GameObject bolt;
		public Thunderbolt thunderbolt;

		[System.NonSerialized]
		public bool blocked;

		public void Inject (IInventoryController ic, IMazeController mc) {
			mazeController = mc;
			inventoryController = ic;
			// Uses the bolt object's component when no thunderbolt was assigned, as Show and Hide do.
			if (!thunderbolt && bolt) {
				thunderbolt = bolt.GetComponent<Thunderbolt> ();
			}
			if (thunderbolt) {
				thunderbolt.Inject(ic,mc);
			}
		}

		/// <summary>
		/// Does nothing when neither thunderbolt nor bolt is set.
		/// </summary>
		public void ShowThunderbolt(){
			if (!thunderbolt && bolt) {
				thunderbolt = bolt.GetComponent<Thunderbolt> ();
			}
			if (thunderbolt) {
				thunderbolt.Show ();
			}
		}

		public void HideThunderbolt(){
			if (!thunderbolt && bolt) {
				thunderbolt = bolt.GetComponent<Thunderbolt> ();
			}
			if (thunderbolt) {
				thunderbolt.Hide ();
			}
		}

		public void OnTriggerEnter(Collider col){
			if (col.GetComponent<Player> ()) {
				// blocked stays true while a Player collider is inside and clears when it leaves.
				blocked = true;
			}
		}

		public void OnTriggerExit(Collider col){
			if (col.GetComponent<Player> ()) {
				blocked = false;
			}
		}

	}

}
