/*
 * An asset listing items to draw pickups from. GetItemPickup returns null for an empty list. It
 * uses weightMap when weighting is requested and the map is non-empty, and otherwise takes any
 * listed item's prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dalvizo
{
  public class ItemList : ScriptableObject
  {
    public List<ItemData> itemData = new List<ItemData>();
    public List<int> weightMap = new List<int>() { 1 };

    public ItemPickup GetItemPickup(bool weighted = false)
    {
      if(itemData.Count == 0)
      {
        return null;
      }
      else if(weighted && weightMap.Count != 0)
      {
        return WeightedRandomElement.RandomElement(itemData, weightMap).pickupPrefab;
      }
      else
      {
        return itemData.RandomElement().pickupPrefab;
      }
    }
  }
}
