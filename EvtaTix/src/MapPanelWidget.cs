/*
 * Builds a vertical minimap with one MinimapRegionComponent per enabled region, in ascending id
 * order, followed by a coming-soon component. While doing so it records a y offset for each level.
 * Those offsets place the player's balloon on _playerPath and the friend markers on _friendsPath.
 * Friend markers are rebuilt from SocialManager's graph at Init and on each
 * SocialGraphUpdateEvent, with runs of neighboring levels merged into one marker. The scroll view
 * is set to the highest unlocked region at Init and again on each orientation change. Init must
 * run first, because SetPlayerProgress and the handlers rely on the fields it fills.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UIWidgets;
using EvtaTix.Constants;
using EvtaTix.Utilities;
using I2.Loc;

public class MapPanelWidget : WidgetController 
{
    [SerializeField] private GameObject _mapParentObj;

    [SerializeField] private RectTransform _socialPath;
    [SerializeField] private RectTransform _playerPath;
    [SerializeField] private RectTransform _friendsPath;

    [SerializeField] private GridLayoutGroup _gridLayout;
    /// <summary>
    /// Length of a run of consecutive levels in _orderedLevelList whose friends are merged onto the
    /// run's first level; see AggregateSocialData.
    /// </summary>
    [SerializeField] private int _markerAggregationThreshold;
    [SerializeField] private ScrollRect _mapScrollRect;

    private RegionDataManager _regionDataMgr;
    /// <summary>
    /// Maps a level id to its y offset within the map; SetPostion leaves a marker untouched when
    /// its level is missing here.
    /// </summary>
    private Dictionary<int, float> _levelYPosition;
    /// <summary>
    /// Level ids in the order they were placed, which is the order AggregateSocialData treats as
    /// neighboring.
    /// </summary>
    private List<int> _orderedLevelList;
    private float _totalHeightPerRegion;
    // this is the number that the scroll rect has to be set to to center on the highest unlocked region.
    private float _scrollRectNormalizedCenter;

    /// <summary>
    /// Loads map with social and player progression on it
    /// </summary>
    public override void Init()
    {
        // One grid cell's height is used as the height of each region's band.
        _totalHeightPerRegion = _gridLayout.cellSize.y;
        _regionDataMgr = SingletonGameObject<GameManager>.Instance.RegionDataManager;
        _levelYPosition = new Dictionary<int, float>();
        _orderedLevelList = new List<int>();

        float yPos = 0;
        List<int> enabledRegions = _regionDataMgr.GetEnabledTravelableDataIds();
        // Sorting fixes both the stacking order of regions and the index used below to center the
        // scroll view.
        enabledRegions.Sort();

        foreach(int dataId in enabledRegions)
        {
            MinimapRegionComponent region = SingletonGameObject<UIManager>.Instance.AddComponent<MinimapRegionComponent>(_mapParentObj);
            region.Init(dataId);

            List<LevelMarkerData> levelMarkers = _regionDataMgr.GetDataById(dataId).GetAllLevelMarkerData();
            int numLevels = levelMarkers.Count;
            int index = 0;
            foreach(LevelMarkerData level in levelMarkers)
            {
                // A level already placed by an earlier region keeps that first position. Index
                // isn't advanced, so the next new level takes this slot.
                if(_levelYPosition.ContainsKey(level.LevelId))
                {
                    continue;
                }
                
                // Levels are spread evenly over the region's band: with a cell height of 600, a
                // region starting at 1200 with four levels gives 1200, 1350, 1500 and 1650.
                _levelYPosition[level.LevelId] = yPos + (_totalHeightPerRegion / numLevels) * index++;
                _orderedLevelList.Add(level.LevelId);
            }

            yPos += _totalHeightPerRegion;
        }

        SingletonGameObject<UIManager>.Instance.AddComponent<MinimapRegionComponent>(_mapParentObj).InitComingSoonComponent();

        // As the last child of its parent, the social path is drawn above its earlier siblings,
        // since Unity UI renders children in order.
        _socialPath.SetAsLastSibling();
        SetPlayerProgress();

        Events.Instance.AddListener<SocialGraphUpdateEvent>(OnSocialProgressionUpdated);
        // in case the data is already downloaded when the map loads, or the user is already logged in
        OnSocialProgressionUpdated(null);

        int highestUnlockedDataId = _regionDataMgr.GetHighestUnlockedRegionId();
        // An id missing from the list falls back to index 0 after a warning.
        int centerDataIndex = enabledRegions.IndexOf(highestUnlockedDataId);
        if (centerDataIndex == -1)
        {
            DebugLog.LogWarning($"Cannot find region {highestUnlockedDataId} in the enabled region list");
            centerDataIndex = 0;
        }

        // With five enabled regions and the highest unlocked one at index 2, the position is 2 / 5
        // = 0.4; the coming-soon component isn't counted.
        _scrollRectNormalizedCenter = (float) centerDataIndex / (float) enabledRegions.Count;
        _mapScrollRect.verticalNormalizedPosition = _scrollRectNormalizedCenter;

        Events.Instance.AddListener<UIOrientationChangedEvent>(OnUIOrientationChanged);

        base.Init();
    }

    private void OnSocialProgressionUpdated(SocialGraphUpdateEvent evt)
    {
        List<SocialGraphData> socialGraph = SingletonGameObject<SocialManager>.Instance.SocialGraph;
        // A null graph leaves any existing friend markers as they are.
        if (socialGraph == null)
        {
            return;
        }

        Dictionary<int, List<string>> friendsPerLevel = new Dictionary<int, List<string>>();

        foreach(SocialGraphData data in socialGraph)
        {
            if (string.IsNullOrEmpty(data.HighestLevel))
            {
                continue;
            }

            int highestLevel = 0;
            // Any parse failure is logged with the player's Facebook id, and that friend is
            // skipped rather than placed at level 0.
            try
            {
                highestLevel = int.Parse(data.HighestLevel);
            }
            catch
            {
                DebugLog.LogError($"Bad highest level number {data.HighestLevel} returned for player {data.FacebookData.FacebookId}");
                continue;
            }

            if (!friendsPerLevel.ContainsKey(highestLevel))
            {
                friendsPerLevel[highestLevel] = new List<string>();
            }

            // Friends are grouped under the level number they reached.
            friendsPerLevel[highestLevel].Add(data.FacebookData.FacebookId);
        }

        // aggregate social data if there is a lot of it
        AggregateSocialData(friendsPerLevel);

        // The markers of an earlier graph are removed before the new ones are added.
        foreach (Transform marker in _friendsPath)
        {
            // Destroy takes effect at the end of the frame, so the children stay in place while
            // this loop enumerates them.
            Destroy(marker.gameObject);
        }
        foreach(KeyValuePair<int, List<string>> kvp in friendsPerLevel)
        {
            var friendsComponent = SingletonGameObject<UIManager>.Instance.AddComponent<FriendsProgressComponent>(
                _friendsPath.gameObject);

            friendsComponent.Init(kvp.Value);

            // A level with no recorded offset leaves the marker at its default position.
            SetPostion(kvp.Key, friendsComponent.GetComponent<RectTransform>());
        }
    }
    
    public void SetPlayerProgress()
    {
        // Falls back to the default region's highest incomplete unlocked marker when nothing is
        // completed yet.
        LevelMarkerData highestCompletedMarker = _regionDataMgr.GetHighestCompletedLevel();
        if (highestCompletedMarker == null)
        {
            // the region data should always be loaded by the time this is called
            highestCompletedMarker = _regionDataMgr.GetDataById(Constants.DefaultRegionId).GetHighestIncompleteUnlockedMarker() as LevelMarkerData;
        }
        if (highestCompletedMarker == null)
        {
            // don't show the player if there's no marker to place them on. This can happen with dev tools
            return;
        }

        int playerHighestLevelId = highestCompletedMarker.LevelId;

        PlayerBalloonComponent playerBalloon = SingletonGameObject<UIManager>.Instance.AddComponent<PlayerBalloonComponent>(_playerPath.gameObject);
        SetPostion(playerHighestLevelId, playerBalloon.GetComponent<RectTransform>());

        if (SingletonGameObject<GameManager>.Instance.AuthManager.IsFacebookLoggedIn)
        {
            // The picture arrives through a callback and is wrapped in a sprite covering the whole
            // texture with a centered pivot. Without a Facebook login, the balloon gets only the
            // vehicle icon.
            SingletonGameObject<SocialManager>.Instance.GetFriendTexture(SingletonGameObject<SocialManager>.Instance.FacebookId, (Texture2D texture) =>
            {
                playerBalloon.SetPlayerPicture(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
            }
            );
        }

        playerBalloon.SetPlayerBalloon(
            VehicleUtilities.GetIcon(SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerProfile.EquippedVehicle));
    }

    public override void OnDestroy()
    {
        // Both listeners are removed so that neither handler runs on a destroyed widget.
        Events.Instance.RemoveListener<SocialGraphUpdateEvent>(OnSocialProgressionUpdated);
        Events.Instance.RemoveListener<UIOrientationChangedEvent>(OnUIOrientationChanged);

        base.OnDestroy();
    }

    private void OnUIOrientationChanged(UIOrientationChangedEvent evt)
    {
        // Reapplies the value stored at Init instead of recomputing it, so the view returns to the
        // highest unlocked region.
        _mapScrollRect.verticalNormalizedPosition = _scrollRectNormalizedCenter;
    }

    private void SetPostion(int levelId, RectTransform marker)
    {
        if (!_levelYPosition.ContainsKey(levelId))
        {
            return;
        }

        // Only the y offset is set; x is always 0.
        marker.anchoredPosition = new Vector2(0, _levelYPosition[levelId]);
    }

    /// <summary>
    /// Starting at each level that has friends on it, moves the friends of that level and the following
    /// levels, up to the aggregation threshold, onto that first level, then continues after the group.
    /// </summary>
    private void AggregateSocialData(Dictionary<int, List<string>> friendsPerLevel)
    {
        // Take a threshold of 3, ordered levels 10 to 14, and friends on 11, 12 and 14. Level 10
        // has none. Level 11 gathers 11, 12 and 13, and i jumps to 4, past the last start index 5
        // − 3 = 2. So the friends on 14 keep their own marker.
        int numLevels = _orderedLevelList.Count;
        // A threshold of 0 or less, or one larger than the level count, skips aggregation entirely.
        for (int i = 0; _markerAggregationThreshold > 0 && i <= numLevels - _markerAggregationThreshold; i++)
        {
            List<string> combinedFriendsIds = new List<string>();
            int levelId = _orderedLevelList[i];
            if (!friendsPerLevel.ContainsKey(levelId))
            {
                continue;
            }

            for (int j = 0; j < _markerAggregationThreshold; j++)
            {
                int nextLevelId = _orderedLevelList[i + j];

                if (friendsPerLevel.ContainsKey(nextLevelId))
                {
                    combinedFriendsIds.AddRange(friendsPerLevel[nextLevelId]);
                    // The run's first level is removed too, at j = 0, and the merged list is
                    // stored back under it after the loop.
                    friendsPerLevel.Remove(nextLevelId);
                }
            }

            friendsPerLevel[levelId] = combinedFriendsIds;

            // Together with the loop's i++, this moves i to the first level after the run.
            i += _markerAggregationThreshold - 1;
        }
    }
}
