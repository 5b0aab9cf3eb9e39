/*
 * Holds the marker types built from a parsed marker JSON node. One is a buildable marker with its
 * item name, localization keys and last-in-map flag; the other is an exit marker that names the
 * region it leads to. Both pass the node's dependency marker id and one-time map sequence to
 * RegionMarkerData.
 */
using Newtonsoft.Json;
using UnityEngine;
using EvtaTix;
using EvtaTix.Utilities;

public class BuildableMarkerData : RegionMarkerData
{
    public BuildableMarkerData(int markerId, JsonSchema markerNode) :  base(markerId, markerNode.dependsOnMarkerId, markerNode.oneTimeMapSequence)
    {
        BuildableItemName = markerNode.buildableItemName;
        LocalizedNameKey = markerNode.localizedNameKey;
        IsLastBuildableInMap = markerNode.isLastInMap;
        LocalizedDescriptionKey = markerNode.localizedDescriptionKey;
        LocalizedUnbuiltDescriptionKey = markerNode.localizedUnBuiltDescriptionKey;
    }

    public string BuildableItemName { get; private set; }
    public string LocalizedNameKey { get; private set; }
    public string LocalizedDescriptionKey { get; private  set; }
    public string LocalizedUnbuiltDescriptionKey { get; private  set; }
    public bool IsLastBuildableInMap { get; private set; }
    
}

public class ExitMarkerData : RegionMarkerData
{
    public ExitMarkerData(int markerId, JsonSchema markerNode) : base(markerId, markerNode.dependsOnMarkerId, markerNode.oneTimeMapSequence)
    {
        TargetRegionId = markerNode.targetRegionId;
    }

    /// <summary>
    /// RegionDataManager.CalculateHighestUnlockedRegionId follows this id to the next region once
    /// the exit's dependency is met.
    /// </summary>
    public int TargetRegionId { get; private set; }
}
