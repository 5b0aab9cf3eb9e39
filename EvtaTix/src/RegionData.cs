using System.Collections.Generic;
using EvtaTix.Utilities;

/// <summary>
/// One world-map region as read from its region file: scene, texts, markers and quests.
/// RegionDataManager fills it and links the markers (StartingMarker, DependentMarkers, Order).
/// </summary>
public class RegionData : IVersionableData {
	public RegionData() {
		MarkerDataById = new Dictionary<int, RegionMarkerData>();
		Quests = new List<RegionQuestData>();
	}

	public int DataId { get; set; }
	public string Version { get; set; }

	public bool Enabled { get; set; }
	public string SceneName { get; set; }
	public int DownloadUIBundle { get; set; }
	public bool IsTravelable { get; set; }
	public bool IsEvent { get; set; }
	public string EventRewardToShow { get; set; }
	public string EventTokenId { get; set; }
	public int MinClientVersion { get; set; }

	// Localization keys
	public string Name { get; set; }
	public string Description { get; set; }
	public string Details { get; set; }

	public RegionMarkerData StartingMarker { get; set; }
	public Dictionary<int, RegionMarkerData> MarkerDataById { get; private set; }
	public List<RegionQuestData> Quests { get; private set; }

	/// <summary>
	/// Null when the region has no marker with that id.
	/// </summary>
	public RegionMarkerData GetRegionMarkerData(int markerId) {
		RegionMarkerData markerData;
		if (!MarkerDataById.TryGetValue(markerId, out markerData)) {
			DebugLog.LogWarning("Region " + DataId + " has no marker with id " + markerId);
			return null;
		}
		return markerData;
	}

	/// <summary>
	/// Null when no level marker of this region opens that level.
	/// </summary>
	public LevelMarkerData GetMarkerDataForLevelId(int levelId) {
		foreach (var markerData in MarkerDataById.Values) {
			var levelMarker = markerData as LevelMarkerData;
			if (levelMarker != null && levelMarker.LevelId == levelId) {
				return levelMarker;
			}
		}
		return null;
	}

	public LevelMarkerData GetMarkerDataForLevelDisplayNumber(int displayNumber) {
		foreach (var markerData in MarkerDataById.Values) {
			var levelMarker = markerData as LevelMarkerData;
			if (levelMarker != null && levelMarker.DisplayNumber == displayNumber) {
				return levelMarker;
			}
		}
		return null;
	}

	/// <summary>
	/// 0 when the level is not in this region.
	/// </summary>
	public int GetDisplayNumberForLevelId(int levelId) {
		var levelMarker = GetMarkerDataForLevelId(levelId);
		if (levelMarker == null) {
			DebugLog.LogWarning("Region " + DataId + " has no marker for level " + levelId);
			return 0;
		}
		return levelMarker.DisplayNumber;
	}

	/// <summary>
	/// True when the marker this one depends on is done (or it depends on none): a level the player
	/// completed, a buildable the player owns, or an exit whose own dependency is met.
	/// </summary>
	public bool IsMarkerDependencyMet(int markerId) {
		return IsMarkerDependencyMet(markerId, MarkerDataById.Count);
	}

	private bool IsMarkerDependencyMet(int markerId, int depthLeft) {
		RegionMarkerData markerData;
		if (!MarkerDataById.TryGetValue(markerId, out markerData)) {
			DebugLog.LogError("Region " + DataId + " has no marker with id " + markerId);
			return false;
		}

		if (markerData.DependsOnMarkerId == 0) {
			return true;
		}

		RegionMarkerData dependency;
		if (!MarkerDataById.TryGetValue(markerData.DependsOnMarkerId, out dependency)) {
			return false;
		}

		// The depth bound stops a dependency loop in bad data.
		return depthLeft > 0 && IsMarkerComplete(dependency, depthLeft - 1);
	}

	public bool IsMarkerComplete(int markerId) {
		RegionMarkerData markerData = GetRegionMarkerData(markerId);
		return IsMarkerComplete(markerData, MarkerDataById.Count);
	}

	private bool IsMarkerComplete(RegionMarkerData markerData, int depthLeft) {
		var levelMarker = markerData as LevelMarkerData;
		if (levelMarker != null) {
			return SingletonGameObject<PlayerPersistenceManager>.Instance.HasPlayerCompletedLevel(levelMarker.LevelId);
		}

		var buildableMarker = markerData as BuildableMarkerData;
		if (buildableMarker != null) {
			return SingletonGameObject<PlayerPersistenceManager>.Instance.DoesPlayerOwnBuildable(buildableMarker.BuildableItemName);
		}

		return IsMarkerDependencyMet(markerData.MarkerId, depthLeft);
	}

	/// <summary>
	/// Level markers in map order: by Order, then by display number.
	/// </summary>
	public List<LevelMarkerData> GetAllLevelMarkerData() {
		var levelMarkers = new List<LevelMarkerData>();
		foreach (var markerData in MarkerDataById.Values) {
			var levelMarker = markerData as LevelMarkerData;
			if (levelMarker != null) {
				levelMarkers.Add(levelMarker);
			}
		}

		levelMarkers.Sort((a, b) => a.Order != b.Order ? a.Order.CompareTo(b.Order) : a.DisplayNumber.CompareTo(b.DisplayNumber));
		return levelMarkers;
	}

	/// <summary>
	/// The completed level furthest along the map, or null when none is completed.
	/// </summary>
	public LevelMarkerData GetHighestCompletedLevel() {
		LevelMarkerData highest = null;
		foreach (var levelMarker in GetAllLevelMarkerData()) {
			if (SingletonGameObject<PlayerPersistenceManager>.Instance.HasPlayerCompletedLevel(levelMarker.LevelId)) {
				highest = levelMarker;
			}
		}
		return highest;
	}

	/// <summary>
	/// The level or buildable marker furthest along the map that is unlocked but not yet done (the
	/// first one found on a tie), or null when there is none. Exits have no done state of their own.
	/// </summary>
	public RegionMarkerData GetHighestIncompleteUnlockedMarker() {
		RegionMarkerData highest = null;
		foreach (var markerData in MarkerDataById.Values) {
			if (markerData is ExitMarkerData || IsMarkerComplete(markerData, MarkerDataById.Count)) {
				continue;
			}

			if (!IsMarkerDependencyMet(markerData.MarkerId)) {
				continue;
			}

			if (highest == null || markerData.Order > highest.Order) {
				highest = markerData;
			}
		}
		return highest;
	}

	/// <summary>
	/// Counts this region's levels and those the player completed at the given difficulty.
	/// </summary>
	public void GetCompletedLevelsCountAtDifficulty(int difficulty, out int total, out int completed) {
		total = 0;
		completed = 0;
		foreach (var markerData in MarkerDataById.Values) {
			var levelMarker = markerData as LevelMarkerData;
			if (levelMarker == null) {
				continue;
			}

			total++;
			if (SingletonGameObject<PlayerPersistenceManager>.Instance.HasPlayerCompletedLevelAtDifficulty(levelMarker.LevelId, difficulty)) {
				completed++;
			}
		}
	}
}
