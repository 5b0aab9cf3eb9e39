using System.Collections.Generic;
using System.Linq;
using EvtaTix.Store;
using EvtaTix.TransactionServer;
using I2.Loc;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The club hall, the club tab of a player in a club: the club's name, message of the day and
/// size, the current event's panel, the unread direct message count, and a tab each for the
/// members, the player's own profile, the chat, the direct messages and the event. Its tabs open
/// once the members are loaded. Leaving the club (or being removed) opens the club tab again,
/// which is then the search for a club.
/// </summary>
public class GuildMemberPanelWidget : WidgetController
{
	private enum HallTabs
	{
		Members,
		Profile,
		Chat,
		Messages,
		Event,
	}

	[SerializeField] private Tabs _tabs;
	[SerializeField] private Image _icon;
	[SerializeField] private Text _name;
	[SerializeField] private Text _motd;
	[SerializeField] private Text _size;
	[SerializeField] private Text _unreadCount;
	[SerializeField] private GuildHallEventPanel _eventPanel;
	[SerializeField] private GuildMembersTab _members;
	[SerializeField] private GuildMemberProfileTab _profile;
	[SerializeField] private GuildChatTab _chat;
	[SerializeField] private GuildDMTab _messages;
	[SerializeField] private GuildEventTab _event;

	/// <summary>
	/// The picture of a reward: its vehicle when it gives one, else its first item.
	/// </summary>
	public static Sprite GetDisplayIconFromRewardMap(Dictionary<string, int> rewardMap)
	{
		foreach (string itemId in rewardMap.Keys)
		{
			if (SingletonGameObject<GameManager>.Instance.DisplayInventoryManager.ItemHasTag(itemId, InventoryItem.Tag.VEHICLE))
			{
				return VehicleUtilities.GetIcon(itemId);
			}
		}

		return rewardMap.Count == 0 ? null : SingletonGameObject<ContentManager>.Instance.GetSprite(rewardMap.Keys.First());
	}

	public override void Init()
	{
		_tabs.TabObjects = new[]
		{
			new Tab { Name = HallTabs.Members.ToString(), TabObject = _members.gameObject },
			new Tab { Name = HallTabs.Profile.ToString(), TabObject = _profile.gameObject },
			new Tab { Name = HallTabs.Chat.ToString(), TabObject = _chat.gameObject },
			new Tab { Name = HallTabs.Messages.ToString(), TabObject = _messages.gameObject },
			new Tab { Name = HallTabs.Event.ToString(), TabObject = _event.gameObject },
		};
		_tabs.Start();
		_tabs.gameObject.SetActive(false);

		Events.Instance.AddListener<GuildMemberEvent>(OnMembersLoaded);
		Events.Instance.AddListener<GuildSetEvent>(OnGuildChanged);
		Events.Instance.AddListener<GuildUpdateEvent>(OnGuildChanged);
		Events.Instance.AddListener<GuildUnsetEvent>(OnGuildUnset);
		Events.Instance.AddListener<GuildDMCountUpdateEvent>(OnDMCountUpdate);
		Events.Instance.AddListener<UpdatedGuildEventListEvent>(OnGuildEventUpdated);

		GuildManager guildManager = SingletonGameObject<GameManager>.Instance.GuildManager;
		SetGuildData();
		_eventPanel.Init(guildManager.GetCurrentGuildEvent());
		guildManager.RefreshPlayerGuild(OnGuildRefreshed);
		guildManager.FetchGuildMembers(SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild.ID);
		guildManager.FetchGuildDirectMessagesCount();
		base.Init();
	}

	/// <summary>
	/// A member's message button opens the direct messages with that member.
	/// </summary>
	public void OnMessageClick(GuildMember member)
	{
		_tabs.SelectTab(HallTabs.Messages.ToString());
		_messages.OpenThread(member);
	}

	public void OnLeaveClick()
	{
		SingletonGameObject<UIManager>.Instance.OpenPopup<ConfirmationPopupController>().Init(ScriptLocalization.Get("Club_Leave_Confirm"), Leave, null);
	}

	/// <summary>
	/// The leader hands the club on (or deletes it when nobody but applicants is left) before
	/// leaving.
	/// </summary>
	private void Leave()
	{
		GuildManager guildManager = SingletonGameObject<GameManager>.Instance.GuildManager;
		if (GuildUtils.IAmGuildLeader())
		{
			guildManager.GuildLeaderQuitGuild();
		}
		else
		{
			guildManager.QuitGuild(SingletonGameObject<GameManager>.Instance.AuthManager.IdentityId);
		}
	}

	private void OnMembersLoaded(GuildMemberEvent msg)
	{
		Events.Instance.RemoveListener<GuildMemberEvent>(OnMembersLoaded);
		_tabs.OnTabSelect.AddListener(OnTabSelected);
		_tabs.gameObject.SetActive(true);
		_tabs.SelectTab(HallTabs.Members.ToString());
	}

	private void OnTabSelected(int index)
	{
		switch ((HallTabs)index)
		{
			case HallTabs.Members:
				_members.OnSetDefault();
				break;
			case HallTabs.Profile:
				_profile.Init();
				break;
			case HallTabs.Chat:
				_chat.Init();
				break;
			case HallTabs.Messages:
				_messages.Init();
				break;
			case HallTabs.Event:
				// The event quests whose requirements the player now meets become claimable.
				if (SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent() != null)
				{
					SingletonGameObject<GameManager>.Instance.GuildManager.RefreshPlayerRewardsState();
				}
				_event.Init();
				break;
		}
	}

	private void SetGuildData()
	{
		GuildData guild = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild;
		_icon.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(guild.Icon);
		_name.text = guild.Name;
		_motd.text = guild.MOTD;
		_size.text = guild.Size + "/" + GuildManager.MAX_GUILD_SIZE;
	}

	/// <summary>
	/// The club as the server has it now (its size, the player's role); a player no longer in it
	/// gets the search for a club.
	/// </summary>
	private void OnGuildRefreshed()
	{
		// The answer may come after the panel has closed.
		if (this == null)
		{
			return;
		}
		if (SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild == null)
		{
			OnGuildUnset(null);
		}
		else
		{
			SetGuildData();
		}
	}

	private void OnGuildChanged(GameEvent msg)
	{
		SetGuildData();
	}

	private void OnGuildUnset(GuildUnsetEvent msg)
	{
		SingletonGameObject<SocialPanelController>.Instance.OpenPanel(SocialPanelController.SocialPanelTabs.Club.ToString());
	}

	private void OnDMCountUpdate(GuildDMCountUpdateEvent msg)
	{
		int count = SingletonGameObject<GameManager>.Instance.GuildManager.UnreadDmCount;
		_unreadCount.gameObject.SetActive(count > 0);
		_unreadCount.text = count.ToString();
	}

	private void OnGuildEventUpdated(UpdatedGuildEventListEvent msg)
	{
		_eventPanel.Init(SingletonGameObject<GameManager>.Instance.GuildManager.GetCurrentGuildEvent());
	}

	public override void OnDestroy()
	{
		Events.Instance.RemoveListener<GuildMemberEvent>(OnMembersLoaded);
		Events.Instance.RemoveListener<GuildSetEvent>(OnGuildChanged);
		Events.Instance.RemoveListener<GuildUpdateEvent>(OnGuildChanged);
		Events.Instance.RemoveListener<GuildUnsetEvent>(OnGuildUnset);
		Events.Instance.RemoveListener<GuildDMCountUpdateEvent>(OnDMCountUpdate);
		Events.Instance.RemoveListener<UpdatedGuildEventListEvent>(OnGuildEventUpdated);
		base.OnDestroy();
	}
}
