using System;
using UnityEngine;

/// <summary>
/// The friends tab of the social panel: the inbox, fetched as the tab opens, with a row per group
/// of mail whose buttons accept it (an ask's send button answers it with lives) or decline it, and
/// the friend picker to ask friends for lives, send them lives or invite them to the club.
/// </summary>
public class InboxPanelWidget : WidgetController
{
    [SerializeField] private InboxListView _listView;

    public override void Init()
    {
        Events.Instance.AddListener<MailEvent>(OnMailEvent);
        SingletonGameObject<GameManager>.Instance.MailManager.FetchMail();
        base.Init();
    }

    private void OnMailEvent(MailEvent msg)
    {
        MailManager mailManager = SingletonGameObject<GameManager>.Instance.MailManager;
        _listView.Clear();
        foreach (InboxItemDescription item in mailManager.InboxItems)
        {
            InboxItemComponent row = _listView.GetItem(_listView.Add(item));
            row.ButtonSend.onClick.RemoveAllListeners();
            row.ButtonSend.onClick.AddListener(() => mailManager.Accept(item));
            row.ButtonAccept.onClick.RemoveAllListeners();
            row.ButtonAccept.onClick.AddListener(() => mailManager.Accept(item));
            row.ButtonDecline.onClick.RemoveAllListeners();
            row.ButtonDecline.onClick.AddListener(() => mailManager.Decline(item));
        }
    }

    /// <summary>
    /// Opens the friend picker for a RequestType by name: Ask, Send or GuildInvite.
    /// </summary>
    public void OpenFriendPicker(string requestType)
    {
        SingletonGameObject<UIManager>.Instance.OpenPopup<MFSController>().Init((RequestType)Enum.Parse(typeof(RequestType), requestType));
    }

    public override void OnDestroy()
    {
        Events.Instance.RemoveListener<MailEvent>(OnMailEvent);
        base.OnDestroy();
    }
}
