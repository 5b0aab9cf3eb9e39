using System.Collections.Generic;
using Cymetec;
using EvtaTix.Utilities;
using UnityEngine;

/// <summary>
/// The game's analytics calls. Values that describe the device go to the Cymetec analytics
/// service as device properties; game events are logged.
/// </summary>
public static class AnalyticsManager
{
    public static void ReportOrientation(UIOrientationChangedEvent orientationEvent)
    {
        AnalyticsService.Instance.SetDeviceProperty("orientation", orientationEvent.NewOrientation.ToString());
        AnalyticsService.Instance.SetDeviceProperty("aspect_ratio", orientationEvent.NewRatio.ToString());
    }

    /// <summary>
    /// A new dictionary with the values every game event carries: the client version, and the
    /// player's region and last played level when known.
    /// </summary>
    public static Dictionary<string, object> BuildCommonMetricsDictionary()
    {
        Dictionary<string, object> metrics = new Dictionary<string, object>();
        metrics["client_version"] = Application.version;

        if (PlayerPersistenceManager.Exists)
        {
            RegionData region = PlayerPersistenceManager.Instance.CurrentRegion;
            if (region != null)
                metrics["region_id"] = region.DataId;
            metrics["level_id"] = PlayerPersistenceManager.Instance.LastPlayedLevel.LevelId;
        }

        return metrics;
    }

    /// <summary>
    /// One step of a first-time-experience sequence.
    /// </summary>
    public static void TrackFteFlow(int sequenceId, bool completed, bool skipped, int durationSeconds, Dictionary<string, object> eventParams)
    {
        DebugLog.Log("Analytics fte_flow: sequence=" + sequenceId + " completed=" + completed + " skipped=" + skipped
            + " duration=" + durationSeconds + " " + FormatParams(eventParams));
    }

    public static void TrackGameTransaction(string transactionType, string itemId, string transactionId, string bundleId, int quantity, int cost)
    {
        DebugLog.Log("Analytics game_transaction: type=" + transactionType + " item=" + itemId + " transaction=" + transactionId
            + " bundle=" + bundleId + " quantity=" + quantity + " cost=" + cost);
    }

    private static string FormatParams(Dictionary<string, object> eventParams)
    {
        if (eventParams == null)
            return "{}";

        List<string> parts = new List<string>();
        foreach (KeyValuePair<string, object> pair in eventParams)
            parts.Add(pair.Key + "=" + pair.Value);
        return "{" + string.Join(", ", parts.ToArray()) + "}";
    }
}
