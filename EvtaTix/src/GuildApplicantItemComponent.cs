/*
 * Fills one row of a guild applicant list from a GuildMemberItemDescription: the icon, the player
 * name and a Level label for the highest level reached. SetData clears the row on a null item.
 * ObjectsToResize hands the icon's parent, both texts and both buttons to whatever resizes the
 * row.
 */
using EvtaTix.TransactionServer;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class GuildApplicantItemComponent : ListViewItem, IResizableItem
{
    public bool SetNativeSize = true;

    #region Properties

    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _level;
    [SerializeField]
    private Button _yesButton;
    [SerializeField]
    private Button _noButton;
    /// <summary>
    /// Builds a new array on each call, in a fixed order.
    /// </summary>
    public GameObject[] ObjectsToResize
    {
        get
        {
            return new GameObject[]
            {
                _icon.transform.parent.gameObject
                , _name.gameObject
                , _level.gameObject
                , _noButton.gameObject
                , _yesButton.gameObject
            };
        }
    }

    public Image Icon
    {
        get{return _icon;}
    }

    public Text Name
    {
        get {return _name;}
    }

    public Text Level
    {
        get{return _level;}
    }

    public Button NoButton
    {
        get{return _noButton;}
    }

    public Button YesButton
    {
        get{return _yesButton;}
    }

    /// <summary>
    /// The member the row shows; it is null after SetData(null).
    /// </summary>
    public GuildMember GuildMember { get; set; }
    #endregion

    #region Public Methods
    public void SetData(GuildMemberItemDescription item)
    {
        if (item == null)
        {
            Icon.sprite = null;
            Name.text = string.Empty;
            Level.text = string.Empty;
            GuildMember = null;
        }
        else
        {
            Icon.sprite = item.Icon;
            Name.text = item.GuildMember.PlayerName;
            RegionData regionData;
            LevelMarkerData levelMarkerData;
            // HighestLevel is a string parsed with int.Parse, which throws on text that is not a
            // whole number. The level id is then resolved to a marker through the region data
            // manager.
            SingletonGameObject<GameManager>.Instance.RegionDataManager.GetRegionAndMarkerDataForLevelId(int.Parse(item.GuildMember.HighestLevel), out regionData, out levelMarkerData);
            // Shows the marker's display number, or "??" when no marker exists for that id.
            Level.text = I2.Loc.ScriptLocalization.Get("Level") + " " + (levelMarkerData != null ? levelMarkerData.DisplayNumber.ToString() : "??");
            GuildMember = item.GuildMember;
        }
        if (SetNativeSize)
        {
            Icon.SetNativeSize();
        }
        // A null sprite is hidden with a clear colour rather than by disabling the image.
        Icon.color = Icon.sprite == null ? Color.clear : Color.white;
    }
    #endregion
}
