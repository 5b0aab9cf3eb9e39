using System;
using System.Collections.Generic;
using I2.Loc;
using EvtaTix.Utilities;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Friend picker for sending lives, asking for lives or guild invites, with a tab of friends who
/// have the app and a tab of invitable friends.
/// </summary>
public class MFSController : PopupController
{
	[SerializeField] private TileView _list;
	[SerializeField] private Text _title;
	[SerializeField] private Toggle _selectAllToggle;
	[SerializeField] private Button _askButton;
	[SerializeField] private Tabs _tabs;
	private string _activeTabName;
	private RequestType _requestType;
	private bool _isToggleAllOff;
	private List<Dictionary<string, object>> _eligibleFriends;
	private List<object> _allFriends;

	/// <summary>
	/// Fills the list with the eligible friends, preselected, and loads their pictures
	/// </summary>
	private void ShowFriends()
	{
		foreach (Dictionary<string, object> friend in _eligibleFriends)
		{
			string id = friend["id"].ToString();
			string[] nameParts = friend["name"].ToString().Split(new[]
			{
				' '
			}, StringSplitOptions.RemoveEmptyEntries);
			// An empty name is skipped; a name without spaces yields first name plus its own
			// initial.
			if (nameParts.Length == 0)
			{
				continue;
			}
			// Display name is first word plus the first letter of the last word, e.g. "Ann Lee
			// Park" becomes "Ann P".
			TileViewItem item = new TileViewItem
			{
				Name = nameParts[0] + " " + nameParts[nameParts.Length - 1].Substring(0, 1),
				ID = id,
				IsSelected = true
			};
			// Friends with the app get pictures through SocialManager; invitable friends need the
			// picture URL taken from _allFriends.
			if (_activeTabName == _tabs.DefaultTabName)
			{
				SingletonGameObject<SocialManager>.Instance.GetFriendTexture(id,
					texture =>
					{
						// Pictures arrive asynchronously, so the list is refreshed after each one
						// is set on its item.
						item.Icon = Sprite.Create(texture,
							new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f,
								0.5f));
						_list.UpdateItems();
					});
			}
			else
			{
				SingletonGameObject<SocialManager>.Instance.LoadPictureURL(
					FacebookUtils.GetFullPictureUrl(_allFriends, id),
					texture =>
					{
						item.Icon = Sprite.Create(texture,
							new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f,
								0.5f));
						_list.UpdateItems();
					});
			}

			_list.Add(item);
		}
	}

	/// <summary>
	/// This method is called to init the dialogue, it populates a list of friends who have the app and whether they are to be pre-selected
	/// </summary>
	public void Init(RequestType type)
	{
		_activeTabName = _tabs.DefaultTabName;
		_requestType = type;

		if (type == RequestType.Send)
		{
			_title.text = ScriptLocalization.Get("Title_Send_Life");
		}
		else if (type == RequestType.Ask)
		{
			_title.text = ScriptLocalization.Get("Title_Request_Life");
		}
		else if (type == RequestType.GuildInvite)
		{
			_title.text = ScriptLocalization.Get("Title_Invite_Club");
		}

		GetFriendsWithApp();
		base.Init();
	}

	private void GetFriendsWithApp()
	{
		// Clearing _allFriends marks that the app-friends tab does not use the invitable friends
		// data.
		_allFriends = null;
		PopulateEligibleFriends(SingletonGameObject<SocialManager>.Instance.Friends,
			SingletonGameObject<SocialManager>.Instance.SocialGraph);
		// Select-all is switched on only when friends were added, since every item starts
		// selected.
		if (_eligibleFriends.Count > 0)
		{
			ShowFriends();
			_selectAllToggle.isOn = true;
		}
	}

	private void PopulateEligibleFriends(
		List<object> friends,
		List<SocialGraphData> socialData = null)
	{
		_eligibleFriends = new List<Dictionary<string, object>>();
		// Guild invites skip friends who already belong to a guild; friends without social graph
		// data are kept.
		if (_requestType == RequestType.GuildInvite)
		{
			foreach (Dictionary<string, object> friend in friends)
			{
				if (socialData != null)
				{
					SocialGraphData friendGraphData = socialData.Find(x =>
						x.FacebookData.FacebookId == (string) friend["id"]);
					if (friendGraphData != null &&
					    !string.IsNullOrEmpty(friendGraphData.GuildMembership.GuildId))
					{
						continue;
					}
				}
				_eligibleFriends.Add(friend);
			}
			return;
		}
		// Other request types drop friends on the excluded list from SocialManager.
		List<string> excludedFriends =
			SingletonGameObject<SocialManager>.Instance.ExcludedFriends();
		foreach (Dictionary<string, object> friend in friends)
		{
			string id = friend["id"].ToString();
			if (excludedFriends.Contains(id))
			{
				continue;
			}
			_eligibleFriends.Add(friend);
		}
	}

	/// <summary>
	/// Called when one of the checkboxes are clicked which toggles if they're to be sent a request or not
	/// </summary>
	public void ToggleOne(TileViewComponent component)
	{
		// Unchecking one friend clears select-all; _isToggleAllOff stops that toggle change from
		// deselecting everyone in ToggleAll.
		TileViewItem dataItem = _list.DataSource[component.Index];
		if (dataItem == null)
		{
			return;
		}
		dataItem.IsSelected = component.Checkmark.isOn;
		if (!component.Checkmark.isOn)
		{
			_isToggleAllOff = true;
			_selectAllToggle.isOn = false;
			_isToggleAllOff = false;
		}
	}

	/// <summary>
	/// Called when the select all button gets clicked and will toggle through all friends
	/// </summary>
	public void ToggleAll()
	{
		// Set while ToggleOne turns the toggle off, so only a click by the player changes every
		// item.
		if (_isToggleAllOff)
		{
			return;
		}
		foreach (TileViewItem tileViewItem in _list.DataSource)
		{
			tileViewItem.IsSelected = _selectAllToggle.isOn;
		}
		_list.UpdateItems();
	}

	/// <summary>
	/// This is called when the submit button is pressed and will dispatch event to send requests to those selected and then closes
	/// </summary>
	public void OnSubmit()
	{
		List<string> selectedIds = new List<string>();
		foreach (TileViewItem tileViewItem in _list.DataSource)
		{
			if (!tileViewItem.IsSelected)
			{
				continue;
			}
			selectedIds.Add(tileViewItem.ID);
		}

		// Requests are sent only if someone is selected, but the popup closes either way.
		if (selectedIds.Count > 0)
		{
			SingletonGameObject<SocialManager>.Instance.SendRequests(selectedIds, _requestType);
		}
		ClosePopup();
	}

	/// <summary>
	/// When a tab is clicked, clears list and populates accordingly
	/// </summary>
	public void OnTabClick(Button button)
	{
		// Clicking the active tab does nothing, so the list is not reloaded and pictures not
		// fetched again.
		if (button.name == _activeTabName)
		{
			return;
		}
		_activeTabName = button.name;
		ClearList();
		if (_activeTabName == _tabs.DefaultTabName)
		{
			GetFriendsWithApp();
		}
		else
		{
			GetInvitableFriends();
		}
	}

	/// <summary>
	/// This is called when the 'Invite' button is pressed to invite friends with raw fb dialogue
	/// </summary>
	public void OnInviteRequest()
	{
		SingletonGameObject<SocialManager>.Instance.InviteFriends();
	}

	/// <summary>
	/// Clears the populated friend list when tabs are switched to repopulate
	/// </summary>
	private void ClearList()
	{
		if (_list.DataSource.Count > 0)
		{
			_list.Clear();
		}
	}

	/// <summary>
	/// Gets all invitable friends
	/// </summary>
	private void GetInvitableFriends()
	{
		// Asks for up to 50 invitable friends with 100 by 100 pictures; the reply arrives in
		// OnGetInvitableFriends.
		Facebook.Unity.FB.API("/me?fields=invitable_friends.fields(name,id,picture.width(100).height(100)).limit(50)",
			Facebook.Unity.HttpMethod.GET, OnGetInvitableFriends);
	}

	private void OnGetInvitableFriends(Facebook.Unity.IGraphResult result)
	{
		// A reply that arrives after the player went back to the app-friends tab is dropped.
		if (_activeTabName == _tabs.DefaultTabName)
		{
			return;
		}
		// On failure the list stays empty after the tab switch cleared it.
		if (result.ResultDictionary == null || result.Error != null)
		{
			DebugLog.LogError("FB get me/ FAILED!!!");
			return;
		}
		_allFriends = FacebookUtils.DeserializeJSONFriends(result.RawResult,
			FacebookUtils.INVITABLE_FRIENDS);
		PopulateEligibleFriends(_allFriends);
		if (_eligibleFriends.Count > 0)
		{
			ShowFriends();
			_selectAllToggle.isOn = true;
		}
	}

	public override void OnDestroy()
	{
		ClearList();
		_allFriends = null;
		_eligibleFriends = null;
		base.OnDestroy();
	}
}
