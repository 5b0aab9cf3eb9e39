using EvtaTix.Utilities;
using UnityEngine;

/// <summary>
/// The map scene of the current region: it brings the camera to the player's marker when the map
/// loads and to any marker asked for, starts a marker's one-time tutorial sequence on the first
/// visit, and keeps whether a buildable was built on this visit.
/// </summary>
public class MapController : SingletonGameObject<MapController>
{
    public bool BuildableBuilt { get; private set; }

    private void Start()
    {
        Events.Instance.AddListener<BuildableBuiltEvent>(OnBuildableBuilt);
        SingletonGameObject<GameManager>.Instance.RegionDataManager.CalculateHighestUnlockedRegionId();

        int markerId = SingletonGameObject<PlayerPersistenceManager>.Instance.MarkerId;
        if (markerId != 0)
        {
            MoveCameraToMarkerId(markerId, 0f);
        }
        StartOneTimeMapSequence();
    }

    public override void OnDestroy()
    {
        Events.Instance.RemoveListener<BuildableBuiltEvent>(OnBuildableBuilt);
        base.OnDestroy();
    }

    /// <summary>
    /// Moves the camera over the marker in time seconds; false when this map has no such marker.
    /// </summary>
    public bool MoveCameraToMarkerId(int markerId, float time = 1f)
    {
        MapMarker marker = FindMarker(markerId);
        if (marker == null)
        {
            DebugLog.LogWarning("No marker " + markerId + " on this map");
            return false;
        }

        GameObject cameraObject = Camera.main.gameObject;
        Vector3 target = marker.transform.position;
        target.z = cameraObject.transform.position.z;
        LeanTween.cancel(cameraObject);
        LeanTween.move(cameraObject, target, time).setEase(LeanTweenType.easeInOutQuad);
        DebugLog.Log("Camera moves to marker " + markerId);
        return true;
    }

    /// <summary>
    /// Starts the sequence of the first unlocked marker whose one-time sequence the player has not
    /// seen and the game ships.
    /// </summary>
    private void StartOneTimeMapSequence()
    {
        PlayerPersistenceManager player = SingletonGameObject<PlayerPersistenceManager>.Instance;
        RegionData region = player.CurrentRegion;
        foreach (RegionMarkerData marker in region.MarkerDataById.Values)
        {
            int sequenceId = (int)marker.OneTimeMapSequenceId;
            if (sequenceId == 0 || player.HasSeenSequence(sequenceId) || !region.IsMarkerDependencyMet(marker.MarkerId))
            {
                continue;
            }

            GameObjectSequencer sequence = Resources.Load<GameObjectSequencer>(marker.OneTimeMapSequenceId.ToString());
            if (sequence == null)
            {
                DebugLog.LogWarning("The game has no sequence " + marker.OneTimeMapSequenceId);
                continue;
            }

            player.ReportSequenceSeen(sequenceId);
            Instantiate(sequence).Begin(sequenceId, 1, false);
            return;
        }
    }

    private static MapMarker FindMarker(int markerId)
    {
        foreach (MapMarker marker in FindObjectsOfType<MapMarker>())
        {
            if (marker.MarkerId == markerId)
            {
                return marker;
            }
        }
        return null;
    }

    private void OnBuildableBuilt(BuildableBuiltEvent evt)
    {
        BuildableBuilt = true;
    }
}
