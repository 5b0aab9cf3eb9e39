using System.Collections.Generic;
using EvtaTix.Store;
using EvtaTix.TransactionServer;
using EvtaTix.Utilities;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's inbox on the server: friends' requests (lives sent or asked for, club invites) and
/// rewards. A row groups up to MAX_GROUPING friends' lives of one request type; a club invite or a
/// reward has a row of its own. Accepting takes a row's mail off the server and then gives a life
/// per gift, answers an ask by sending lives to those who asked, loads the club an invite joined,
/// and applies the inventory with a reward's items; declining only takes the mail off.
/// </summary>
public class MailManager
{
	public const int MAX_GROUPING = 3;
	public const string MAIL_FACEBOOK = "facebook";
	public const string MAIL_EVENT_REWARD = "eventReward";

	private class Mail
	{
		public string Id;
		public string MessageType;
		public string RequestType;
		public string SenderFacebookId;
		public string SenderName;
		public string Message;
		public BundleData Payload;
	}

	private readonly Dictionary<string, Mail> _mailById = new Dictionary<string, Mail>();
	private readonly List<InboxItemDescription> _inboxItems = new List<InboxItemDescription>();

	/// <summary>
	/// The rows of the inbox as last fetched, less those accepted or declined since; MailEvent
	/// Fetched, Consumed and Deleted tell of a change.
	/// </summary>
	public List<InboxItemDescription> InboxItems { get { return _inboxItems; } }

	public void FetchMail()
	{
		PlayerTransactionManager.Instance.FetchMail((TransactionResult result) =>
		{
			if (!result.Successful)
			{
				DebugLog.LogWarning("Mail not fetched: " + result);
				return;
			}

			_mailById.Clear();
			_inboxItems.Clear();
			foreach (Mail mail in JsonConvert.DeserializeObject<List<Mail>>(result.Data))
			{
				_mailById[mail.Id] = mail;
				InboxItemDescription item = _inboxItems.Find(row => row.MessageType == MAIL_FACEBOOK && mail.MessageType == MAIL_FACEBOOK &&
					row.FacebookRequestType == mail.RequestType && mail.RequestType != RequestType.GuildInvite.ToString() && row.MessageIds.Count < MAX_GROUPING);
				if (item == null)
				{
					item = new InboxItemDescription
					{
						MessageIds = new List<string>(),
						MessageType = mail.MessageType,
						FacebookRequestType = mail.RequestType,
						Message = mail.Message,
						Payload = mail.Payload,
						SocialSenders = new List<Sprite>()
					};
					_inboxItems.Add(item);
				}
				item.MessageIds.Add(mail.Id);
				if (mail.MessageType == MAIL_FACEBOOK)
				{
					AddSender(item, mail);
				}
			}
			Events.Instance.Raise(new MailEvent { EventType = MailEvent.Type.Fetched });
		});
	}

	// The row names its senders before the message, "Blake Rivers, Casey Hill: Here is a life for you!".
	private static void AddSender(InboxItemDescription item, Mail mail)
	{
		item.Sender = string.IsNullOrEmpty(item.Sender) ? mail.SenderName : item.Sender + ", " + mail.SenderName;
		item.Message = item.Sender + ": " + mail.Message;
		SingletonGameObject<SocialManager>.Instance.GetFriendTexture(mail.SenderFacebookId, (Texture2D texture) =>
		{
			item.SocialSenders.Add(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
		});
	}

	public void Accept(InboxItemDescription item)
	{
		PlayerTransactionManager.Instance.AcceptMail(item.MessageIds, (TransactionResult result) =>
		{
			if (Refused(result, "accepted"))
			{
				return;
			}

			List<string> senders = Consume(item, MailEvent.Type.Consumed);
			if (item.FacebookRequestType == RequestType.Ask.ToString())
			{
				SingletonGameObject<SocialManager>.Instance.SendRequests(senders, RequestType.Send);
			}
			else if (item.FacebookRequestType == RequestType.Send.ToString())
			{
				Events.Instance.Raise(new MailEvent { EventType = MailEvent.Type.SocialLivesConsumed, MessageIds = item.MessageIds });
			}
			else if (item.FacebookRequestType == RequestType.GuildInvite.ToString())
			{
				SingletonGameObject<GameManager>.Instance.GuildManager.GetPlayerGuild();
			}
			SingletonGameObject<PlayerPersistenceManager>.Instance.ParsePlayerInventory(result.Data);
		});
	}

	public void Decline(InboxItemDescription item)
	{
		PlayerTransactionManager.Instance.DeclineMail(item.MessageIds, (TransactionResult result) =>
		{
			if (Refused(result, "declined"))
			{
				return;
			}

			Consume(item, MailEvent.Type.Deleted);
		});
	}

	// A refusal of an accept or decline: the row may be stale (its mail taken on another device), so
	// the inbox is fetched again.
	private bool Refused(TransactionResult result, string action)
	{
		if (result.Successful)
		{
			return false;
		}

		DebugLog.LogWarning("Mail not " + action + ": " + result);
		FetchMail();
		return true;
	}

	// Takes the row out of the inbox and returns the Facebook ids of its senders.
	private List<string> Consume(InboxItemDescription item, MailEvent.Type eventType)
	{
		List<string> senders = new List<string>();
		foreach (string id in item.MessageIds)
		{
			senders.Add(_mailById[id].SenderFacebookId);
			_mailById.Remove(id);
		}
		_inboxItems.Remove(item);
		Events.Instance.Raise(new MailEvent { EventType = eventType, MessageIds = item.MessageIds });
		return senders;
	}
}
