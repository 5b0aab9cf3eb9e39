/*
 * Renders one inbox row from an InboxItemDescription and declares that serializable description.
 * SetData first resets the sender frames, the accept label and the backing width. It then either
 * blanks the row for a null item, or chooses the visible buttons from the request type, builds the
 * message text with a reward list and fills sender portraits for social mail. Finally it sizes the
 * icon and makes any image without a sprite transparent. Button labels are localized once in Awake
 * and reused by every later SetData call.
 */
using I2.Loc;
using EvtaTix.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class InboxItemComponent : ListViewItem, IResizableItem
{
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _message;
    [SerializeField]
    private Button _buttonSend;
    [SerializeField]
    private Button _buttonAccept;
    [SerializeField]
    private Text _buttonAcceptText;
    [SerializeField]
    private Button _buttonDecline;
    [SerializeField]
    private GridLayoutGroup _gridLayout;
    [SerializeField]
    private Image[] _senderImageFrames;
    [SerializeField]
    private Image[] _senderImages;
    [SerializeField]
    private RectTransform _senderBacking;

    private string _acceptText;
    private string _claimText;
    private string _okayText;

    /// <summary>
    /// The sender backing uses _originalWidth by default and _shortenedWidth only for guild
    /// invites, which also show the decline button.
    /// </summary>
    private float _originalWidth = 382f;
    private float _shortenedWidth = 224f;

    public bool SetNativeSize = true;

    /// <summary>
    /// Rebuilds the array from the icon's parent, the send and accept buttons, the message and the
    /// grid layout on each read; the decline button and sender backing are not in it.
    /// </summary>
    public GameObject[] ObjectsToResize
    {
        get
        {
            GameObject[] objects =
            {
                Icon.transform.parent.gameObject,
                ButtonSend.gameObject,
                ButtonAccept.gameObject,
                Message.gameObject,
                GridLayout.gameObject
            };
            return objects;
        }
    }
    public Image Icon
    {
        get
        {
            return _icon;
        }
    }
    public Button ButtonSend
    {
        get
        {
            return _buttonSend;
        }
    }
    public Button ButtonAccept
    {
        get
        {
            return _buttonAccept;
        }
    }
    public Text ButtonAcceptText
    {
        get
        {
            return _buttonAcceptText;
        }
    }
    public Button ButtonDecline
    {
        get
        {
            return _buttonDecline;
        }
    }
    public Text Message
    {
        get
        {
            return _message;
        }
    }
    public GridLayoutGroup GridLayout
    {
        get
        {
            return _gridLayout;
        }
    }

    protected override void Awake()
    {
        _acceptText = ScriptLocalization.Get("Btn_Accept");
        _claimText = ScriptLocalization.Get("Btn_Claim");
        _okayText = ScriptLocalization.Get("Okay");
        base.Awake();
    }
    public void SetData(InboxItemDescription item)
    {
        // Hide all sender images
        for (int i = 0; i < MailManager.MAX_GROUPING; i++)
        {
            // Both sender arrays must hold at least MAX_GROUPING entries, or this loop throws
            // IndexOutOfRangeException.
            _senderImageFrames[i].gameObject.SetActive(false);
        }
        ButtonAcceptText.text = string.Empty;
        // The reset means a component that last showed a guild invite returns to full width, since
        // only the guild invite branch narrows it again.
        SetBackingSize(_originalWidth);

        if (item == null)
        {
            Icon.sprite = null;
            Message.text = string.Empty;
            for (int i = 0; i < MailManager.MAX_GROUPING; i++)
            {
                _senderImages[i].sprite = null;
            }
        }
        else
        {
            // Set button states correctly
            Icon.sprite = item.Icon;

            // The request type is a string compared with the enum member's name, so Ask rows show
            // only an active send button.
            if (item.FacebookRequestType == Enum.GetName(typeof(RequestType), RequestType.Ask))
            {
                ButtonSend.gameObject.SetActive(true);
                ButtonAccept.gameObject.SetActive(false);
                ButtonDecline.gameObject.SetActive(false);

                ButtonSend.interactable = true;
                ButtonAccept.interactable = false;
                ButtonDecline.interactable = false;
            }
            else
            {
                ButtonSend.gameObject.SetActive(false);
                ButtonAccept.gameObject.SetActive(true);

                // Only guild invites get a decline button and the narrower backing; other non-Ask
                // types show accept alone.
                if (item.FacebookRequestType == Enum.GetName(typeof(RequestType), RequestType.GuildInvite))
                {
                    ButtonDecline.gameObject.SetActive(true);
                    ButtonDecline.interactable = true;
                    SetBackingSize(_shortenedWidth);
                }
                else
                {
                    ButtonDecline.gameObject.SetActive(false);
                    ButtonDecline.interactable = false;
                }

                ButtonSend.interactable = false;
                ButtonAccept.interactable = true;

                if (item.MessageType == MailManager.MAIL_EVENT_REWARD)
                {
                    // Event rewards read Claim when a payload is attached and Okay when not; every
                    // other mail type reads Accept.
                    ButtonAcceptText.text = item.Payload != null ? _claimText : _okayText;
                }
                else
                {
                    ButtonAcceptText.text = _acceptText;
                }
            }

            // Write text
            string messageText = item.Message;
            if (item.Payload != null)
            {
                messageText += '\n';
                // Rewards follow a newline as count, localized name and a plural s when the count
                // exceeds one, and vehicles use their own name lookup. Example: message Hi with
                // rewards A=2 and B=1 gives Hi, a newline, then 2 As, 1 B.
                foreach (KeyValuePair<string, int> kvp in item.Payload.reward)
                {
                    string itemName = null;
                    if (SingletonGameObject<GameManager>.Instance.DisplayInventoryManager.ItemHasTag(kvp.Key, InventoryItem.Tag.VEHICLE))
                    {
                        itemName = VehicleUtilities.GetLocalizedName(kvp.Key);
                    }
                    else
                    {
                        itemName = SingletonGameObject<ContentManager>.Instance.GetLocalizedName(kvp.Key);
                    }
                    messageText += kvp.Value + " " + itemName + (kvp.Value > 1 ? "s" : string.Empty);
                    // A comma follows each entry whose key differs from the last entry's key, so
                    // this relies on unique keys; Last() walks the collection again on every pass.
                    if (kvp.Key != item.Payload.reward.Last().Key)
                    {
                        messageText += ", ";
                    }
                }
            }

            Message.text = messageText;
            if (item.MessageType == MailManager.MAIL_FACEBOOK)
            {
                // Only Facebook mail shows portraits, and more SocialSenders than sender frames
                // would index past the arrays.
                for (int i = 0; i < item.SocialSenders.Count; i++)
                {
                    _senderImageFrames[i].gameObject.SetActive(true);
                    _senderImages[i].sprite = item.SocialSenders[i];
                }
            }
        }
        // This runs after the sprite is assigned, so the icon takes the new sprite's native size.
        if (SetNativeSize)
        {
            Icon.SetNativeSize();
        }
        // An Image without a sprite draws as a plain white rectangle, so empty icons and portraits
        // are made fully transparent.
        Icon.color = (Icon.sprite == null) ? Color.clear : Color.white;
        // Set the _senderImages colors to clear if missing sprite
        for (int i = 0; i < MailManager.MAX_GROUPING; i++)
        {
            _senderImages[i].color = (_senderImages[i].sprite == null) ? Color.clear : Color.white;
        }
    }
    private void SetBackingSize(float width)
    {
        _senderBacking.sizeDelta = new Vector2(width, _senderBacking.sizeDelta.y);
    }
}
[Serializable]
public class InboxItemDescription
{
    [SerializeField]
    public List<string> MessageIds;

    [SerializeField]
    public string MessageType;
    [SerializeField]
    public string FacebookRequestType;

    [SerializeField]
    public Sprite Icon;

    [SerializeField]
    public string Sender;

    [SerializeField]
    public string Message;

    [SerializeField]
    public BundleData Payload;

    [SerializeField]
    public List<Sprite> SocialSenders;
}
