/*
 * Describes a store bundle, holding what it costs and what it grants, and checks whether the
 * player can buy it. The check compares each cost against the player's item balances and lets hard
 * currency cover any shortfall, up to a limit.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Store;

namespace EvtaTix.Store {
	public class BundleInfo {

		public BundleType Type { get; set; }
		public string BundleId { get; set; }
		public Dictionary<string, int> CostMap { get; private set; }
		public Dictionary<string, int> RewardMap { get; private set; }
		public long GrantsUnlimitedLivesMillis { get; private set; }

		public enum BundleType {
			Default,
			HardCurrency
		}

		public BundleInfo(string id, BundleType type, Dictionary<string, int> costMap, Dictionary<string, int> rewardMap, long grantsUnlimitedLivesMillis = 0) {
			BundleId = id;
			CostMap = costMap==null? new Dictionary<string, int>() : costMap;
			RewardMap = rewardMap==null? new Dictionary<string, int>() : rewardMap;
			Type = type;
			GrantsUnlimitedLivesMillis = grantsUnlimitedLivesMillis;
		}
    
		/// <summary>
		/// For each cost the balance can't cover, the shortfall is turned into its hard-currency
		/// equivalent and subtracted from the allowance. It fails as soon as the allowance drops
		/// below zero. Example: a cost of 10 with a balance of 4 leaves a shortfall of 6. With the
		/// default allowance of 0, any positive equivalent for that shortfall makes it return
		/// false.
		/// </summary>
		public bool CanAfford(int maxHardCurrencyToSpend = 0) {
			foreach (var item in CostMap) {
				if (GameStoreData.Instance.GetItemBalance(item.Key) < item.Value) {
					var remainingAmountToSpend = item.Value - GameStoreData.Instance.GetItemBalance(item.Key);
					maxHardCurrencyToSpend -= SingletonGameObject<StoreManager>.Instance.GetHardCurrencyEquivalenceForItem(item.Key, remainingAmountToSpend); 
					if (maxHardCurrencyToSpend < 0) {
						return false;
					}
				}
			}
			return true;
		}
	}
}
