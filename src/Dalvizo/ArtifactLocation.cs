/*
 * Marks a maze spot that holds an artefact. It passes the injected controllers on to that
 * artefact, shows or hides it on request, and tracks whether a player is standing in its trigger.
 */
using UnityEngine;
using Minotia.Pool;

namespace Dalvizo
{
	public class ArtifactLocation : MonoBehaviour
	{
		public IMazeController mazeController;
		public IInventoryController inventoryController;
		public Tile mTile;

		//*NOTE: The variable "key" is a GameObject so that no behaviours are initialised
		//		 until this script chooses to initialise it
		[System.NonSerialized]
		public GameObject key;
		/// <summary>
		/// May be unset. ShowArtefact and HideArtefact fill it from key's Artefact component when
		/// needed.
		/// </summary>
		public Artefact artefact;

		[System.NonSerialized]
		public bool blocked;

		public void Inject(IInventoryController ic, IMazeController mc)
		{
			mazeController = mc;
			inventoryController = ic;

			// Requires artefact to be assigned. Its Inject also starts the artefact's despawn
			// timer when one is configured.
			artefact.Inject (ic, mc);
		}

		public void ShowArtefact ()
		{
			// Resolves the artefact lazily from key. If there is neither, the call does nothing.
			if (!artefact && key) {
				artefact = key.GetComponent<Artefact> ();
			}

			if (artefact) {
				artefact.Show ();
			}
		}
		public void HideArtefact ()
		{
			if (!artefact && key) {
				artefact = key.GetComponent<Artefact> ();
			}

			if (artefact) {
				artefact.Hide ();
			}
		}

		public void OnTriggerEnter(Collider col) 
		{
			if(col.GetComponent<Player>()) {
				// True only while a Player collider is inside this trigger. It is cleared on exit.
				blocked = true;
			}
		}
		public void OnTriggerExit(Collider col) 
		{
			if (col.GetComponent<Player>()) {
				blocked = false;
			}
		}

	}
}
