/*
 * Shows one direct-message thread in a list row: the friend's icon, name and last message body, a
 * role frame and an unread-count badge. SetData fills these from a GuildDMSummaryItemDescription.
 * On a null item it clears them and hides the badge and every role frame. ObjectsToResize exposes
 * the icon's parent, the texts and the badge for resizing.
 */
using EvtaTix.TransactionServer;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class GuildDMSummaryItemComponent : ListViewItem, IResizableItem
{
    public bool SetNativeSize = true;

    #region Properties
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _message;
    [SerializeField]
    private Image _countBacking;
    [SerializeField]
    private Text _count;
    [SerializeField]
    private Image[] _roleFrames;

    public GameObject[] ObjectsToResize
    {
        get
        {
            return new GameObject[]
            {
                _icon.transform.parent.gameObject
                , _name.gameObject
                , _message.gameObject
                , _countBacking.gameObject
                , _count.gameObject
            };
        }
    }

    public Image Icon
    {
        get{return _icon;}
    }

    public Text Name
    {
        get{ return _name; }
    }

    public Text Message
    {
        get{ return _message; }
    }

    public Image CountBacking
    {
        get{ return _countBacking; }
    }

    public Text Count
    {
        get{ return _count; }
    }

    public Image[] RoleFrames
    {
        get{return _roleFrames;}
    }

    /// <summary>
    /// The summary and friend from the last SetData; both are null after SetData(null).
    /// </summary>
    public GuildDMSummary GuildDmSummary
    {
        get;
        set;
    }

    public GuildMember Friend
    {
        get;
        set;
    }
    #endregion

    #region Public Methods
    public void SetData(GuildDMSummaryItemDescription item)
    {
        if (item == null)
        {
            Icon.sprite = null;
            Name.text = string.Empty;
            Message.text = string.Empty;
            Count.text = string.Empty;
            CountBacking.gameObject.SetActive(false);
            foreach (Image roleFrame in RoleFrames)
            {
                roleFrame.gameObject.SetActive(false);
            }
            GuildDmSummary = null;
            Friend = null;
        }
        else
        {
            Friend = item.Friend;
            Icon.sprite = item.Icon;
            // The name comes from the item's Friend, so a non-null item needs non-null Friend and
            // GuildDMSummary.
            Name.text = Friend.PlayerName;
            Message.text = item.GuildDMSummary.LastMessageBody;
            // With no unread messages only the backing is hidden; the count text is not updated.
            if (item.GuildDMSummary.unreadMessageCount > 0)
            {
                Count.text = item.GuildDMSummary.unreadMessageCount.ToString();
                CountBacking.gameObject.SetActive(true);
            }
            else
            {
                CountBacking.gameObject.SetActive(false);
            }
            GuildUtils.SetFrame(item.GuildDMSummary.FriendGuildRole, RoleFrames);
            GuildDmSummary = item.GuildDMSummary;
        }
        if (SetNativeSize)
        {
            Icon.SetNativeSize();
        }
        // A null sprite turns the icon clear instead of hiding its object.
        Icon.color = Icon.sprite == null ? Color.clear : Color.white;
    }
    #endregion
}
