/*
 * Defines the data shared by region quests and turns a JSON quest node into a buildable or level
 * quest. Parse validates the node, drops quests already expired by server time, splits the
 * comma-separated marker list into ids, and returns null when nothing usable remains. The
 * constructor resolves the reward bundle against the store. RegionDataManager calls Parse for each
 * quest key and then replaces RegionId with the owning region's id.
 */
using System;
using Newtonsoft.Json;
using Cymetec;
using UnityEngine;
using EvtaTix.Store;
using EvtaTix.Utilities;

public abstract class RegionQuestData
{
    /// <summary>
    /// Mirrors a quest node's JSON keys. The marker lists are comma-separated strings, and regionId
    /// is text that Parse converts.
    /// </summary>
    public class JsonSchema
    {
        public string localizedTitleKey;
        public string localizedDescriptionKey;
        public string questIcon;
        public string buildableMarkerIdsList;
        public string levelMarkerIdsList;
        public string expiration;
        public string rewardBundleId;
        public string regionId;
        public int difficulty;
        public int dependsOnMarkerId;
    }
    
    
    public RegionQuestData(string id, int regionId, string rewardBundleId, string localizedTitleKey, string localizedDescriptionKey, DateTime expirationTime, string questIcon, int dependsOnMarkerId)
    {
        QuestId = id;
        LocalizedTitleKey = localizedTitleKey;
        LocalizedDescriptionKey = localizedDescriptionKey;
        QuestIcon = questIcon;
        // Parse gives a UTC time, or ticks 0 for no expiration; the ticks are kept and only the
        // kind is set to UTC.
        ExpirationTime = new DateTime(expirationTime.Ticks, DateTimeKind.Utc);
        RegionId = regionId;
        DependsOnMarkerId = dependsOnMarkerId;

        // With no bundle id given, one is derived from the quest id; a given id that the store
        // does not know is logged.
        if (string.IsNullOrEmpty(rewardBundleId))
        {
            rewardBundleId = GameStoreUtils.GetBundleIdForQuestReward(QuestId);
        }
        else if (!GameStoreData.Instance.ItemExists(rewardBundleId))
        {
            DebugLog.LogError("Region quest defines reward bundle Id but bundle not found: " + id + " " + rewardBundleId);
        }

        // RewardBundleId is set only when the resolved bundle exists in the store; otherwise it
        // stays null and HasReward is false.
        if (GameStoreData.Instance.ItemExists(rewardBundleId))
        {
            RewardBundleId = rewardBundleId;
        }

    }

    public string QuestId { get; private set; }
    public string QuestIcon { get; private set; }
    public string LocalizedTitleKey { get; private set; }
    public string LocalizedDescriptionKey { get; private set; }
    public DateTime ExpirationTime { get; private set; }
    /// <summary>
    /// Public setter: RegionDataManager replaces the parsed value with the owning region's id.
    /// </summary>
    public int RegionId { get; set; }
    public string RewardBundleId { get; set; }
    public int DependsOnMarkerId { get; private set; }

    public bool HasReward => !string.IsNullOrEmpty(RewardBundleId);

    /// <summary>
    /// Looked up from GameManager's RegionDataManager on each access, so it follows the current
    /// RegionId.
    /// </summary>
    public RegionData RegionData => SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(RegionId);

    /// <summary>
    /// Parse's default of ticks 0 equals DateTime.MinValue, so quests without an expiration report
    /// false.
    /// </summary>
    public bool HasExpiration => ExpirationTime != DateTime.MinValue;

    public bool CanBeClaimed()
    {
        // A quest is claimable only when the player has not claimed it yet, the subclass says it
        // can be completed, and a reward bundle was resolved.
        return !SingletonGameObject<PlayerPersistenceManager>.Instance.HasClaimedQuest(QuestId) && this.CanBeCompleted() && HasReward;
    }

    public abstract bool CanBeCompleted();

    /// <summary>
    /// Returns null for any rejected, expired or empty quest; the caller drops nulls.
    /// </summary>
    public static RegionQuestData Parse(string questId, JsonSchema questNode)
    {
        string questTitle = questNode.localizedTitleKey;
        string questDescription = questNode.localizedDescriptionKey;
        string questIcon = questNode.questIcon;
        
        string buildableMarkers = questNode.buildableMarkerIdsList;
        string levelMarkers = questNode.levelMarkerIdsList;
        string expiration = questNode.expiration;
        string rewardBundleId = questNode.rewardBundleId;
        // regionId stays 0 when the field is absent, and a failed TryParse also leaves 0.
        int regionId = 0;
        string regionIdString = questNode.regionId;
        if (!string.IsNullOrEmpty(regionIdString))
        {
            int.TryParse(regionIdString, out regionId);
        }

        // Only the description key is required here; the title key may be empty.
        if (string.IsNullOrEmpty(questDescription))
        {
            DebugLog.LogError("Region Quest data does not specify required name" + questId);
            return null;
        }

        // Exactly one of the two marker lists must be given, and it decides whether a buildable or
        // a level quest is built.
        if (string.IsNullOrEmpty(buildableMarkers) && string.IsNullOrEmpty(levelMarkers))
        {
            DebugLog.LogError("Region Quest data does not define required fields: " + questId);
            return null;
        }
        
        if (!string.IsNullOrEmpty(buildableMarkers) && !string.IsNullOrEmpty(levelMarkers))
        {
            DebugLog.LogError("Region Quest data defines too many required fields: " + questId);
            return null;
        }

        DateTime time = new DateTime(0, DateTimeKind.Utc);
        if (!string.IsNullOrEmpty(expiration))
        {
            // An offset is converted to UTC, and a time with no zone is taken as UTC. On failure,
            // time becomes DateTime.MinValue, so the check below drops the quest for any later
            // server time.
            if (!DateTime.TryParse(expiration, null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out time))
            {
                DebugLog.LogError("Quest specifies expiration is unsupported time format. Preferrably use ISO 8601. Quest: " + questId + " " + time);
            }
        
            // An expiration already past the current server time drops the quest without a log.
            if (SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime > time)
            {
                return null;
            }

        }

        // Splits the list on commas: 4,,7,x gives ids 4 and 7, skipping the empty entry and
        // logging x.
        if (!string.IsNullOrEmpty(buildableMarkers))
        {
            int markerId = questNode.dependsOnMarkerId;
            RegionBuildableQuestData questData = new RegionBuildableQuestData(questId, regionId, rewardBundleId, questTitle, questDescription, time, questIcon, markerId);
            var values = buildableMarkers.Split(new [] { ',' });
            foreach (string idString in values)
            {
                if (string.IsNullOrEmpty(idString))
                {
                    continue;
                }

                int id;
                if (!int.TryParse(idString, out id))
                {
                    DebugLog.LogError("Could not parse marker id for quest: " + questId + " val " + idString);
                    continue;
                }
            
                questData.BuildableMarkerIds.Add(id);
            }

            // If no id was parsed, execution falls through; the level list is empty here, so the
            // method ends with null.
            if (questData.BuildableMarkerIds.Count > 0)
            {
                return questData;
            }
            
        }

        if (!string.IsNullOrEmpty(levelMarkers))
        {
            // Difficulty is read only for level quests.
            int difficulty = questNode.difficulty;
            int markerId = questNode.dependsOnMarkerId;
           
            
            RegionLevelQuestData questData = new RegionLevelQuestData(questId, regionId, rewardBundleId, questTitle, questDescription, time, difficulty, questIcon, markerId);
            var values = levelMarkers.Split(new [] { ',' });
            foreach (string idString in values)
            {
                if (string.IsNullOrEmpty(idString))
                {
                    continue;
                }
                
                int id;
                if (!int.TryParse(idString, out id))
                {
                    DebugLog.LogError("Could not parse level id for quest: " + questId + " val " + idString);
                    continue;
                }
            
                questData.LevelMarkerIds.Add(id);
            }
            
            if (questData.LevelMarkerIds.Count > 0)
            {
                return questData;
            }
        }

        // Reached when the given marker list produced no valid ids.
        return null;
    }


}
