using System;
using System.Collections.Generic;

namespace EvtaTix.Store
{
    /// <summary>
    /// Prices items in hard currency from the bundles that sell them for hard currency alone.
    /// </summary>
    public class StoreManager : SingletonGameObject<StoreManager>
    {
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
