/*
 * Holds the PowerUp components on its GameObject, which the RequireComponent attributes supply
 * with one of each listed type, and triggers one by string identifier or item name. Start caches
 * the components, so UsePowerUp finds nothing before Start has run. The Instance getter reuses a
 * manager found in the scene or creates a bare one. Test keys map number keys to fixed inventory
 * slots.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dalvizo
{
	[RequireComponent(typeof(DetectArtefacts))]
	[RequireComponent(typeof(IncreasedMovement))]
	[RequireComponent(typeof(ShowPath))]
	[RequireComponent(typeof(TimeExtension))]
	[RequireComponent(typeof(DoubleCoins))]
	[RequireComponent(typeof(DetectTreasure))]
	[RequireComponent(typeof(PreviousLocationTrail))]
	public class PowerUpManager : MonoBehaviour 
	{
		protected static PowerUpManager instance;
		/// <summary>
		/// Finds a manager in the scene, or creates one on a new object named
		/// "_Dalvizo.PowerUpManager".
		/// </summary>
		public static PowerUpManager Instance
		{
			get 
			{
				if (!instance)
				{
					// A manager created here gets its required power-up components added by Unity
					// with default field values, so their identifiers stay empty unless set later.
					instance = (PowerUpManager)FindObjectOfType(typeof(PowerUpManager));
					
					if (!instance)
					{
						GameObject container = new GameObject("_" + typeof(PowerUpManager).ToString());
						instance = container.AddComponent<PowerUpManager>();
					}
				}
				return instance;
			}
		}

		[SerializeField]
		private bool allowTestKeys = false;

		private List<PowerUp> powerUps = new List<PowerUp>();

		// Use this for initialization
		public void Start () 
		{
			powerUps = GetComponents<PowerUp>().ToList();
		}

		public void UsePowerUp(string id)
		{
			foreach (PowerUp p in powerUps)
			{
				// Only the first component with a matching identifier runs, so duplicate
				// identifiers shadow later components.
				if (p.identifier == id)
				{
					p.Init();
					return;
				}
			}

			Debug.LogWarning ("No Power Up with identifier matching '" + id + "' could be found.");
		}

		public void UsePowerUp(ItemData data)
		{
			foreach (PowerUp p in powerUps)
			{
				if (p.identifier == data.descriptiveName)
				{
					p.Init();
					return;
				}
			}
			
			Debug.LogWarning ("No Power Up with identifier matching '" + data.descriptiveName + "' could be found.");
		}
		
		// Update is called once per frame
		public void Update () 
		{
			if (allowTestKeys)
			{
				// Keys 1 to 8 use inventory slots 2 to 9, so the items list needs at least ten
				// entries for every key to resolve.
				if (Input.GetKeyDown (KeyCode.Alpha1)) { UsePowerUp(InventoryManager.Instance.items[2].itemData); }
				if (Input.GetKeyDown (KeyCode.Alpha2)) { UsePowerUp(InventoryManager.Instance.items[3].itemData); }
				if (Input.GetKeyDown (KeyCode.Alpha3)) { UsePowerUp(InventoryManager.Instance.items[4].itemData); }
				if (Input.GetKeyDown (KeyCode.Alpha4)) { UsePowerUp(InventoryManager.Instance.items[5].itemData); }
				if (Input.GetKeyDown (KeyCode.Alpha5)) { UsePowerUp(InventoryManager.Instance.items[6].itemData); }
				if (Input.GetKeyDown (KeyCode.Alpha6)) { UsePowerUp(InventoryManager.Instance.items[7].itemData); }
				if (Input.GetKeyDown (KeyCode.Alpha7)) { UsePowerUp(InventoryManager.Instance.items[8].itemData); }
				if (Input.GetKeyDown (KeyCode.Alpha8)) { UsePowerUp(InventoryManager.Instance.items[9].itemData); }
			}
		}
	}
}
