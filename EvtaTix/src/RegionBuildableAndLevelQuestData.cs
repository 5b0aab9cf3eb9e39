/*
 * Quest types whose completion is checked against a list of region marker ids. A buildable quest
 * needs a nonzero store balance for each marker's item, and a level quest needs each marker's
 * level finished at the quest's difficulty. The id lists start empty and are filled through the
 * public List, and a level quest can serialize itself back to its JSON schema form.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaTix.Store;

public class RegionBuildableQuestData : RegionQuestData {
	public List<int> BuildableMarkerIds { get; private set; }

	public RegionBuildableQuestData( string questId, int regionId, string rewardBundleId, string localizedTitleKey,
		string localizedDescriptionKey, DateTime expirationTime, string questIcon, int dependsOnMarkerId )
		: base( questId, regionId, rewardBundleId, localizedTitleKey, localizedDescriptionKey,
			expirationTime, questIcon, dependsOnMarkerId ) {
		BuildableMarkerIds = new List<int>();
	}

	public override bool CanBeCompleted() {
		// An empty list never returns false, so a quest with no markers counts as completable.
		foreach ( int markerId in BuildableMarkerIds ) {
			BuildableMarkerData bmd = RegionData.MarkerDataById[markerId] as BuildableMarkerData;
			if ( GameStoreData.Instance.GetItemBalance( bmd.BuildableItemName ) == 0 ) {
				return false;
			}
		}
		return true;
	}
}

public class RegionLevelQuestData : RegionQuestData {
	public List<int> LevelMarkerIds { get; private set; }

	public int Difficulty { get; private set; }

	public RegionLevelQuestData( string questId, int regionId, string rewardBundleId, string localizedTitleKey,
		string localizedDescriptionKey, DateTime expirationTime, int difficulty, string questIcon, int dependsOnMarkerId )
		: base( questId, regionId, rewardBundleId, localizedTitleKey, localizedDescriptionKey,
			expirationTime, questIcon, dependsOnMarkerId ) {
		LevelMarkerIds = new List<int>();
		Difficulty = difficulty;
	}

	/// <summary>
	/// Each listed level is checked at this quest's Difficulty through PlayerPersistenceManager,
	/// and the first level not completed returns false.
	/// </summary>
	public override bool CanBeCompleted() {
		foreach ( int markerId in LevelMarkerIds ) {
			LevelMarkerData lmd = RegionData.MarkerDataById[markerId] as LevelMarkerData;

			if ( !SingletonGameObject<PlayerPersistenceManager>.Instance.HasPlayerCompletedLevelAtDifficulty( lmd.LevelId,
				Difficulty ) ) {
				return false;
			}
		}
		return true;
	}

	public string ToJson() {
		// Ids are joined with a trailing comma, so the list [3, 7] becomes "3,7," in
		// levelMarkerIdsList.
		string markerIds = string.Empty;
		foreach ( int markerId in LevelMarkerIds ) {
			markerIds += markerId + ",";
		}

		// Expiration uses the round-trip "o" format. The result is a one-entry JSON object keyed
		// by QuestId, and schema fields not set here keep their default values.
		RegionQuestData.JsonSchema schema = new RegionQuestData.JsonSchema {
			localizedTitleKey = LocalizedTitleKey,
			localizedDescriptionKey = LocalizedDescriptionKey,
			levelMarkerIdsList = markerIds,
			expiration = ExpirationTime.ToString("o"),
			difficulty = Difficulty,
			regionId = RegionId.ToString(),
			rewardBundleId = RewardBundleId
		};

		Dictionary<string, RegionQuestData.JsonSchema> jsonSchemaMap =
			new Dictionary<string, RegionQuestData.JsonSchema> { { QuestId, schema } };

		return JsonConvert.SerializeObject( jsonSchemaMap );
	}
}
