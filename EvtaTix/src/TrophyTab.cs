/*
 * Shows a scrapbook page for one enabled region. The page holds the region name as the inventory
 * header and a location picture, or a cloud sprite for regions above the highest unlocked id. It
 * also holds polaroids for the region's buildables, localized progress labels, and percentage bars
 * for three difficulties plus buildable collection. Start picks the first region, and
 * InitTrophyTab rebuilds the whole page for it. The flip callbacks call InitTrophyTab again with
 * the previous or next entry of _enabledRegions. UIContentLoadedEvent refreshes the location
 * picture or an owned polaroid once its sprite has loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UIWidgets;

using I2.Loc;

public class TrophyTab : FlippableTab
{
    [SerializeField]
    private Image _location;

    [SerializeField]
    private Image _bookmark;

    [SerializeField]
    private GameObject[] _buildables;

    [SerializeField]
    private Progressbar[] _progressbars;

    [SerializeField]
    private Text[] _progressTexts;

    [SerializeField]
    private Toggle[] _toggles;

    [SerializeField]
    private PageIndicator _pageIndicator;

    [SerializeField]
    private Sprite _cloudImage;
      
    /// <summary>
    /// Bars and toggles 0 to 2 show difficulties 1 to 3, and slot 3 shows buildables. All four
    /// labels are set, so each inspector array needs at least four entries.
    /// </summary>
    private static readonly int MAX_LEVEL_PROGRESS               = 3;
    private static readonly int BUILDABLE_PROGRESS_POSITION      = 3;
    private static readonly int TOTAL_PROGRESS_TRACKED           = 4;      

    /// <summary>
    /// Appended to a buildable's item name to form its sprite id, which also keys _ownedBuildables
    /// and is matched against loaded content ids.
    /// </summary>
    private static readonly string COMPLETE_SUFFIX               = "_COMPLETE";      
    private static readonly string BUILDABLE_EMPTY               = "POLAROID_EMPTY";
    /// <summary>
    /// Index order matches the bars. Each key is the prefix plus the region id, so region 2 uses
    /// "ScrapbookProgression_Plane_2" for slot 2.
    /// </summary>
    private static readonly string[] PROGRESSION_LOCALIZATION_KEY_PREFIX 
        = {
            "ScrapbookProgression_Car_",
            "ScrapbookProgression_Train_", 
            "ScrapbookProgression_Plane_",
            "ScrapbookProgression_Buildables_",
          };

    private int _regionId;
    private List<int> _enabledRegions;
    private RegionData _regionData;
    /// <summary>
    /// Owned polaroids keyed by their sprite id, rebuilt by every InitTrophyTab so that late sprite
    /// loads reach the right slot.
    /// </summary>
    private Dictionary<string, GameObject> _ownedBuildables;

    void Start()
    {
        _enabledRegions = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetEnabledTravelableDataIds();

        var currentRegion = SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion;

        int regionId = currentRegion.DataId;

        // An event region's id is integer-divided by 100 before the lookup. An id that isn't in
        // the enabled list falls back to the default region.
        if (currentRegion.IsEvent)
        {
            regionId /= 100;
        }
        if (!_enabledRegions.Contains(regionId))
        {
            regionId = EvtaTix.Constants.Constants.DefaultRegionId;
        }

        InitTrophyTab(regionId);

        // Registered after the first InitTrophyTab, which creates the _ownedBuildables that the
        // handler reads.
        Events.Instance.AddListener<UIContentLoadedEvent>(OnUIAssetsLoaded);

        Init();
    }

    protected override void OnEnable()
    {
        // Unity calls OnEnable before Start, so on the first enable no region is loaded yet and
        // the header is left for InitTrophyTab to set.
        if (_regionData != null)
        {
            gameObject.GetComponentInParent<InventoryPanelWidget>().SetHeader(ScriptLocalization.Get(_regionData.Name));
        }
        base.OnEnable();
    }

    private void InitTrophyTab(int regionId)
    {
        _regionId = regionId;
        _regionData = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(_regionId);
        gameObject.GetComponentInParent<InventoryPanelWidget>().SetHeader(ScriptLocalization.Get(_regionData.Name));

        // Recreated for each region so that polaroids of the previous region no longer match load
        // events.
        _ownedBuildables = new Dictionary<string, GameObject>();

        // ClearTrophy must run before SetPhotos. It hides every polaroid and resets its data, so
        // slots the new region doesn't fill show nothing from the previous one.
        ClearTrophy();
        SetLocation();
        SetPhotos();
        SetProgressTexts();
        SetProgress();
        SetPage();
    }

    private void SetProgressTexts()
    {
        int regionId = _regionData.DataId;

        for (int z = 0; z < TOTAL_PROGRESS_TRACKED; z++)
        {
            _progressTexts[z].text = ScriptLocalization.Get(PROGRESSION_LOCALIZATION_KEY_PREFIX[z] + regionId.ToString());
        }
    }

    private void SetProgress()
    {
        for (int difficulty = 0; difficulty < MAX_LEVEL_PROGRESS; difficulty++)
        {
            _progressbars[difficulty].Value = GetLevelProgress(difficulty + 1);
            // A toggle is on only at exactly 100, which the truncating percentage reaches only
            // when everything counted is done.
            _toggles[difficulty].isOn = _progressbars[difficulty].Value == 100;
        }

        _progressbars[BUILDABLE_PROGRESS_POSITION].Value = GetBuildableProgress();
        _toggles[BUILDABLE_PROGRESS_POSITION].isOn = _progressbars[BUILDABLE_PROGRESS_POSITION].Value == 100;
    }

    private int GetBuildableProgress()
    {
        int collected = 0;
        int total = 0;

        foreach (RegionMarkerData data in _regionData.MarkerDataById.Values)
        {
            BuildableMarkerData buildable = data as BuildableMarkerData;
            if (buildable != null)
            {
                total += 1;
                if (EvtaTix.Store.GameStoreData.Instance.GetItemBalance(buildable.BuildableItemName) > 0)
                {
                    collected += 1;
                }
            }
        }

        if (total == 0)
        {
            return 0;
        }

        // Truncates toward zero: 3 of 7 collected gives 42, and a region with no buildables
        // reports 0.
        return (int)(((double)collected / (double)total) * 100);
    }

    private int GetLevelProgress(int difficulty)
    {
        int completed, total;
        _regionData.GetCompletedLevelsCountAtDifficulty(difficulty, out total, out completed);

        // Returns 0 when no levels exist at this difficulty, avoiding a division by zero.
        if (total == 0)
        {
            return 0;
        }

        return (int)(((double)completed / (double)total) * 100);
    }

    private void SetLocation()
    {
        int highestUnlockedRegionId = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetHighestUnlockedRegionId();
		// Regions whose id isn't above the highest unlocked id get their map sprite; higher ones
		// show the cloud.
		if (highestUnlockedRegionId >= _regionData.DataId)
        {
            _location.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(GetRegionPrefix(_regionData.DataId));
        }
        else
        {
            _location.sprite = _cloudImage;
        }
    }

    private string GetRegionPrefix(int regionId)
    {
		// The same id is compared with loaded content ids, so the location is redrawn when its
		// sprite arrives.
		return "MAP_R" + regionId.ToString();
    }

    private void SetPhotos()
    {
        int i = 0;
        // Slot i advances only for buildable markers, so the nth buildable in dictionary order
        // fills the nth slot. Unowned ones stay shown but keep the empty image and blank item name
        // from ClearTrophy, so OnClick ignores them.
        foreach (KeyValuePair<int, RegionMarkerData> kvp in _regionData.MarkerDataById)
        {
            BuildableMarkerData buildable = kvp.Value as BuildableMarkerData;
            if (buildable != null)
            {
                _buildables[i].gameObject.SetActive(true);
                SmallPolaroid polarDataContainer = _buildables[i].GetComponent<SmallPolaroid>();
                Image image = _buildables[i].GetComponentInChildren<Image>();

                //load player state
                if (SingletonGameObject<PlayerPersistenceManager>.Instance.DoesPlayerOwnBuildable(buildable.BuildableItemName))
                {
                    bool isDefaultSprite = false;
                    // When only a default sprite is available, the polaroid is disabled and shown
                    // empty. It stays registered in _ownedBuildables, so OnUIAssetsLoaded can set
                    // the real sprite and enable it later.
                    image.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(buildable.BuildableItemName + COMPLETE_SUFFIX, out isDefaultSprite);
                    _ownedBuildables[buildable.BuildableItemName + COMPLETE_SUFFIX] = _buildables[i];

                    polarDataContainer.BuildableDisplayName = ScriptLocalization.Get(buildable.LocalizedNameKey);
                    polarDataContainer.MarkerId = buildable.MarkerId;
                    polarDataContainer.BuildableItemName = buildable.BuildableItemName;

                    if (isDefaultSprite)
                    {
                        polarDataContainer.enabled = false;
                        image.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(BUILDABLE_EMPTY);
                    }
                }

                i += 1;
            }
        }
    }

    private void SetPage()
    {
        // Page numbers are 1-based positions in the enabled list.
        _pageIndicator.SetPageNumber(_enabledRegions.IndexOf(_regionId) + 1, _enabledRegions.Count, true);
    }

    private void ClearTrophy()
    {
        foreach (GameObject buildable in _buildables)
        {
            SmallPolaroid polarDataContainer = buildable.GetComponent<SmallPolaroid>();
            Image image = buildable.GetComponentInChildren<Image>();
            polarDataContainer.BuildableDisplayName = string.Empty;
            polarDataContainer.BuildableItemName = string.Empty;
            polarDataContainer.MarkerId = 0;
            // Re-enables polaroids that an earlier region disabled while waiting for a sprite.
            polarDataContainer.enabled = true;
            image.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(BUILDABLE_EMPTY);
            buildable.SetActive(false);
        }
    }

    private void SetBookmark()
    {
        // Enable image if on highest unlocked -- bookmark
        int highestUnlockedRegionId = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetHighestUnlockedRegionId();
        if (highestUnlockedRegionId == _regionId)
        {
            _bookmark.gameObject.SetActive(true);
        }
        else
        {
            _bookmark.gameObject.SetActive(false);
        }
    }

    // This is for when a polaroid on the map is clicked. 
    public void OnClick(SmallPolaroid component)
    {
        // empty/dormant case
        if (component.BuildableItemName == string.Empty ||
            !component.enabled)
        {
            return;
        }

        // locked case
        if (!SingletonGameObject<PlayerPersistenceManager>.Instance.DoesPlayerOwnBuildable(component.BuildableItemName))
        {
            return;
        }

        SingletonGameObject<UIManager>.Instance.OpenPopup<PolaroidPopupController>(isModal: true).Init(
            component.MarkerId,
            _regionId,
            component.BuildableDisplayName, 
            component.BuildableItemName
            );  
    }

    public override void OnDestroy()
    {
        Events.Instance.RemoveListener<UIContentLoadedEvent>(OnUIAssetsLoaded);
        base.OnDestroy();
    }

    protected override void OnScrollUp()
    {
        if (_regionId != _enabledRegions.Last())
        {
            base.OnScrollUp();
        }
    }

    protected override void OnScrollDown()
    {
        if (_regionId != _enabledRegions.First())
        {
            base.OnScrollDown();
        }
    }

    public override void OnFlipUpToMiddle()
    {
        if (InputDirection == ScrollInputDirection.Vertical)
        {
            // Vertical and horizontal input map the same flip to opposite neighbors: an up-flip
            // loads the next region vertically and the previous one horizontally.
            InitTrophyTab(_enabledRegions[_enabledRegions.IndexOf(_regionId) + 1]);
        }
        else if (InputDirection == ScrollInputDirection.Horizontal)
        {
            InitTrophyTab(_enabledRegions[_enabledRegions.IndexOf(_regionId) - 1]);
        }
    }

    public override void OnFlipDownToMiddle()
    {
        if (InputDirection == ScrollInputDirection.Vertical)
        {
            InitTrophyTab(_enabledRegions[_enabledRegions.IndexOf(_regionId) - 1]);
        }
        else if (InputDirection == ScrollInputDirection.Horizontal)
        {
            InitTrophyTab(_enabledRegions[_enabledRegions.IndexOf(_regionId) + 1]);
        }
    }

    private void OnUIAssetsLoaded(UIContentLoadedEvent evt)
    {
        // The location sprite id is checked first; any other id is looked up among this region's
        // owned polaroids.
        if (evt.ContentID == GetRegionPrefix(_regionId))
        {
            SetLocation();
        }
        else if (_ownedBuildables.ContainsKey(evt.ContentID))
        {
            GameObject buildable = _ownedBuildables[evt.ContentID];
            Image image = buildable.GetComponentInChildren<Image>();
            image.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(evt.ContentID);
            // Re-enabling the polaroid lets OnClick open its popup.
            buildable.GetComponent<SmallPolaroid>().enabled = true;
        }
    }

    // Button methods
    public void GoToNextPage()
    {
        _pageIndicator.SetInteractable(false);

        if (InputDirection == ScrollInputDirection.Vertical) // down swipe on page
        {
            OnScrollDown();
        }
        else if (InputDirection == ScrollInputDirection.Horizontal) // right swipe on page
        {
            OnScrollUp();
        }
    }

    public void GoToPreviousPage()
    {
        _pageIndicator.SetInteractable(false);

        if (InputDirection == ScrollInputDirection.Vertical) // up swipe on page
        {
            OnScrollUp();
        }
        else if (InputDirection == ScrollInputDirection.Horizontal) // left swipe on page
        {
            OnScrollDown();
        }
    }
}
