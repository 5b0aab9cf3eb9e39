/*
 * Holds the store's bundle definitions and inventory items in two dictionaries keyed by ID, and
 * applies bundles by taking their costs out of item balances and then adding their rewards.
 * Registration upper-cases IDs, but the lookup methods use the given ID as is, so callers must
 * pass IDs already in upper case; only ApplyBundle(string) upper-cases for them. Lookups that miss
 * log an error, and the balance methods then return 0 or do nothing. Each successful ApplyBundle
 * raises a PlayerInventoryUpdatedEvent after all balances have changed.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.Utilities;

namespace EvtaTix.Store
{
    public class GameStoreData
    {
        private Dictionary<string, BundleInfo> _bundleInfoById = new Dictionary<string, BundleInfo>();
        private Dictionary<string, InventoryItem> _inventoryItemById = new Dictionary<string, InventoryItem>();

        public GameStoreData()
        {
        }

        // don't modify it, replace it
        public static GameStoreData Instance => SingletonGameObject<GameManager>.Instance.StoreData;

        /// <summary>
        /// Gives a new store whose inventory holds a fresh InventoryItem for each item with the
        /// same balance, so balance changes on the copy leave this store's items untouched; the
        /// copy's bundle dictionary starts empty.
        /// </summary>
        public GameStoreData CopyWithCurrentInventory()
        {
            GameStoreData newStoreData = new GameStoreData();

            newStoreData._inventoryItemById = new Dictionary<string, InventoryItem>(_inventoryItemById);
            foreach (string itemId in _inventoryItemById.Keys)
            {
                // copy the item
                newStoreData._inventoryItemById[itemId] = new InventoryItem(_inventoryItemById[itemId]);
            }

            return newStoreData;
        }

        /// <summary>
        /// Replaces both dictionaries with empty ones, so every bundle and item, with its balance,
        /// is dropped.
        /// </summary>
        public void Reset()
        {
            ClearBundleData();
            _inventoryItemById = new Dictionary<string, InventoryItem>();
        }

        public void ClearBundleData()
        {
            _bundleInfoById = new Dictionary<string, BundleInfo>();
        }

        /// <summary>
        /// Returns a new list each call, so callers can change it without affecting the registry.
        /// </summary>
        public List<string> AllBundleIds => new List<string>(_bundleInfoById.Keys);

        public List<string> AllItemIds => new List<string>(_inventoryItemById.Keys);

        /// <summary>
        /// Upper-cases the BundleId on the passed object itself before checking it; null or empty
        /// IDs and IDs already registered are logged and ignored, so the first registration of an
        /// ID is the one kept.
        /// </summary>
        public void RegisterBundle(BundleInfo bundleInfo)
        {
            if (bundleInfo?.BundleId != null)
                bundleInfo.BundleId = bundleInfo.BundleId.ToUpper();
            if (bundleInfo == null || string.IsNullOrEmpty(bundleInfo.BundleId))
            {
                DebugLog.LogError("Trying to register a bundle that's null: " + (bundleInfo != null ? bundleInfo.BundleId : string.Empty));
                return;
            }

            if (_bundleInfoById.ContainsKey(bundleInfo.BundleId))
            {
                DebugLog.LogError("Trying to register a bundle that's duplicate: " + bundleInfo.BundleId);
                return;
            }

            _bundleInfoById.Add(bundleInfo.BundleId, bundleInfo);
        }

        /// <summary>
        /// Null, empty or already known IDs are ignored with no log; a new item starts with a
        /// balance of 0.
        /// </summary>
        public void RegisterItem(string itemId)
        {
            itemId = itemId?.ToUpper();
            if (string.IsNullOrEmpty(itemId))
            {
                return;
            }

            if (_inventoryItemById.ContainsKey(itemId))
            {
                return;
            }

            InventoryItem item = new InventoryItem(itemId);
            _inventoryItemById.Add(item.ItemId, item);
        }

        public List<BundleInfo> GetBundlesWithTag(BundleInfo.BundleType tag)
        {
            List<BundleInfo> outputList = new List<BundleInfo>();

            foreach (BundleInfo bundleInfo in _bundleInfoById.Values)
            {
                if (bundleInfo.Type == tag)
                {
                    outputList.Add(bundleInfo);
                }
            }

            return outputList;
        }

        /// <summary>
        /// Bundle IDs count as existing too, so a true result does not mean GetItem will succeed.
        /// </summary>
        public bool ItemExists(string itemId)
        {
            return _inventoryItemById.ContainsKey(itemId) || _bundleInfoById.ContainsKey(itemId);
        }

        /// <summary>
        /// A missing item logs an error in GetItem and reads as a balance of 0.
        /// </summary>
        public int GetItemBalance(string itemId)
        {
            InventoryItem item = GetItem(itemId);
            if (item == null)
            {
                return 0;
            }

            return item.Balance;
        }

        public void SetItemBalance(string itemId, int balance)
        {
            InventoryItem item = GetItem(itemId);
            if (item == null)
            {
                return;
            }

            item.Balance = balance;
        }

        /// <summary>
        /// Adds the delta with no lower bound, so a balance can go below zero; a missing item
        /// leaves everything unchanged.
        /// </summary>
        public void ModifyItemBalance(string itemId, int delta)
        {
            InventoryItem item = GetItem(itemId);
            if (item == null)
            {
                return;
            }

            item.Balance += delta;
        }

        public InventoryItem GetItem(string itemId)
        {
            if (!_inventoryItemById.ContainsKey(itemId))
            {
                DebugLog.LogError("Could not find item with id: " + itemId);
                return null;
            }

            return _inventoryItemById[itemId];
        }

        public BundleInfo GetBundleInfo(string bundleId)
        {
            if (!_bundleInfoById.ContainsKey(bundleId))
            {
                DebugLog.LogError("Could not find bundle with id: " + bundleId);
                return null;
            }

            return _bundleInfoById[bundleId];
        }

        public int GetHardCurrencyBalance()
        {
            return GetItemBalance(Constants.Constants.HardCurrencyItemID);
        }

        /// <summary>
        /// When maxHardCurrencyToSpend is above 0, any cost the player cannot fully cover is topped
        /// up with hard currency; with 0 the full cost of each item is taken.
        /// </summary>
        public bool ApplyBundle(string bundleId, int maxHardCurrencyToSpend = 0)
        {
            bundleId = bundleId.ToUpper();
            if (!CanAffordBundle(bundleId, maxHardCurrencyToSpend))
            {
                DebugLog.LogError("Trying to apply a bundle we can't afford - this should be checked beforehand: " + bundleId);
                return false;
            }

            // Not null here, because CanAffordBundle returns true only after GetBundleInfo has
            // found the bundle.
            BundleInfo bundle = GetBundleInfo(bundleId);

            foreach (string itemId in bundle.CostMap.Keys)
            {
                int amount = bundle.CostMap[itemId];
                // Example: cost 10 with a balance of 4 gives a shortfall of 6; the hard-currency
                // price of 6 units from StoreManager is taken from the hard-currency balance, and
                // amount drops to 4, so the item ends at 0.
                if (GetItemBalance(itemId) < amount && maxHardCurrencyToSpend > 0)
                {
                    int diff = bundle.CostMap[itemId] - GetItemBalance(itemId);
                    int hardCurrencyCost = SingletonGameObject<StoreManager>.Instance.GetHardCurrencyEquivalenceForItem(itemId, diff);
                    ModifyItemBalance(Constants.Constants.HardCurrencyItemID, -hardCurrencyCost);
                    amount -= diff;
                }

                ModifyItemBalance(itemId, -amount);
            }

            // Rewards are added only after all costs are taken, so an item in both maps ends at
            // its balance minus its cost plus its reward.
            foreach (string itemId in bundle.RewardMap.Keys)
            {
                ModifyItemBalance(itemId, bundle.RewardMap[itemId]);
            }

            global::Events.Instance.Raise(new PlayerInventoryUpdatedEvent());

            return true;
        }

        /// <summary>
        /// Uses the passed bundle directly instead of the registry and never spends hard currency
        /// on shortfalls, so each cost is taken in full.
        /// </summary>
        public bool ApplyBundle(BundleInfo bundle)
        {
            if (!bundle.CanAfford(0))
            {
                DebugLog.LogError("Trying to apply a bundle we can't afford - this should be checked beforehand");
                return false;
            }

            foreach (string itemId in bundle.CostMap.Keys)
            {
                ModifyItemBalance(itemId, -bundle.CostMap[itemId]);
            }

            foreach (string itemId in bundle.RewardMap.Keys)
            {
                ModifyItemBalance(itemId, bundle.RewardMap[itemId]);
            }

            global::Events.Instance.Raise(new PlayerInventoryUpdatedEvent());

            return true;
        }

        /// <summary>
        /// An unknown ID logs an error and gives false; the ID is not upper-cased here.
        /// </summary>
        public bool CanAffordBundle(string bundleId, int maxHardCurrencyToSpend = 0)
        {
            BundleInfo bundle = GetBundleInfo(bundleId);
            if (bundle == null)
            {
                return false;
            }

            return bundle.CanAfford(maxHardCurrencyToSpend);
        }
    }

    /// <summary>
    /// Pairs an item ID, fixed after construction, with a mutable balance.
    /// </summary>
    public class InventoryItem
    {
        public enum Tag
        {
            TRANSACTION_COST,
            TRANSACTION_REWARD,
            BUILDABLE,
            COLLECTABLE,
            LEVEL_REWARD,
            QUEST_REWARD,
            VANITY,
            DISPLAYABLE,
            GUILD_REWARD,
            VEHICLE,
            OBSOLETE,
        }

        public InventoryItem(string itemId)
        {
            ItemId = itemId;
        }

        /// <summary>
        /// Copies ID and balance so the new item's balance can change on its own.
        /// </summary>
        public InventoryItem(InventoryItem other)
        {
            ItemId = other.ItemId;
            Balance = other.Balance;
        }

        public string ItemId { get; private set; }

        public int Balance { get; set; }
    }
}
