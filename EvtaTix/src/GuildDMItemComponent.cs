/*
 * Shows one direct message in one of two layouts. If the sender id equals the signed-in identity
 * from AuthManager, the me container is shown; otherwise the default one is. The chosen layout
 * gets the icon, body, relative time and a role frame, and the other layout's fields are left
 * untouched. A null item clears texts, sprites and frames in both layouts but does not change
 * which container is active.
 */
using EvtaTix.TransactionServer;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class GuildDMItemComponent : ListViewItem, IResizableItem
{
    public bool SetNativeSize = true;

    #region Properties
    [SerializeField]
    private GameObject _defaultContainer;
    [SerializeField]
    private Image _defaultIcon;
    [SerializeField]
    private Text _defaultMessage;
    [SerializeField]
    private Text _defaultTime;
    /// <summary>
    /// Frames chosen by sender role through GuildUtils.SetFrame; the me layout has its own set.
    /// </summary>
    [SerializeField]
    private Image[] _defaultFrames;
    [SerializeField]
    private GameObject _meContainer;
    [SerializeField]
    private Image _meIcon;
    [SerializeField]
    private Text _meMessage;
    [SerializeField]
    private Text _meTime;
    [SerializeField]
    private Image[] _meFrames;
    /// <summary>
    /// Six entries: the icon parent, message and time of both layouts.
    /// </summary>
    public GameObject[] ObjectsToResize
    {
        get
        {
            return new GameObject[6]
            {
                _defaultIcon.transform.parent.gameObject
                , _defaultMessage.gameObject
                , _defaultTime.gameObject
                , _meIcon.transform.parent.gameObject
                , _meMessage.gameObject
                , _meTime.gameObject
            };
        }
    }

    #endregion

    #region Public Methods
    public void SetData(GuildDMItemDescription item)
    {
        if (item == null)
        {
            _defaultIcon.sprite = null;
            _defaultMessage.text = string.Empty;
            _defaultTime.text = string.Empty;
            foreach (Image frame in _defaultFrames)
            {
                frame.gameObject.SetActive(false);
            }
            _meIcon.sprite = null;
            _meMessage.text = string.Empty;
            _meTime.text = string.Empty;
            foreach (Image frame in _meFrames)
            {
                frame.gameObject.SetActive(false);
            }
        }
        else
        {
            if (item.GuildDM.SenderID == SingletonGameObject<GameManager>.Instance.AuthManager.IdentityId)
            {
                _defaultContainer.SetActive(false);
                _meContainer.SetActive(true);
                _meIcon.sprite = item.Icon;
                _meMessage.text = item.GuildDM.Body;
                // SendTimeMillis is milliseconds since the epoch; it is turned into a DateTime and
                // then into relative text.
                _meTime.text = GuildUtils.TimeAgo(PlayerClockManager.DateTimeFromMillisFromEpoch(item.GuildDM.SendTimeMillis));
                GuildUtils.SetFrame(item.GuildDM.SenderGuildMemberRole, _meFrames);
            }
            else
            {
                _defaultContainer.SetActive(true);
                _meContainer.SetActive(false);
                _defaultIcon.sprite = item.Icon;
                _defaultMessage.text = item.GuildDM.Body;
                _defaultTime.text = GuildUtils.TimeAgo(PlayerClockManager.DateTimeFromMillisFromEpoch(item.GuildDM.SendTimeMillis));
                GuildUtils.SetFrame(item.GuildDM.SenderGuildMemberRole, _defaultFrames);
            }
        }

        // Both icons are resized, even though only one layout is shown. Each icon turns clear when
        // it has no sprite, so a stale sprite in the hidden layout keeps its colour.
        if (SetNativeSize)
        {
            _defaultIcon.SetNativeSize();
            _meIcon.SetNativeSize();
        }
        _defaultIcon.color = _defaultIcon.sprite == null ? Color.clear : Color.white;
        _meIcon.color = _meIcon.sprite == null ? Color.clear : Color.white;
    }
    #endregion
}
