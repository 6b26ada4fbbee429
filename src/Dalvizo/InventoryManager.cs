/*
 * Holds a scene-wide inventory singleton and the serializable slot and element records it uses.
 * Instance finds an existing component or creates one on a new GameObject. The static Coins and
 * Lives properties read slots 0 and 1 of its items list, and only these two values go to and from
 * PlayerPrefs. Enabling the component loads them, disabling it saves them, and DoubleCoinGain sets
 * a modifier to 2 for a given time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dalvizo
{
    /// <summary>
    /// Pairs an ItemData with how many the player holds, and both constructors start the count at
    /// 0.
    /// </summary>
    [System.Serializable]
    public class ItemSlot
    {
        public ItemData itemData;
        public int count;

        public ItemSlot()
        {
            count = 0;
        }

        public ItemSlot(ItemData data)
        {
            itemData = data;
            count = 0;
        }
    }

    public class InventoryItem : MonoBehaviour
    {
        public InventoryElement details;
    }


    public class InventoryManager : MonoBehaviour
    {
        // Private Data
        const int COIN_CAPACITY = int.MaxValue;
        const int LIVES_CAPACITY = 999;

        protected static InventoryManager instance;

        private int coins;
        private float coinGainDuration;

        public List<ItemSlot> items = new List<ItemSlot>();
        public List<InventoryElement> globalItems = new List<InventoryElement>();
        public List<InventoryElement> sceneItems = new List<InventoryElement>();

        /// <summary>
        /// Accesses the Instance singleton.  This provides static access to the Instance singleton.
        /// </summary>
        public static InventoryManager Instance
        {
            get
            {
                // Comparing to false uses Unity's object bool conversion, so a destroyed instance
                // counts as missing and is looked up again.
                if (instance == false)
                {
                    // no _inventory yet, it hasn't been loaded, so let's find it and see!
                    instance = (InventoryManager)FindObjectOfType(typeof(InventoryManager));
    
                    if (instance == false)
                    {
                        // If none exists in the scene, a new GameObject is created. Its item list
                        // starts empty, so Coins and Lives add the slots they need.
                        GameObject go = new GameObject("_" + typeof(InventoryManager).ToString());
                        instance = go.AddComponent<InventoryManager>();
                    }   
                }
                return instance;
            }
        }

        private int coinGainModifier = 1;
        private int lives = 5;

        public void OnEnable()
        {
            Load();
        }

        public void OnDisable()
        {
            Save();
        }

        public void DoubleCoinGain(float duration)
        {
            this.coinGainDuration = duration;
            // Stopping by name first restarts the timer, so a second call replaces the remaining
            // time instead of stacking with it.
            StopCoroutine("DoubleCoinGainCoroutine");
            StartCoroutine("DoubleCoinGainCoroutine");
        }

        public IEnumerator DoubleCoinGainCoroutine()
        {
            coinGainModifier = 2;
            yield return new WaitForSeconds(coinGainDuration);
            coinGainDuration = 0;
            coinGainModifier = 1;
        }

        public static int Coins
        {
            get { return CoinLifeSlots()[0].count; }
            set { CoinLifeSlots()[0].count = value; }
        }

        public static int Lives
        {
            get { return CoinLifeSlots()[1].count; }
            set { CoinLifeSlots()[1].count = value; }
        }

        private static List<ItemSlot> CoinLifeSlots()
        {
            List<ItemSlot> list = Instance.items;
            // Pads the list with empty slots so that indexes 0 and 1 exist. These padded slots
            // have a null ItemData.
            while (list.Count < 2)
            {
                list.Add(new ItemSlot());
            }
            return list;
        }

        public static void AddItem(ItemData data, int count = 1)
        {
            for (int i = 0; i < Instance.items.Count; ++i)
            {
                if (data == Instance.items[i].itemData)
                {
                    // Max(count, 1) turns a count of 0 or less into 1, and only the first matching
                    // slot changes.
                    Instance.items[i].count = Instance.items[i].count + Mathf.Max(count, 1);
                    return;
                }
            }
            Debug.LogWarning("The Inventory Manager doesn't contain a definition for '" + data + "', if you want to be able to use this item it needs to be added into the items list on the Inventory Manager first.");
        }

        public static void RemoveItem(ItemData data, int count = 1)
        {
            for (int i = 0; i < Instance.items.Count; ++i)
            {
                if (data == Instance.items[i].itemData)
                {
                    // The count is floored at zero, and the first matching slot wins.
                    Instance.items[i].count = Mathf.Max(Instance.items[i].count - count, 0);
                    return;
                }
            }
            Debug.LogWarning("The Inventory Manager doesn't contain a definition for '" + data + "', if you want to be able to use this item it needs to be added into the items list on the Inventory Manager first.");
        }

        public static void ClearAllItems()
        {
            for (int i = 0; i < Instance.items.Count; ++i)
            {
                // Counts are zeroed in memory only, and nothing is written until Save.
                Instance.items[i].count = 0;
            }
            Debug.LogWarning("All items have been permanently removed from the player's inventory!");
        }


        public static void Save()
        {
            // Only coins and lives are persisted; the other slot counts are not stored.
            PlayerPrefs.SetInt("iCoins", Coins);
            PlayerPrefs.SetInt("iLives", Lives);
            PlayerPrefs.Save();
        }

        public static void Load()
        {
            // Both element lists are emptied on each Load, including the one triggered by every
            // OnEnable.
            Instance.globalItems.Clear();
            Instance.sceneItems.Clear();

            // Missing keys read as 0 coins and 0 lives.
            Coins = PlayerPrefs.GetInt("iCoins", 0);
            Lives = PlayerPrefs.GetInt("iLives", 0);
        }
    }

    [System.Serializable]
    public class InventoryElement
    {
        public string identifier;
        public string description;
        public int count;
        public string icon;
        /// <summary>
        /// The cost defaults to 100 when it is not set in the inspector or in code.
        /// </summary>
        public int cost = 100;
    }
}
