// Stand-in for the in-app store plugin (Soomla Store): it keeps the game's store assets and answers
// as a store whose player has paid for nothing. Written from the game's calls alone.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla
{
    /// <summary>
    /// The store plugin's core; the game names the namespace and calls nothing in it.
    /// </summary>
    static class Core { }
}

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
        NonConsumableItem[] GetNonConsumableItems();
    }

    public class VirtualCurrency { }

    public class VirtualGood { }

    public class VirtualCurrencyPack { }

    public class VirtualCategory { }

    public class MarketItem
    {
        public enum Consumable { NONCONSUMABLE, CONSUMABLE, SUBSCRIPTION }

        public string productId;
        public Consumable consumable;
        public double price;

        public MarketItem(string productId, Consumable consumable, double price)
        {
            this.productId = productId;
            this.consumable = consumable;
            this.price = price;
        }
    }

    public class PurchaseWithMarket
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(MarketItem marketItem) { MarketItem = marketItem; }
    }

    public class PurchasableVirtualItem
    {
        public string ID, ItemId, Name;
    }

    public class NonConsumableItem : PurchasableVirtualItem
    {
        public NonConsumableItem(string name, string description, string itemId, PurchaseWithMarket purchaseType)
        {
            ID = ItemId = itemId;
            Name = name;
        }
    }

    public static class StoreEvents
    {
        public static Action OnSoomlaStoreInitialized;
        public static Action<PurchasableVirtualItem, string, string, string> OnMarketPurchase;
    }

    public static class SoomlaStore
    {
        internal static IStoreAssets assets;

        public static void Initialize(IStoreAssets storeAssets)
        {
            assets = storeAssets;
            StoreEvents.OnSoomlaStoreInitialized?.Invoke();
        }
    }

    public static class StoreInfo
    {
        public static List<NonConsumableItem> GetNonConsumableItems()
        {
            return new List<NonConsumableItem>(SoomlaStore.assets.GetNonConsumableItems());
        }
    }

    /// <summary>
    /// The player owns nothing and a purchase is never made: BuyItem only logs the request.
    /// </summary>
    public static class StoreInventory
    {
        static readonly HashSet<string> owned = new HashSet<string>();

        public static bool NonConsumableItemExists(string itemId) { return owned.Contains(itemId); }

        public static void BuyItem(string itemId)
        {
            Debug.Log("Store: purchase of " + itemId + " requested; unpaid, nothing bought");
        }

        /// <summary>
        /// For a test's own call only: the store records the item as bought and says so.
        /// </summary>
        public static void RecordPurchase(string itemId)
        {
            owned.Add(itemId);
            foreach (NonConsumableItem item in StoreInfo.GetNonConsumableItems())
            {
                if (item.ItemId == itemId)
                {
                    StoreEvents.OnMarketPurchase?.Invoke(item, "token", string.Empty, "order");
                }
            }
        }
    }
}
