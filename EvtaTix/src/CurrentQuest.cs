using System.Collections.Generic;
using I2.Loc;

/// <summary>
/// A region quest as the quest panel shows it, with the player's progress on it: how many of its
/// levels are won at its difficulty, or how many of its landmarks are built, and the marker to go
/// to next.
/// </summary>
public class CurrentQuest
{
    /// <summary>
    /// The quest panel lists higher types first.
    /// </summary>
    public enum Type
    {
        LevelBracket,
        ProgressionBuildable,
        VanityBuildable,
    }

    private readonly RegionQuestData _regionQuest;

    public int _progressCompletedCount;
    public int _progressTotalCount;

    public CurrentQuest(RegionQuestData regionQuest)
    {
        _regionQuest = regionQuest;
        RegionLevelQuestData levelQuest = regionQuest as RegionLevelQuestData;
        List<int> markerIds = levelQuest != null ? levelQuest.LevelMarkerIds : GetBuildableMarkerIds();
        QuestType = levelQuest != null ? Type.LevelBracket : Type.VanityBuildable;
        PlayerPersistenceManager player = SingletonGameObject<PlayerPersistenceManager>.Instance;
        foreach (int markerId in markerIds)
        {
            RegionMarkerData marker = regionQuest.RegionData.GetRegionMarkerData(markerId);
            BuildableMarkerData buildable = marker as BuildableMarkerData;
            // A landmark that opens the way on (a marker depends on it) or ends the map is progression.
            if (buildable != null && (buildable.DependentMarkers.Count > 0 || buildable.IsLastBuildableInMap))
            {
                QuestType = Type.ProgressionBuildable;
            }

            bool done = levelQuest != null
                ? player.HasPlayerCompletedLevelAtDifficulty(((LevelMarkerData)marker).LevelId, levelQuest.Difficulty)
                : player.DoesPlayerOwnBuildable(buildable.BuildableItemName);
            if (done)
            {
                _progressCompletedCount++;
            }
            else if (TargetMarkerId == 0)
            {
                TargetMarkerId = markerId;
            }
            _progressTotalCount++;
        }

        if (TargetMarkerId == 0 && markerIds.Count > 0)
        {
            TargetMarkerId = markerIds[0];
        }
    }

    public string QuestId { get { return _regionQuest.QuestId; } }
    public Type QuestType { get; private set; }
    public string QuestIcon { get { return _regionQuest.QuestIcon; } }
    public string LocalizedTitleKey { get { return _regionQuest.LocalizedTitleKey; } }
    public string LocalizedDescriptionKey { get { return _regionQuest.LocalizedDescriptionKey; } }
    public string RewardBundleId { get { return _regionQuest.RewardBundleId; } }
    public bool CanBeClaimed { get { return _regionQuest.CanBeClaimed(); } }
    public int TargetRegionId { get { return _regionQuest.RegionId; } }

    /// <summary>
    /// The first of the quest's markers not done yet; the first of them when all are done.
    /// </summary>
    public int TargetMarkerId { get; private set; }

    public string QuestRegionName { get { return ScriptLocalization.Get(_regionQuest.RegionData.Name); } }

    /// <summary>
    /// The percentage done, 0 to 100.
    /// </summary>
    public int Progess
    {
        get { return _progressTotalCount == 0 ? 0 : _progressCompletedCount * 100 / _progressTotalCount; }
    }

    /// <summary>
    /// Null for a quest that is not about landmarks.
    /// </summary>
    public List<int> GetBuildableMarkerIds()
    {
        RegionBuildableQuestData buildableQuest = _regionQuest as RegionBuildableQuestData;
        return buildableQuest != null ? buildableQuest.BuildableMarkerIds : null;
    }

    /// <summary>
    /// Null when the marker is not a landmark of the quest's region.
    /// </summary>
    public string GetBuildableItemName(int markerId)
    {
        BuildableMarkerData buildable = _regionQuest.RegionData.GetRegionMarkerData(markerId) as BuildableMarkerData;
        return buildable != null ? buildable.BuildableItemName : null;
    }
}
