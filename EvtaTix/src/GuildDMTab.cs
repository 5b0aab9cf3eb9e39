/*
 * Init subscribes to GuildDMEvent and shows the summaries; OpenThread and OnBackClick switch
 * between the two containers and ask GuildManager for the matching data. A single handler,
 * OnGuildDMEvent, serves both views, choosing by whether _friend is set. Sending and marking read
 * go through GuildManager too, so the lists change only when a GuildDMEvent arrives.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaTix.TransactionServer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Direct messages between club members: a row per member the player writes with (unread counts
/// on them), and one member's thread, where the messages received are marked read once shown.
/// </summary>
public class GuildDMTab : WidgetController
{
	[SerializeField] private GameObject _summariesContainer;
	[SerializeField] private GuildDMSummaryListView _summaries;
	[SerializeField] private GameObject _threadContainer;
	[SerializeField] private Text _friendName;
	[SerializeField] private GuildDMListView _thread;
	[SerializeField] private InputField _message;

	/// <summary>
	/// Null while the summaries show; otherwise the member whose thread is open, which decides what
	/// OnGuildDMEvent fills and whether sending does anything.
	/// </summary>
	private GuildMember _friend;

	public override void Init()
	{
		Events.Instance.AddListener<GuildDMEvent>(OnGuildDMEvent);
		// Starting through OnBackClick resets to the summary view and requests the summaries.
		OnBackClick();
		base.Init();
	}

	public void OnSummaryClick(GuildDMSummaryItemComponent item)
	{
		OpenThread(item.Friend);
	}

	public void OpenThread(GuildMember friend)
	{
		_friend = friend;
		_summariesContainer.SetActive(false);
		_threadContainer.SetActive(true);
		_friendName.text = friend.PlayerName;
		_thread.Clear();
		GuildManager guildManager = SingletonGameObject<GameManager>.Instance.GuildManager;
		// Clearing before the fetch keeps a previous member's messages from being listed under
		// this member's name.
		guildManager.ClearDMs();
		guildManager.FetchGuildDirectMessages(friend.UserId);
	}

	public void OnBackClick()
	{
		_friend = null;
		_threadContainer.SetActive(false);
		_summariesContainer.SetActive(true);
		SingletonGameObject<GameManager>.Instance.GuildManager.FetchGuildDirectMessageSummaries();
	}

	public void OnSendClick()
	{
		string text = _message.text.Trim();
		if (text.Length == 0 || _friend == null)
		{
			return;
		}

		_message.text = string.Empty;
		SingletonGameObject<GameManager>.Instance.GuildManager.PostGuildDirectMessage(_friend.UserId, text);
	}

	private void OnGuildDMEvent(GuildDMEvent msg)
	{
		GuildManager guildManager = SingletonGameObject<GameManager>.Instance.GuildManager;
		if (_friend == null)
		{
			_summaries.Clear();
			foreach (GuildDMSummary summary in guildManager.GuildDMSummaries)
			{
				_summaries.Add(new GuildDMSummaryItemDescription { GuildDMSummary = summary, Friend = guildManager.GetGuildMember(summary.FriendID) });
			}
			return;
		}

		// A summary that answers after the thread opened finds no thread loaded yet.
		if (guildManager.GuildDMs == null)
		{
			return;
		}

		_thread.Clear();
		foreach (GuildDM dm in guildManager.GuildDMs)
		{
			_thread.Add(new GuildDMItemDescription { GuildDM = dm });
		}

		string me = SingletonGameObject<GameManager>.Instance.AuthManager.IdentityId;
		// Only messages addressed to the player with no receive time count; with three messages,
		// two to the player and one of them at 0, one id is marked.
		List<string> unread = guildManager.GuildDMs.Where(dm => dm.RecipientID == me && dm.ReceiveTimeMillis == 0).Select(dm => dm.ID).ToList();
		// An empty list sends no request.
		if (unread.Count > 0)
		{
			guildManager.MarkReadGuildDirectMessages(unread);
		}
	}

	public override void OnDestroy()
	{
		Events.Instance.RemoveListener<GuildDMEvent>(OnGuildDMEvent);
		base.OnDestroy();
	}
}
