using EvtaTix.TransactionServer;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The club chat: the newest page of messages on opening, older pages on request, and the
/// player's own messages posted as they are sent.
/// </summary>
public class GuildChatTab : WidgetController
{
	[SerializeField] private GuildMessageListView _listView;
	[SerializeField] private InputField _message;
	[SerializeField] private Image _messageBacking;

	public override void Init()
	{
		Events.Instance.AddListener<GuildMessageEvent>(OnGuildMessageEvent);
		SingletonGameObject<GameManager>.Instance.GuildManager.FetchGuildMessages(0);
		base.Init();
	}

	public void OnOlderClick()
	{
		GuildManager guildManager = SingletonGameObject<GameManager>.Instance.GuildManager;
		guildManager.FetchGuildMessages(guildManager.EarliestOffset);
	}

	/// <summary>
	/// A message with bad language tints its backing and is not sent.
	/// </summary>
	public void OnSendClick()
	{
		string text = _message.text.Trim();
		if (text.Length == 0)
		{
			return;
		}
		if (GuildUtils.HasBadLanguage(text))
		{
			GuildUtils.SetBackingColor(_messageBacking, GuildUtils.ErrorColor);
			return;
		}

		GuildUtils.SetBackingColor(_messageBacking, Color.white);
		_message.text = string.Empty;
		SingletonGameObject<GameManager>.Instance.GuildManager.PostGuildMessage(JsonConvert.SerializeObject(new { body = text }));
	}

	/// <summary>
	/// Lists the messages held, each with its author among the members (a former member shows no
	/// name).
	/// </summary>
	private void OnGuildMessageEvent(GuildMessageEvent msg)
	{
		GuildManager guildManager = SingletonGameObject<GameManager>.Instance.GuildManager;
		_listView.Clear();
		foreach (GuildMessage message in guildManager.GuildMessages)
		{
			_listView.Add(new GuildMessageItemDescription
			{
				GuildMessage = message,
				Creator = guildManager.GetGuildMember(message.CreatorUserID) ?? new GuildMember { UserId = message.CreatorUserID }
			});
		}
	}

	public override void OnDestroy()
	{
		Events.Instance.RemoveListener<GuildMessageEvent>(OnGuildMessageEvent);
		base.OnDestroy();
	}
}
