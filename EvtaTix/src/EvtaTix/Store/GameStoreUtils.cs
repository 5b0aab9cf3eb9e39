/*
 * Builds the store's bundle and item ID strings from booster types, quest IDs and level numbers by
 * fixed prefixes and suffixes, and reads bundle cost and reward maps and item balances from the
 * current GameStoreData.Instance. The ID builders do no upper-casing, so their results match
 * registered IDs only when the inputs are already in the stored case.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.Match.Core;

namespace EvtaTix.Store
{
    public static class GameStoreUtils
    {
        public static readonly string LEVEL_CHALLENGE_QUEST_ID_BASE = "QUEST_DAILY_CHALLENGE";

        public static string GetItemIdForBoosterType(BoosterType boosterType)
        {
            return boosterType.ToString();
        }

        public static string GetBundleIdForBoosterPack(BoosterType boosterType)
        {
            return boosterType + "_PACK";
        }

        /// <summary>
        /// The result is the item ID plus "_BUNDLE" whatever upgradeLevel is passed.
        /// </summary>
        public static string GetCostBundleItemIdForBuildable(string buildableItemId, int upgradeLevel = 1)
        {
            return buildableItemId + "_BUNDLE";
        }

        /// <summary>
        /// The use bundle of a booster is its enum name plus "_USE".
        /// </summary>
        public static string GetBundleIdForBoosterUse(BoosterType boosterType)
        {
            return GetUseItemIdForItemId(GetItemIdForBoosterType(boosterType));
        }

        /// <summary>
        /// Every quest whose ID starts with the daily-challenge prefix shares one bundle:
        /// "QUEST_DAILY_CHALLENGE_3" gives "QUEST_DAILY_CHALLENGE_REWARD", while "Q1" gives
        /// "Q1_REWARD".
        /// </summary>
        public static string GetBundleIdForQuestReward(string questId)
        {
            if (questId.StartsWith(LEVEL_CHALLENGE_QUEST_ID_BASE))
                return LEVEL_CHALLENGE_QUEST_ID_BASE + "_REWARD";

            return questId + "_REWARD";
        }

        /// <summary>
        /// Example: level 12 at difficulty 2 gives "LEVEL_REWARD_12_2".
        /// </summary>
        public static string GetBundleIdForLevelReward(int levelId, int difficulty)
        {
            return "LEVEL_REWARD_" + levelId + "_" + difficulty;
        }

        public static string GetBundleIdForEventLevelReward(string eventId, int levelId)
        {
            return "EVENT_LEVEL_REWARD_" + eventId + ":" + levelId;
        }

        public static bool QuestHasReward(string questId)
        {
            return GameStoreData.Instance.ItemExists(GetBundleIdForQuestReward(questId));
        }

        /// <summary>
        /// Retry numbers above 5 are capped, so 7 gives "FIVE_MOVES_5"; values of 5 or less, zero
        /// and negatives included, are used as they are.
        /// </summary>
        public static string GetBundleIdForMovesPack(int retryNumber)
        {
            retryNumber = retryNumber > 5 ? 5 : retryNumber;
            return "FIVE_MOVES_" + retryNumber;
        }

        public static string GetUseItemIdForItemId(string itemId)
        {
            return itemId + "_USE";
        }

        /// <summary>
        /// An unknown ID gives an empty map; otherwise a copy is returned, so callers can change it
        /// without altering the bundle.
        /// </summary>
        public static Dictionary<string, int> GetCostMapForBundleId(string bundleId)
        {
            if (!GameStoreData.Instance.ItemExists(bundleId))
            {
                return new Dictionary<string, int>();
            }

            return new Dictionary<string, int>(GameStoreData.Instance.GetBundleInfo(bundleId).CostMap);
        }

        public static Dictionary<string, int> GetRewardMapForVirtualItem(string bundleId)
        {
            if (!GameStoreData.Instance.ItemExists(bundleId))
            {
                return new Dictionary<string, int>();
            }

            return new Dictionary<string, int>(GameStoreData.Instance.GetBundleInfo(bundleId).RewardMap);
        }

        public static long GetUnlimitedLivesGrantedInMillis(string bundleId)
        {
            return GameStoreData.Instance.GetBundleInfo(bundleId).GrantsUnlimitedLivesMillis;
        }

        /// <summary>
        /// Collects the current balance of every item named in the bundle's rewards or costs; an
        /// item in both maps keeps one entry, and an unregistered item logs an error and reads as
        /// 0.
        /// </summary>
        public static Dictionary<string, int> GetCurrentAmountsForItemsInBundle(string bundleId)
        {
            Dictionary<string, int> itemIdsToBalances = new Dictionary<string, int>();

            foreach (KeyValuePair<string, int> reward in GetRewardMapForVirtualItem(bundleId))
            {
                itemIdsToBalances[reward.Key] = GameStoreData.Instance.GetItemBalance(reward.Key);
            }

            foreach (KeyValuePair<string, int> cost in GetCostMapForBundleId(bundleId))
            {
                itemIdsToBalances[cost.Key] = GameStoreData.Instance.GetItemBalance(cost.Key);
            }

            return itemIdsToBalances;
        }
    }
}
