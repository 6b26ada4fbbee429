// Stand-in for Unibill (the Unibiller in-app purchase plugin): reads the item list and gives prices;
// every purchase and restore answers unpaid. Only a test's own call, UnibillStandIn.CompletePurchase(id),
// makes a purchase succeed. State is dropped on Engine.Reset.
//
// The inventory is the text resource "unibillInventory.json", read through Resources.Load as the game's
// UnibillService checks it: with the engine's mapping (resource path + ".json", as Unity adds ".txt")
// the file is src/Resources/unibillInventory.json.json, plain JSON without "$type":
// { "items": [ { "id": "coins_small", "name": "Bag of coins", "description": "100 coins",
//                "purchaseType": "Consumable" | "NonConsumable" | "Subscription",
//                "priceInLocalCurrency": 0.99, "isoCurrencySymbol": "USD", "localizedPriceString": "$0.99" } ] }
// A bare array of items is read too. Missing name / description / isoCurrencySymbol default to the id /
// "" / "USD"; a missing localizedPriceString is made from the price ("0.99 USD").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Unibill;

public enum PurchaseType { Consumable, NonConsumable, Subscription }

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
    public string Id { get; internal set; }
    public PurchaseType PurchaseType { get; internal set; }
    public bool AvailableToPurchase { get; internal set; }
    public string localizedTitle { get; internal set; }
    public string localizedDescription { get; internal set; }
    public decimal priceInLocalCurrency { get; internal set; }
    public string isoCurrencySymbol { get; internal set; }
    public string localizedPriceString { get; internal set; }
    /// <summary>Receipt of the last completed purchase (JSON {"json":..,"signature":..}), else "".</summary>
    public string receipt { get; internal set; } = "";
}

namespace Unibill
{
    public class PurchaseEvent
    {
        public PurchasableItem PurchasedItem { get; }
        public string Receipt { get; }
        public PurchaseEvent(PurchasableItem item, string receipt) { PurchasedItem = item; Receipt = receipt; }
    }

    public class PurchaseFailedEvent
    {
        public PurchasableItem PurchasedItem { get; }
        public string Message { get; }
        public PurchaseFailedEvent(PurchasableItem item, string message) { PurchasedItem = item; Message = message; }
    }
}

public static class Unibiller
{
    public const string InventoryResource = "unibillInventory.json";

    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchaseFailedEvent> onPurchaseFailed;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchasableItem> onPurchaseDeferred;

    static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

    public static bool Initialised { get; private set; }
    public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];

    /// <summary>Reads the inventory and raises onBillerReady: SUCCESS, or CRITICAL_ERROR when the
    /// file is missing or unreadable (then Initialised stays false).</summary>
    public static void Initialise()
    {
        var asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(InventoryResource);
        try
        {
            if (asset == null) throw new FileNotFoundException("no resource " + InventoryResource);
            AllPurchasableItems = ReadInventory(asset.text);
            Initialised = true;
        }
        catch (Exception e) when (e is IOException || e is JsonException || e is FormatException || e is InvalidOperationException || e is KeyNotFoundException || e is ArgumentException)
        {
            UnityEngine.Debug.LogError("Unibill: cannot read the inventory: " + e.Message);
            AllPurchasableItems = new PurchasableItem[0];
            Initialised = false;
        }
        onBillerReady?.Invoke(Initialised ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR);
    }

    static PurchasableItem[] ReadInventory(string json)
    {
        using (var doc = JsonDocument.Parse(json))
        {
            var root = doc.RootElement;
            var items = root.ValueKind == JsonValueKind.Array ? root : root.GetProperty("items");
            var result = new List<PurchasableItem>();
            foreach (var e in items.EnumerateArray())
            {
                var item = new PurchasableItem
                {
                    Id = e.GetProperty("id").GetString(),
                    PurchaseType = (PurchaseType)Enum.Parse(typeof(PurchaseType), Text(e, "purchaseType") ?? "Consumable", true),
                    AvailableToPurchase = true,
                    localizedDescription = Text(e, "description") ?? "",
                    isoCurrencySymbol = Text(e, "isoCurrencySymbol") ?? "USD",
                };
                item.localizedTitle = Text(e, "name") ?? item.Id;
                JsonElement price;
                if (e.TryGetProperty("priceInLocalCurrency", out price))
                    item.priceInLocalCurrency = price.ValueKind == JsonValueKind.String
                        ? decimal.Parse(price.GetString(), CultureInfo.InvariantCulture) : price.GetDecimal();
                item.localizedPriceString = Text(e, "localizedPriceString")
                    ?? item.priceInLocalCurrency.ToString("0.00", CultureInfo.InvariantCulture) + " " + item.isoCurrencySymbol;
                result.Add(item);
            }
            return result.ToArray();
        }
    }

    static string Text(JsonElement e, string name)
    {
        JsonElement v;
        return e.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
    }

    public static PurchasableItem GetPurchasableItemById(string unibillPurchasableId)
    {
        return AllPurchasableItems.FirstOrDefault(i => i.Id == unibillPurchasableId);
    }

    /// <summary>Completed purchases of the item (only those a test completed).</summary>
    public static int GetPurchaseCount(string purchasableId)
    {
        int count;
        return purchasableId != null && purchaseCounts.TryGetValue(purchasableId, out count) ? count : 0;
    }

    /// <summary>No payment can be taken here: the purchase fails at once.</summary>
    public static void initiatePurchase(string purchasableId, string developerPayload = "")
    {
        var item = GetPurchasableItemById(purchasableId);
        if (item == null)
        {
            UnityEngine.Debug.LogError("Unibill: unknown purchasable " + purchasableId);
            return;
        }
        UnityEngine.Debug.Log("Unibill stand-in: purchase of " + purchasableId + " not paid");
        onPurchaseFailed?.Invoke(new PurchaseFailedEvent(item, "No billing: purchase not paid"));
    }

    /// <summary>Nothing to restore from: answers failure at once.</summary>
    public static void restoreTransactions()
    {
        UnityEngine.Debug.Log("Unibill stand-in: restore not available");
        onTransactionsRestored?.Invoke(false);
    }

    internal static void Complete(PurchasableItem item, string receipt)
    {
        int count;
        purchaseCounts.TryGetValue(item.Id, out count);
        purchaseCounts[item.Id] = count + 1;
        item.receipt = receipt;
        onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(item, receipt));
    }

    static Unibiller() { UnityEngine.Engine.ResetEvent += Clear; }

    static void Clear()
    {
        purchaseCounts.Clear();
        AllPurchasableItems = new PurchasableItem[0];
        Initialised = false;
        onBillerReady = null; onTransactionsRestored = null; onPurchaseFailed = null;
        onPurchaseCompleteEvent = null; onPurchaseDeferred = null;
    }
}

/// <summary>For tests only: the one way a purchase can succeed.</summary>
public static class UnibillStandIn
{
    /// <summary>Completes a purchase of an inventory item as the store would after payment: counts
    /// it, gives it a receipt and raises onPurchaseCompleteEvent.</summary>
    public static void CompletePurchase(string purchasableId)
    {
        var item = Unibiller.GetPurchasableItemById(purchasableId);
        if (item == null) throw new ArgumentException("No purchasable item " + purchasableId + " (is Unibiller initialised?)");
        string order = MiniJSON.Json.Serialize(new Dictionary<string, object> {
            { "orderId", "standin." + Guid.NewGuid().ToString("N") }, { "productId", purchasableId },
            { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 } });
        Unibiller.Complete(item, MiniJSON.Json.Serialize(new Dictionary<string, object> { { "json", order }, { "signature", "" } }));
    }
}
