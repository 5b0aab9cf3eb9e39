/*
 * Loads region definitions from JSON, validates them and links their markers, and tracks the
 * furthest region the player has unlocked. For each region, ParseDataIntoObject fills a
 * RegionData, registers the map scene of an enabled region with GameSceneManager, and queues the
 * region if that scene is not cached. RegionDataUpdatedEvent is raised only after HandleDataLoaded
 * has run and that queue is empty, so load completion and the SceneManifestDownloadedEvent replies
 * can arrive in either order. VerifyData builds each region's marker dependency tree and depth
 * order, which the lookups and the unlock walk then read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using EvtaTix;
using EvtaTix.Utilities;
using EvtaTix.Store;
using Cymetec;
using UnityEngine;

public class RegionDataManager : VersionableDataManager<RegionData>
{
    /// <summary>
    /// Region id last computed by CalculateHighestUnlockedRegionId; 0 until then, or when there is
    /// no data.
    /// </summary>
    private int _highestUnlockedRegionId;
    /// <summary>
    /// Ids of enabled regions whose scene manifest is still awaited; filled during parsing and
    /// drained by OnSceneManifestDownloaded.
    /// </summary>
    private List<int> _regionIdsPendingManifestDownload;
    /// <summary>
    /// Set once HandleDataLoaded has verified the data; it gates the update event.
    /// </summary>
    private bool _allDataLoaded;
    
    public RegionDataManager() : base()
    {
        _regionIdsPendingManifestDownload = new List<int>();

        // Subscribed at construction, before any data loads, so a manifest event can be matched
        // against the pending list whenever it arrives.
        Events.Instance.AddListener<SceneManifestDownloadedEvent>(OnSceneManifestDownloaded);
    }

    protected override string GetDataName()
    {
        return "Region";
    }
    protected override string GetDataPath()
    {
        return "Regions/";
    }
    protected override void HandleDataLoaded()
    {
        // Verification runs before the loaded flag is set. If no manifests are pending, the update
        // event is raised here; otherwise the last manifest event raises it.
        VerifyData();

        _allDataLoaded = true;
        CheckAllSceneManifestsDownloaded();
    }
    
    private void OnSceneManifestDownloaded(SceneManifestDownloadedEvent msg)
    {
        // Ids not in the pending list, including a repeat for a region already removed, are logged
        // and ignored.
        if (!_regionIdsPendingManifestDownload.Contains(msg.RegionId))
        {
            DebugLog.LogWarning("Got scene manifest event but not expecting it: " + msg.RegionId);
            return;
        }
        _regionIdsPendingManifestDownload.Remove(msg.RegionId);
        
        CheckAllSceneManifestsDownloaded();
    }

    /// <summary>
    /// Raises RegionDataUpdatedEvent only when both conditions hold; it is called from both paths,
    /// so whichever finishes last triggers it.
    /// </summary>
    private void CheckAllSceneManifestsDownloaded()
    {
        if (!_allDataLoaded)
        {
            return;
        }

        if (_regionIdsPendingManifestDownload.Count > 0)
        {
            return;
        }
        
        Events.Instance.Raise(new RegionDataUpdatedEvent());
    }

    private void VerifyData()
    {
        // This first pass only reports raw ids for which GetDataById returns null; it does not
        // remove them.
        var allIds = GetAllRawDataIds();

        foreach (var id in allIds)
        {
            var data = GetDataById(id);
            if (data == null)
            {
                DebugLog.LogError("Could not verify data :" + id);
                continue;
            }
        }

        // With no region data, nothing is linked and the method stops after logging.
        if (GetDataCount() == 0)
        {
            DebugLog.LogError("Region data empty");
            return;
        }

        foreach (var id in GetAllDataIds())
        {
            var regionData = GetDataById(id);
            if (regionData == null)
            {
                DebugLog.LogError("Bad data in region data: not found Region file for ID " + id);
                continue;
            }

            // A region whose stored DataId differs from its key is skipped entirely, so its
            // markers stay unlinked and unordered.
            if (regionData.DataId != id)
            {
                DebugLog.LogError("Bad data in region data: expected id to be " + id + " but it was " + regionData.DataId);
                continue;
            }
            
            // The starting marker is cleared before the scan and set to the first marker found
            // with DependsOnMarkerId 0; a dependency id of 0 means no dependency.
            regionData.StartingMarker = null;
            foreach (var markerData in regionData.MarkerDataById.Values)
            {
                if (markerData.DependsOnMarkerId == 0)
                {
                    if (regionData.StartingMarker == null)
                    {
                        regionData.StartingMarker = markerData;
                    }
                    else
                    {
                        DebugLog.LogError("Region with ID: " + id + " has more than one marker with no dependencies: " + regionData.StartingMarker.MarkerId + " and " + markerData.MarkerId);
                    }
                    // Root markers, including extra ones that were only logged, are never added as
                    // anyone's dependent.
                    continue;
                }
                
                if (!regionData.MarkerDataById.ContainsKey(markerData.DependsOnMarkerId))
                {
                    DebugLog.LogError("Bad data: region marker specifies dependency marker that's not present. Region: " + id + " marker: " + markerData.MarkerId + " dependency: " + markerData.DependsOnMarkerId);
                    continue;
                }
                
                // Links each marker under its parent, turning the flat dictionary into a tree. For
                // example, marker 1 (depends on 0) plus markers 2 and 3 (both depend on 1) give
                // marker 1 the dependents 2 and 3.
                regionData.MarkerDataById[markerData.DependsOnMarkerId].DependentMarkers.Add(markerData);
            }

            // These two checks only log; the region is still ordered and kept.
            if (regionData.MarkerDataById.Count > 0 && regionData.StartingMarker == null)
            {
                DebugLog.LogError("Region with ID: " + id + " does not define marker with no dependencies");
            }

            if (regionData.StartingMarker != null && regionData.StartingMarker.DependentMarkers.Count == 0)
            {
                DebugLog.LogError("Region with ID: " + id + " specifies starting marker but no dependents of it");
            }

            // Quest checks only log. A buildable quest with an unknown marker gets a warning, and
            // a level quest gets an error for an unknown marker or one that is not a
            // LevelMarkerData. No quest is removed.
            foreach (var regionQuestData in regionData.Quests)
            {
                if (regionQuestData is RegionBuildableQuestData)
                {
                    var quest = regionQuestData as RegionBuildableQuestData;
                    foreach (var markerId in quest.BuildableMarkerIds)
                    {
                        if (!regionData.MarkerDataById.ContainsKey(markerId))
                        {
                            DebugLog.LogWarning("Buildable quest definition references marker that is not defined in same region: " + id + " " + quest.QuestId);
                        }
                    }
                }
                else if (regionQuestData is RegionLevelQuestData)
                {
                    var quest = regionQuestData as RegionLevelQuestData;
                    foreach (var markerId in quest.LevelMarkerIds)
                    {
                        if (!regionData.MarkerDataById.ContainsKey(markerId))
                        {
                            DebugLog.LogError("Level quest definition references marker that is not defined in same region: " + id + " " + quest.QuestId + " " + markerId);
                        }
                        else if (!(regionData.MarkerDataById[markerId] is LevelMarkerData))
                        {
                            DebugLog.LogError("Level quest definition references marker that is not defined as a Level marker: " + id + " " + quest.QuestId + " " + markerId);
                        }
                    }
                }
            }
            
            // Ordering needs the starting marker; markers not reachable from it keep whatever
            // Order they already had.
            if (regionData.StartingMarker != null)
            {
                SetMarkerOrderRecursive(regionData.StartingMarker, 1);
            }
        }
    }

    /// <summary>
    /// Sets Order to the depth from the starting marker: with the tree above, marker 1 gets 1 and
    /// markers 2 and 3 get 2. Each marker has a single parent id, so each reachable marker is
    /// visited once.
    /// </summary>
    private void SetMarkerOrderRecursive(RegionMarkerData markerData, int order)
    {
        markerData.Order = order;
        foreach (var dependent in markerData.DependentMarkers)
        {
            SetMarkerOrderRecursive(dependent, order + 1);
        }
    }

    protected override bool ParseDataIntoObject(string jsonInput, ref RegionData regionData)
    {
        // Null or empty input fails the parse. Otherwise the method returns true even when the
        // scene name is missing or some markers fail.
        if (string.IsNullOrEmpty(jsonInput))
        {
            return false;
        }

        // The anonymous object only gives DeserializeAnonymousType the field names and types to
        // read.
        var jsonDefinition = new
        {
            enabled = false,
            sceneName = string.Empty,
            downloadUIBundle = int.MinValue,
            markers = new Dictionary<string, RegionMarkerData.JsonSchema>(),
            quests = new Dictionary<string, RegionQuestData.JsonSchema>(),
            name = string.Empty,
            description = string.Empty,
            details = string.Empty,
            travelableRegion = true,
            isEventRegion = false,
            eventRewardToShow = string.Empty,
            eventToken = string.Empty,
            minClientVersion = int.MinValue
            
        };

        var json = JsonConvert.DeserializeAnonymousType(jsonInput, jsonDefinition);
        regionData.Enabled = json.enabled;
        regionData.SceneName = json.sceneName;
        if (string.IsNullOrEmpty(regionData.SceneName))
        {
            DebugLog.LogError("Region does not define scene name. " + jsonInput);
        }
        
        regionData.DownloadUIBundle = json.downloadUIBundle;
        regionData.IsTravelable = json.travelableRegion;
        regionData.IsEvent = json.isEventRegion;
        regionData.EventRewardToShow = json.eventRewardToShow;
        regionData.EventTokenId = json.eventToken;
        regionData.MinClientVersion = json.minClientVersion;
        
        // Name, description and details are assigned only when present, so otherwise regionData
        // keeps the values it already had.
        if (!string.IsNullOrEmpty(json.name))
        {
            regionData.Name = json.name;
        }

        if (!string.IsNullOrEmpty(json.description))
        {
            regionData.Description = json.description;
        }
        
        if (!string.IsNullOrEmpty(json.details))
        {
            regionData.Details = json.details;
        }

        // A missing markers object is treated as empty. Markers are stored by their parsed
        // MarkerId, so a later entry with the same id replaces an earlier one.
        foreach (var data in json.markers ?? new Dictionary<string, RegionMarkerData.JsonSchema>())
        {
            var markerData = RegionMarkerData.Parse(data.Key, data.Value);
            if (markerData == null)
            {
                DebugLog.LogError("Error parsing marker entry " + data.Key + " " + data.Value);
                continue;
            }
            regionData.MarkerDataById[markerData.MarkerId] = markerData;
        }

        if (json.quests != null)
        {
            foreach (var data in json.quests)
            {
                // Quests that Parse rejects, including already expired ones, are skipped. RegionId
                // is then taken from regionData.DataId, replacing any region id the quest node
                // gave.
                var questData = RegionQuestData.Parse(data.Key, data.Value);
                if (questData == null)
                {
                    continue;
                }
                questData.RegionId = regionData.DataId;
                regionData.Quests.Add(questData);
            }
        }

        // Only enabled regions register their scene; one that is not yet cached joins the pending
        // list that holds back RegionDataUpdatedEvent.
        if (regionData.Enabled)
        {
            SingletonGameObject<GameSceneManager>.Instance.RegisterMapScene(regionData);
            if (!SingletonGameObject<GameSceneManager>.Instance.IsMapSceneCached(regionData.SceneName))
            {
                _regionIdsPendingManifestDownload.Add(regionData.DataId);
            }
        }

        return true;
    }

    

    
    /// <summary>
    /// Returns null with a warning when the region is unknown; the marker lookup itself is left to
    /// RegionData.
    /// </summary>
    public RegionMarkerData GetRegionMarkerData(int regionId, int markerId)
    {
        var regionData = GetDataById(regionId);
        if (regionData == null)
        {
            DebugLog.LogWarning("Could not find region data with id " + regionId);
            return null;
        }
        return regionData.GetRegionMarkerData(markerId);
    }

    /// <summary>
    /// Scans regions in GetAllDataIds order and returns the first region whose markers match the
    /// level id. Both outputs stay null, with a warning, when none matches.
    /// </summary>
    public void GetRegionAndMarkerDataForLevelId(int levelId, out RegionData regionData, out LevelMarkerData levelMarkerData)
    {
        regionData = null;
        levelMarkerData = null;
        foreach (var id in GetAllDataIds())
        {
            var region = GetDataById(id);
            var marker = region.GetMarkerDataForLevelId(levelId);
            if (marker != null)
            {
                regionData = region;
                levelMarkerData = marker;
                return;
            }
        }
        DebugLog.LogWarning("Could not find marker entry for levelId: " + levelId);
    }
    
    /// <summary>
    /// Same scan as the level id lookup, but it matches on the displayed level number instead.
    /// </summary>
    public void GetRegionAndMarkerDataForLevelDisplayNumber(int displayNumber, out RegionData regionData, out LevelMarkerData levelMarkerData)
    {
        regionData = null;
        levelMarkerData = null;
        foreach (var id in GetAllDataIds())
        {
            var region = GetDataById(id);
            var marker = region.GetMarkerDataForLevelDisplayNumber(displayNumber);
            if (marker != null)
            {
                regionData = region;
                levelMarkerData = marker;
                return;
            }
        }
        DebugLog.LogWarning("Could not find marker entry for level display number: " + displayNumber);
    }
    

    public bool IsMarkerDependencyMet(int regionId, int markerId)
    {
        // Id 0 is treated as no region or marker here, so it counts as not met.
        if (markerId == 0 || regionId == 0)
        {
            return false;
        }

        RegionData regionData = GetDataById(regionId);
        if (regionData == null)
        {
            DebugLog.LogError("Region id not found in data: " + regionId);
            return false;
        }
        return regionData.IsMarkerDependencyMet(markerId);
    }
    
    public int GetHighestUnlockedRegionId()
    {
        return _highestUnlockedRegionId;
    }
    
    /// <summary>
    /// Walks from region 1 along exit markers whose dependency is met, taking each enabled target
    /// region as the new highest.
    /// </summary>
    public void CalculateHighestUnlockedRegionId()
    {
        if (GetDataCount() == 0)
        {
            _highestUnlockedRegionId = 0;
            return;
        }
        
        int highestRegionId = 1;
        int currentRegionId = highestRegionId;

        bool foundNewRegion = true;
        RegionData regionData;
        var processedRegions = new List<int>();
        // The loop ends when an exit is locked or the next target was already processed, which
        // includes the case where no exit changed currentRegionId. Example: region 1's exit to 2
        // is met, so region 2 is visited. Region 2's met exit back to 1 is ignored and its exit to
        // 3 is locked, so the result is 2.
        do
        {
            var previousRegionId = highestRegionId;

            regionData = GetDataById(currentRegionId);
            // A missing or disabled region ends the walk; highestRegionId stays at the last region
            // reached.
            if (regionData == null || !regionData.Enabled)
            {
                break;
            }

            // A region counts as unlocked once it is reached, whatever the state of its own exits.
            highestRegionId = currentRegionId;
            processedRegions.Add(highestRegionId);

            foreach (var markerData in regionData.MarkerDataById.Values)
            {
                var exitData = markerData as ExitMarkerData;
                if (exitData != null)
                {
                    // Any exit whose dependency is not met stops the walk after this region.
                    if (!IsMarkerDependencyMet(highestRegionId, markerData.MarkerId))
                    {
                        foundNewRegion = false;
                        break;
                    }
                    
                    // An exit leading back to the region walked from is ignored; if several other
                    // exits are met, the last one seen is taken.
                    if (exitData.TargetRegionId != previousRegionId)
                    {
                        currentRegionId = exitData.TargetRegionId;
                    }
                }
            }
        }
        while (foundNewRegion && !processedRegions.Contains(currentRegionId));

        var previousHighestUnlocked = _highestUnlockedRegionId;
        
        _highestUnlockedRegionId = highestRegionId;

        // The event and the max_region_id analytics property are sent only when the value changes,
        // including the first calculation from 0.
        if (_highestUnlockedRegionId != previousHighestUnlocked)
        {
            Events.Instance.Raise(new RegionDataHighestUnlockRegionEvent(highestRegionId));
            AnalyticsService.Instance.SetDeviceProperty("max_region_id", highestRegionId);

        }
    }

    /// <summary>
    /// When the highest unlocked region has no completed level, this falls back to the region whose
    /// id is one lower; in region 1 it returns null.
    /// </summary>
    public LevelMarkerData GetHighestCompletedLevel()
    {
        var highestLevel = GetDataById(_highestUnlockedRegionId).GetHighestCompletedLevel();
        if (highestLevel == null && _highestUnlockedRegionId == 1)
        {
            return null;
        }
        
        if (highestLevel == null && _highestUnlockedRegionId > 1)
        {
            highestLevel = GetDataById(_highestUnlockedRegionId - 1).GetHighestCompletedLevel();
        }

        return highestLevel;
    }

    /// <summary>
    /// Returns the first region whose scene name matches exactly, or null.
    /// </summary>
    public RegionData GetRegionDataWithSceneName(string sceneName)
    {
        foreach (int id in GetAllDataIds())
        {
            var regionData = GetDataById(id);
            if (regionData.SceneName == sceneName)
            {
                return regionData;
            }
        }

        return null;
    }

    /// <summary>
    /// Ids of enabled regions; the travelable variant below also requires IsTravelable.
    /// </summary>
    public List<int> GetEnabledDataIds()
    {
        return GetAllDataIds().Where(i => GetDataById(i).Enabled).ToList();
    }

    public List<int> GetEnabledTravelableDataIds()
    {
        return GetAllDataIds().Where(i => GetDataById(i).Enabled && GetDataById(i).IsTravelable).ToList();
    }
}
