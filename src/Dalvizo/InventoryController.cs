/*
 * Keeps the player's item counts, lives and lottery timer, and persists them in PlayerPrefs.
 * Initialize builds one slot per entry of the Inventory/Items resource in asset order, then Load
 * reads counts and timestamps. Tick runs every frame, refilling lives on a 30-minute timer and
 * reopening the lottery after 24 hours. Every count change goes through Save, which writes all
 * counts and raises OnInventoryChangeEvent. Slots are addressed by fixed index, so the getters
 * rely on the asset's item order.
 */
using System;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using Minotia.Controller;

namespace Dalvizo
{
    public class InventoryController : IInitializable, ITickable, IInventoryController
    {
        const int MAX_ITEM_COUNT = int.MaxValue;
        const int DEFAULT_COIN_COUNT = 500;
        const int DEFAULT_LIVES_COUNT = 5;

        /// <summary>
        /// The index positions used below are 0 for coins, 1 for lives, 2 to 10 for powerups, 11
        /// for the coin doubler, and 12 and 13 for the 10- and 50-coin items.
        /// </summary>
        private List<ItemSlot> items = new List<ItemSlot>();

        public const float HEART_COOLDOWN_MINS = 30;
        public const float LOTTERY_COOLDOWN_HRS = 24;
        public const int MAX_LIVES = 5;

        /// <summary>
        /// This is the reference time for the life refill. It is moved forward or back so that now
        /// minus this value is the time already earned toward the next life.
        /// </summary>
        private DateTime heartLastTime;
        private DateTime lotteryLastTime;

        private float heartRespawnPercentage;
        private float lotteryRespawnPercentage;

        public event BasicDelegate OnInventoryChangeEvent;
        public event BasicDelegate OnCoinCountIncreasedEvent;

        private int coinMultiplier = 1;
        private int baseCoinValue = 1;
        
        private bool lotteryAvailable = true;

        public void Initialize()
        {
            // The per-coin value is read once at startup, and GetBaseCoinValue doubles it while a
            // coin doubler is owned.
            baseCoinValue = PlayerPrefs.GetInt("BASE_COIN_VALUE", 1);

            var itemList = Resources.Load("Inventory/Items", typeof(ItemList)) as ItemList;
            if (!itemList)
            {
                Debug.LogError("No item list could be found in resources.");
            }
            for (int i = 0; i < itemList.itemData.Count; ++i)
            {
                items.Add(new ItemSlot(itemList.itemData[i]));
            }

            // Load must come after the slots exist, because it reads one PlayerPrefs key per slot.
            Load();
        }

        public void Tick()
        {
            TrackLifeTimer();
        }

        public void TrackLifeTimer()
        {
            // track time to next life
            if (GetLives() < MAX_LIVES)
            {
                float timeSinceLastHeartLost = GetTimeSinceLastHeartLost();
                if (timeSinceLastHeartLost >= HEART_COOLDOWN_MINS)
                {
                    // Grants one life per full 30 minutes elapsed while below the cap. For
                    // example, 2 lives and 65 minutes gives 3 lives, then 4, leaving 5 minutes
                    // over.
                    while (timeSinceLastHeartLost >= HEART_COOLDOWN_MINS &&
                           GetLives() < MAX_LIVES)
                    {
                        AddLife();
                        timeSinceLastHeartLost -= HEART_COOLDOWN_MINS;
                    }
    
                    // update last time
                    if (GetLives() < MAX_LIVES)
                    {
                        // Keeps the leftover time. In the example above the clock is set 5 minutes
                        // in the past, so the bar shows 5/30, about 0.17.
                        heartLastTime = System.DateTime.Now.AddMinutes(-timeSinceLastHeartLost);
                    }
                    else
                    {
                        // At full lives the clock is parked exactly one cooldown back, so the
                        // percentage reads 1, and a later lost life restarts it through SetLives.
                        heartLastTime = System.DateTime.Now.AddMinutes(-HEART_COOLDOWN_MINS);
                        timeSinceLastHeartLost = HEART_COOLDOWN_MINS;
                    }
                    PlayerPrefs.SetString("LAST_LIFE", heartLastTime.ToString());
                    PlayerPrefs.Save();
                }
                // Clamp01 holds the bar at 0 when the stored time lies in the future, for example
                // after the device clock is moved back.
                heartRespawnPercentage = Mathf.Clamp01(timeSinceLastHeartLost / HEART_COOLDOWN_MINS);
            }

            // track time to next lottery
            if (!lotteryAvailable)
            {
                float timeSinceLastLottery = GetTimeSinceLastLottery();
                // This only ever flips the flag to true; apart from Load, only SetLotteryAvailable
                // sets it false.
                if (timeSinceLastLottery >= LOTTERY_COOLDOWN_HRS)
                {
                    lotteryAvailable = true;
                }
                // The percentage updates only while the lottery is closed, and keeps its last
                // value once it opens.
                lotteryRespawnPercentage = Mathf.Clamp01(timeSinceLastLottery / LOTTERY_COOLDOWN_HRS);
            }
        }

        public int GetCoins() { return items[0].count; }
        public ItemData GetCoinData() { return items[0].itemData; }
        public ItemData Get10CoinData() { return items[12].itemData; }
        public ItemData Get50CoinData() { return items[13].itemData; }

        public int GetLives() { return items[1].count; }

        public float GetHeartCooldownPercentage() { return heartRespawnPercentage; }
        public float GetLotteryCooldownPercentage() { return lotteryRespawnPercentage; }

        /// <summary>
        /// Returns the minutes remaining until the next life, clamped to 0..30. For example, 12
        /// minutes elapsed gives 18.
        /// </summary>
        public float GetHeartCooldown() { return Mathf.Clamp(HEART_COOLDOWN_MINS - GetTimeSinceLastHeartLost(), 0, HEART_COOLDOWN_MINS); }
        float GetTimeSinceLastHeartLost() { return (float)(System.DateTime.Now - heartLastTime).TotalMinutes; }
        public float GetLotteryCooldown() { return Mathf.Clamp(LOTTERY_COOLDOWN_HRS - GetTimeSinceLastLottery(), 0, LOTTERY_COOLDOWN_HRS); }
        float GetTimeSinceLastLottery() { return (float)(System.DateTime.Now - lotteryLastTime).TotalHours; }

        public ItemData GetLivesData() { return items[1].itemData; }

        public void SetCoins(int count)
        {
            items[0].count = count;
            Save();
        }

        public void SetLives(int count)
        {
            // Only a drop from exactly MAX_LIVES starts the refill clock at now. Drops from lower
            // counts keep the timer that is already running.
            if (items[1].count == MAX_LIVES && count < MAX_LIVES)
            {
                heartLastTime = System.DateTime.Now;
                PlayerPrefs.SetString("LAST_LIFE", heartLastTime.ToString());
            }
            items[1].count = count;
            Save();
            // This is called after Save, so the new count is already stored when it runs.
            NotificationManager.LivesChanged();
        }

        public void ResetHeartCounter()
        {
            // Sets the clock one full cooldown back without saving it. If lives are below the cap,
            // the next TrackLifeTimer grants a life.
            this.heartLastTime = System.DateTime.Now.AddMinutes(-HEART_COOLDOWN_MINS);
            this.heartRespawnPercentage = 1.0f;
        }

        public void SetLotteryAvailable(bool status)
        {
            if (this.lotteryAvailable != status)
            {
                // Only an actual change to unavailable stamps LAST_LOTTERY, and reopening keeps
                // the old stamp. The flag itself is not stored, because Load rebuilds it from the
                // stamp.
                if (!status)
                {
                    this.lotteryLastTime = System.DateTime.Now;
                    PlayerPrefs.SetString("LAST_LOTTERY", System.DateTime.Now.ToString());
                }
            }

            this.lotteryAvailable = status;
            Save();
        }

        public int GetHermesElixirCount() { return items[2].count; }
        public ItemData GetHermesElixirData() { return items[2].itemData; }
        public int GetAriadnesStringCount() { return items[3].count; }
        public ItemData GetAriadnesStringData() { return items[3].itemData; }
        public int GetEyeOfPlutusCount() { return items[4].count; }
        public ItemData GetEyeOfPlutusData() { return items[4].itemData; }
        public int GetMidasTouchCount() { return items[5].count; }
        public ItemData GetMidasTouchData() { return items[5].itemData; }
        public int GetAthenasWayCount() { return items[6].count; }
        public ItemData GetAthenasWayData() { return items[6].itemData; }
        public int GetKronosBlessingCount() { return items[7].count; }
        public ItemData GetKronosBlessingData() { return items[7].itemData; }
        public int GetAphroditesDesireCount() { return items[8].count; }
        public ItemData GetAphroditesDesireData() { return items[8].itemData; }
        public int GetTunnelVisionCount() { return items[9].count; }
        public ItemData GetTunnelVisionData() { return items[9].itemData; }
        public int GetHeightenedSensesCount() { return items[10].count; }
        public ItemData GetHeightenedSensesData() { return items[10].itemData; }

        public ItemData GetPowerupItemData(string itemName)
        {
            // Matching on display names is exact and case-sensitive, and any other string returns
            // null.
            switch (itemName)
            {
                case "Aphrodite's Desire":
                    return GetAphroditesDesireData();
                case "Ariadne's String":
                    return GetAriadnesStringData();
                case "Athena's Way":
                    return GetAthenasWayData();
                case "Eye Of Plutus":
                    return GetEyeOfPlutusData();
                case "Heightened Senses":
                    return GetHeightenedSensesData();
                case "Hermes' Elixir":
                    return GetHermesElixirData();
                case "Kronos' Blessing":
                    return GetKronosBlessingData();
                case "Midas Touch":
                    return GetMidasTouchData();
                case "Tunnel Vision":
                    return GetTunnelVisionData();
                default:
                    return null;
            }
        }

        public ItemData GetCoinItemData(string itemName)
        {
            switch (itemName)
            {
                case "Coin":
                    return GetCoinData();
                case "10 Coins":
                    return Get10CoinData();
                case "50 Coins":
                    return Get50CoinData();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Any nonzero count in slot 11 counts as owning the doubler.
        /// </summary>
        public bool HasCoinDoubler() { return items[11].count > 0; }

        public void AddLife()
        {
            Debug.LogWarning("Adding Life if possible: " + GetLives());
            if (GetLives() < MAX_LIVES)
            {
                SetLives(GetLives() + 1);
            }
            // This runs even when no life was added, so calling AddLife at the cap parks the clock
            // again and refreshes LAST_FULL_LIVES.
            if (GetLives() >= MAX_LIVES)
            {
                heartLastTime = System.DateTime.Now.AddMinutes(-HEART_COOLDOWN_MINS);
                PlayerPrefs.SetString("LAST_LIFE", heartLastTime.ToString());
                PlayerPrefs.SetString("LAST_FULL_LIVES", System.DateTime.Now.ToString());
            }
        }

        public void RemoveLife()
        {
            Debug.LogWarning("Removing Life if possible");
            if (GetLives() > 0)
            {
               SetLives(GetLives() - 1);
            }
        }

        public void AddItem(ItemData data, int count = 1)
        {
            // Counts below 1 return without saving, but an ItemData with no matching slot still
            // triggers Save after the loop.
            if (count < 1)
            {
                return;
            }

            int amount = count;
            for (int i = 0; i < items.Count; ++i)
            {
                if (data == items[i].itemData)
                {
                    if (data.isCurrency)
                    {
                        // The event fires before the coins are added, so listeners that read
                        // GetCoins at that moment see the old balance.
                        if (OnCoinCountIncreasedEvent != null)
                        {
                            OnCoinCountIncreasedEvent();
                        }
                        // For example, count 3, a base value of 1 doubled to 2 by the doubler, and
                        // a multiplier of 2 give 3 × 2 × 2 = 12 coins.
                        amount = amount * GetBaseCoinValue() * this.coinMultiplier;
                    }

                    if (data.isCurrency)
                    {
                        // Every item flagged isCurrency adds to slot 0 rather than to its own
                        // slot. Max(amount, 1) makes each call add at least one, for example when
                        // the multiplier is 0.
                        items[0].count = items[0].count + Mathf.Max(amount, 1);
                    }
                    else
                    {
                        items[i].count = items[i].count + Mathf.Max(amount, 1);
                    }

                    break;
                }
            }
            Save();
        }

        public void AddItemByUnibillID(string unibillId)
        {
            // There is no break here, so every slot whose uniBillId matches gets one unit, each
            // through AddItem and its own Save.
            for (int i = 0; i < items.Count; ++i)
            {
                if (unibillId == items[i].itemData.uniBillId)
                {
                    AddItem(items[i].itemData, 1);
                    Debug.Log("Adding item by unibillId: " + unibillId);
                }
            }
        }

        public void RemoveItem(ItemData data, int count = 1)
        {
            if (count < 1)
            {
                return;
            }

            for (int i = 0; i < items.Count; ++i)
            {
                if (data == items[i].itemData)
                {
                    // Only the first matching slot changes, and its count never goes below zero.
                    items[i].count = Mathf.Max(items[i].count - count, 0);
                    break;
                }
            }
            Save();
        }

        public void ClearAllItems()
        {
            for (int i = 0; i < items.Count; ++i)
            {
                items[i].count = 0;
            }
            Save();
        }

        public List<ItemSlot> GetItems()
        {
            // show only visible items
            List<ItemSlot> is2 = new List<ItemSlot>();
            foreach (ItemSlot iS in items)
            {
                if (iS.itemData.isShownInInventory)
                {
                    Debug.Log(iS.itemData.descriptiveName);
                    is2.Add(iS);
                }
            }
            return is2;
        }

        public int GetCount(ItemData item)
        {
            // Follows the template link recursively and counts the base item. An item whose
            // template is itself logs an error and returns int.MinValue.
            if (item.template)
            {
                if (item.template == item)
                {
                    Debug.LogError("ItemData.template cannot be a reference to the same ItemData as its base or the game could explode!");
                    return int.MinValue;
                }

                return GetCount(item.template);
            }
            else
            {
                foreach (ItemSlot slot in items)
                {
                    if (slot.itemData == item)
                    {
                        return slot.count;
                    }
                }

                return 0;
            }
        }

        public void Save()
        {
            for (int i = 0; i < items.Count; ++i)
            {
                // The key is the item name upper-cased with spaces turned into underscores, so
                // "Midas Touch" becomes MIDAS_TOUCH_COUNT. Load reads the same keys.
                PlayerPrefs.SetInt(items[i].itemData.name.ToUpper().Replace(" ", "_") + "_COUNT", items[i].count);
            }
            if (OnInventoryChangeEvent != null)
            {
                // Listeners run before PlayerPrefs.Save flushes to disk.
                OnInventoryChangeEvent();
            }
            PlayerPrefs.Save();
        }


        public void Load()
        {
            for (int i = 0; i < items.Count; ++i)
            {
                items[i].count = PlayerPrefs.GetInt(items[i].itemData.name.ToUpper().Replace(" ", "_") + "_COUNT", 0);
            }

            // FIRST_TIME defaults to 1, so a fresh install gets 500 coins and 5 lives once. The
            // coin grant passes through AddItem's currency scaling if the coin item is flagged
            // isCurrency.
            if (PlayerPrefs.GetInt("FIRST_TIME", 1) == 1)
            {
                AddItem(GetCoinData(), DEFAULT_COIN_COUNT);
                AddItem(GetLivesData(), DEFAULT_LIVES_COUNT);

                PlayerPrefs.SetInt("FIRST_TIME", 0);
                PlayerPrefs.Save();
            }

            // The defaults sit one full cooldown in the past, so a new player starts with a full
            // heart bar and an open lottery.
            DateTime emptyLastDataTime = DateTime.Now.AddMinutes(-HEART_COOLDOWN_MINS);
            DateTime emptyLastLotteryTime = DateTime.Now.AddHours(-LOTTERY_COOLDOWN_HRS);
            // DateTime.TryParse reads the current culture's format, the same format ToString wrote
            // it in. Values that cannot be read fall back to the defaults above.
            if (!DateTime.TryParse(PlayerPrefs.GetString("LAST_LIFE", emptyLastDataTime.ToString()), out this.heartLastTime))
            {
                this.heartLastTime = emptyLastDataTime;
            }
            if (!DateTime.TryParse(PlayerPrefs.GetString("LAST_LOTTERY", emptyLastLotteryTime.ToString()), out this.lotteryLastTime))
            {
                this.lotteryLastTime = emptyLastLotteryTime;
            }
            // Availability is derived from the stored stamp rather than saved. For example, a
            // stamp 23 hours old leaves the lottery closed for one more hour.
            this.lotteryAvailable = GetTimeSinceLastLottery() >= LOTTERY_COOLDOWN_HRS;
            PlayerPrefs.SetString("LAST_LIFE", heartLastTime.ToString());
            PlayerPrefs.SetString("LAST_LOTTERY", lotteryLastTime.ToString());

            // LAST_FULL_LIVES is refreshed on every load at full lives, and is written once if it
            // was never set.
            if (GetLives() == MAX_LIVES || string.IsNullOrEmpty(PlayerPrefs.GetString("LAST_FULL_LIVES", string.Empty)))
            {
                PlayerPrefs.SetString("LAST_FULL_LIVES", System.DateTime.Now.ToString());
            }
        }

        public void SetCoinMultiplier(int multiplier)
        {
            // The value is not validated, and it multiplies every later currency AddItem until it
            // is changed.
            this.coinMultiplier = multiplier;   
        }

        public void PurchaseItem(ItemData item, int count = 1)
        {
            // Adds the purchased amount, then takes price × count coins. No balance check happens
            // here, and RemoveItem floors coins at 0. For example, price 50, amount 1 and count 2
            // add 2 items and remove 100 coins.
            AddItem(item, item.amount * count);
            RemoveItem(GetCoinData(), item.price * count);
        }

        private int GetBaseCoinValue()
        {
            int value = baseCoinValue;
            if (this.HasCoinDoubler())
            {
                value *= 2;
            }
            return value;
        }
    }
}
