/*
 * Stores a list of loot items in an asset. GetItem picks one at random, or returns null when the
 * list is empty.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Dalvizo
{
    public class LootItemList : ScriptableObject
    {
        public List<LootItem> items = new List<LootItem>();

        public LootItem GetItem()
        {
            if (items.Count == 0)
            {
                return null;
            }
            else
            {
                System.Random random = new System.Random();
                // Next's upper bound is exclusive. With 3 items it returns index 0, 1 or 2.
                return items[random.Next(0, items.Count)];
            }
        }
    } 
}
