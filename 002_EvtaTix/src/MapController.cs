using EvtaTix.Utilities;
using UnityEngine;

/// <summary>
/// The map scene of the current region: it brings the camera to the player's marker when the map
/// loads and to any marker asked for, and keeps whether a buildable was built on this visit.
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
