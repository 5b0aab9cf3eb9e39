using System;
using System.Collections.Generic;
using Billing;
using EvtaTix.TransactionServer;
using Newtonsoft.Json;
using UnityEngine;

namespace EvtaTix.Store
{
    /// <summary>
    /// Registers the catalogue (Resources/Catalogue, the same file the server sells from) in the
    /// store data and its item tags, sells the gold packs through app-store billing, and prices items in hard
    /// currency from the bundles that sell them for hard currency alone.
    /// </summary>
    public class StoreManager : SingletonGameObject<StoreManager>
    {
        const string CatalogueResource = "Catalogue";

        readonly Dictionary<string, string> _prices = new Dictionary<string, string>();

        class CatalogueBundle
        {
            public string id = null;
            public BundleInfo.BundleType type = BundleInfo.BundleType.Default;
            public string price = null;
            public Dictionary<string, int> cost = null;
            public Dictionary<string, int> reward = null;
        }

        class Catalogue
        {
            public Dictionary<string, List<InventoryItem.Tag>> itemTags = null;
            public List<CatalogueBundle> bundles = null;
        }

        void Start()
        {
            Catalogue catalogue = JsonConvert.DeserializeObject<Catalogue>(Resources.Load<TextAsset>(CatalogueResource).text);
            foreach (KeyValuePair<string, List<InventoryItem.Tag>> item in catalogue.itemTags)
            {
                GameStoreData.Instance.RegisterItem(item.Key);
                SingletonGameObject<GameManager>.Instance.DisplayInventoryManager.SetTags(item.Key, item.Value);
            }
            foreach (CatalogueBundle bundle in catalogue.bundles)
            {
                BundleInfo info = new BundleInfo(bundle.id, bundle.type, bundle.cost, bundle.reward);
                foreach (string itemId in info.CostMap.Keys)
                {
                    GameStoreData.Instance.RegisterItem(itemId);
                }
                foreach (string itemId in info.RewardMap.Keys)
                {
                    GameStoreData.Instance.RegisterItem(itemId);
                }
                GameStoreData.Instance.RegisterBundle(info);
                _prices[bundle.id] = bundle.price;
            }
        }

        /// <summary>
        /// The app-store price of a gold pack.
        /// </summary>
        public string GetPrice(string packId)
        {
            string price;
            return _prices.TryGetValue(packId, out price) ? price : null;
        }

        /// <summary>
        /// Buys a gold pack through app-store billing; a paid purchase is confirmed by the server,
        /// whose inventory comes back. onDone hears whether gold was bought.
        /// </summary>
        public void PurchaseGold(string packId, Action<bool> onDone)
        {
            AppStoreBilling.Purchase(packId, (bool paid, string receipt) =>
            {
                if (!paid)
                {
                    onDone(false);
                    return;
                }

                PlayerTransactionManager.Instance.ConfirmPurchase(packId, receipt, (TransactionResult result) =>
                {
                    if (result.Successful)
                    {
                        PlayerPersistenceManager.Instance.ParsePlayerInventory(result.Data);
                    }
                    onDone(result.Successful);
                });
            });
        }

        /// <summary>
        /// Hard currency needed for amount units of the item, at the cheapest rate of the bundles
        /// that give only that item for only hard currency, rounded up; int.MaxValue when no
        /// bundle sells it.
        /// </summary>
        public int GetHardCurrencyEquivalenceForItem(string itemId, int amount)
        {
            string hardCurrency = Constants.Constants.HardCurrencyItemID;
            if (itemId == hardCurrency)
            {
                return amount;
            }

            double bestRate = double.MaxValue;
            foreach (string bundleId in GameStoreData.Instance.AllBundleIds)
            {
                BundleInfo bundle = GameStoreData.Instance.GetBundleInfo(bundleId);
                int cost, reward;
                if (bundle.CostMap.Count == 1 && bundle.RewardMap.Count == 1
                    && bundle.CostMap.TryGetValue(hardCurrency, out cost) && bundle.RewardMap.TryGetValue(itemId, out reward) && reward > 0)
                {
                    bestRate = Math.Min(bestRate, (double)cost / reward);
                }
            }

            return bestRate == double.MaxValue ? int.MaxValue : (int)Math.Ceiling(bestRate * amount);
        }
    }
}
