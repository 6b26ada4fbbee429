/*
 * Declares the inventory contract: coin and life counts, heart and lottery cooldowns, item slots,
 * purchase and persistence, and per-powerup counts and item data. Callers subscribe to the two
 * events to learn of inventory changes and coin increases, and they read or change state through
 * the getters and setters.
 */
using System.Collections.Generic;
using UnityEngine;
using Dalvizo;
using Minotia;

namespace Dalvizo
{
    public interface IInventoryController
    {
        event BasicDelegate OnInventoryChangeEvent;
        event BasicDelegate OnCoinCountIncreasedEvent;

        int GetCoins();
        int GetLives();
        float GetHeartCooldownPercentage();
        float GetLotteryCooldownPercentage();
        float GetHeartCooldown();
        float GetLotteryCooldown();
        List<ItemSlot> GetItems();

        //coins methods
        void SetCoins(int val);

        //Lives methods
        void SetLives(int val);
        void AddLife();
        void RemoveLife();

        void SetLotteryAvailable(bool status);

        /// <summary>
        /// count defaults to 1, so AddItem(data) and RemoveItem(data) each change a single unit,
        /// and PurchaseItem uses the same default.
        /// </summary>
        void AddItem(ItemData data, int count = 1);
        void AddItemByUnibillID(string unibillId);
        void RemoveItem(ItemData data, int count = 1);
        void ClearAllItems();

        /// <summary>
        /// Save and Load take no arguments, so where inventory state is stored is left entirely to
        /// the implementation.
        /// </summary>
        void Save();
        void Load();

        void SetCoinMultiplier(int multiplier);
        ItemData GetCoinData();
        ItemData Get10CoinData();
        ItemData Get50CoinData();
        ItemData GetLivesData();
        int GetCount(ItemData item);
        void PurchaseItem(ItemData item, int count = 1);

        void ResetHeartCounter();

        // powerups
        int GetHermesElixirCount();
        int GetAriadnesStringCount();
        int GetEyeOfPlutusCount();
        int GetMidasTouchCount();
        int GetAthenasWayCount();
        int GetKronosBlessingCount();
        int GetAphroditesDesireCount();
        int GetTunnelVisionCount();
        int GetHeightenedSensesCount();

        // powerup item data
        ItemData GetHermesElixirData();
        ItemData GetAriadnesStringData();
        ItemData GetEyeOfPlutusData();
        ItemData GetMidasTouchData();
        ItemData GetAthenasWayData();
        ItemData GetKronosBlessingData();
        ItemData GetAphroditesDesireData();
        ItemData GetTunnelVisionData();
        ItemData GetHeightenedSensesData();
		/// <summary>
		/// Unlike the fixed per-powerup getters above, these two look up item data by a name
		/// string.
		/// </summary>
		ItemData GetPowerupItemData (string itemName);
		ItemData GetCoinItemData (string itemName);
		bool HasCoinDoubler();
    }

} // namespace Dalvizo
