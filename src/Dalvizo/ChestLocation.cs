/*
 * Holds a possible chest and item spawn point, with its item list and a percentage chance of
 * spawning.
 */
using UnityEngine;

namespace Dalvizo
{
	public class ChestLocation : MonoBehaviour
	{
		[System.NonSerialized]
		public ItemChest chest;
		[System.NonSerialized]
		public ItemPickup item;
		public ItemList itemList;

		[Range(0, 100)] public float spawnChance = 75;
		public bool CanSpawnChest
		{
			// Each read draws a new random value. With spawnChance 75, Random.value must be below
			// 0.75, so about three reads in four return true.
			get { return Random.value < (spawnChance / 100); }
		}
	}
}
