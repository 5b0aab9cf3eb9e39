// Stand-in for the game's server and data bucket: the server's in-memory state of players.
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvtaTix.GameServer
{
	/// <summary>
	/// Everything the server knows, built only from the requests it got. Handlers of every area
	/// share it (the router runs one handler at a time); areas added later hang their own state here.
	/// </summary>
	public sealed class GameState
	{
		public readonly Dictionary<string, Player> PlayersById = new Dictionary<string, Player>(StringComparer.Ordinal);
		/// <summary>The app-store receipts already paid out.</summary>
		public readonly HashSet<string> Receipts = new HashSet<string>(StringComparer.Ordinal);
		public readonly Dictionary<string, Guild> GuildsById = new Dictionary<string, Guild>(StringComparer.Ordinal);
		/// <summary>Every player's inbox: mail not yet accepted or declined, oldest first.</summary>
		public readonly List<Mail> Mail = new List<Mail>();
		public readonly List<DirectMessage> DirectMessages = new List<DirectMessage>();
		private long _linkSequence, _mailSequence;
		private long _lastMillis;

		/// <summary>Now in epoch milliseconds, later than every time given before (messages page by time).</summary>
		public long NowMillis()
		{
			_lastMillis = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), _lastMillis + 1);
			return _lastMillis;
		}

		public Player FindPlayer(string identityId) =>
			identityId != null && PlayersById.TryGetValue(identityId, out var p) ? p : null;

		public Player GetOrAddPlayer(string identityId)
		{
			var player = FindPlayer(identityId);
			if (player == null)
			{
				player = new Player { IdentityId = identityId };
				PlayersById[identityId] = player;
			}
			return player;
		}

		public void LinkFacebook(Player player, string playerName, string facebookId, List<string> friendIds)
		{
			player.PlayerName = playerName;
			player.FacebookId = facebookId;
			player.FriendFacebookIds = friendIds ?? new List<string>();
			player.FacebookLinkSequence = ++_linkSequence;
		}

		/// <summary>The player last linked to this Facebook user that has progress; null if none.</summary>
		public Player FindProgressByFacebookId(string facebookId) =>
			PlayersById.Values
				.Where(p => p.FacebookId == facebookId && p.HasProgress)
				.OrderByDescending(p => p.FacebookLinkSequence)
				.FirstOrDefault();

		/// <summary>The player last linked to this Facebook user; null if none.</summary>
		public Player FindByFacebookId(string facebookId) =>
			PlayersById.Values.Where(p => p.FacebookId == facebookId).OrderByDescending(p => p.FacebookLinkSequence).FirstOrDefault();

		public string NextMailId() => (++_mailSequence).ToString();

		/// <summary>The guild the player is in (applicants too); null if none.</summary>
		public Guild FindGuildOf(string identityId) =>
			GuildsById.Values.FirstOrDefault(g => g.MembersByUserId.ContainsKey(identityId));
	}

	public sealed class Guild
	{
		public string Id, Name, Description, Motd, LanguageCode, Icon;
		public bool IsOpen;
		public long CreationTimeMillis;
		/// <summary>User id -> that member's place in the guild.</summary>
		public Dictionary<string, GuildMembership> MembersByUserId = new Dictionary<string, GuildMembership>(StringComparer.Ordinal);
		/// <summary>The chat, oldest first.</summary>
		public List<GuildChatMessage> Messages = new List<GuildChatMessage>();
	}

	public sealed class GuildChatMessage
	{
		/// <summary>CreatorUserId is "SYSTEM" for the guild's own notices, whose text is a template.</summary>
		public string Id, CreatorUserId, CreatorRole, Body, TemplateId;
		public Dictionary<string, string> Parameters;
		public long CreationTimeMillis;
	}

	public sealed class DirectMessage
	{
		public string Id, GuildId, SenderId, SenderRole, RecipientId, RecipientRole, Body;
		/// <summary>ReceiveTimeMillis is 0 until the recipient has read it.</summary>
		public long SendTimeMillis, ReceiveTimeMillis;
	}

	public sealed class GuildMembership
	{
		/// <summary>LEADER, CO_LEADER, MEMBER or APPLICANT.</summary>
		public string Role;
		public long JoinTimeMillis;
		public string Description;
	}

	/// <summary>
	/// One mail: a friend's request (MessageType "facebook": RequestType Send, Ask or GuildInvite) to a
	/// Facebook user, or a reward (Reward items) to one player's identity.
	/// </summary>
	public sealed class Mail
	{
		public string Id, MessageType, RequestType, SenderFacebookId, SenderName, Message, GuildId;
		public string ToFacebookId, ToIdentityId;
		public Dictionary<string, int> Reward;
	}

	public sealed class Player
	{
		public string IdentityId;
		public string PlayerName;
		public string FacebookId;
		public List<string> FriendFacebookIds = new List<string>();
		public long FacebookLinkSequence;
		/// <summary>Item id (upper case) -> count.</summary>
		public Dictionary<string, int> Inventory = new Dictionary<string, int>(StringComparer.Ordinal);
		public int HighestLevel;
		/// <summary>Level id -> the best score of a win.</summary>
		public Dictionary<int, int> BestScores = new Dictionary<int, int>();
		/// <summary>Set once the starting inventory is given, and once a bundle changes it.</summary>
		public bool InventoryStarted, InventoryChanged;
		/// <summary>Guild event lives, and the time from which the next one comes back.</summary>
		public int EventLives = GuildEventHandler.MaxLives;
		public long EventLifeClockMillis;
		/// <summary>The level rewards given and the quests claimed.</summary>
		public HashSet<string> Rewarded = new HashSet<string>(StringComparer.Ordinal);

		public bool HasProgress => HighestLevel > 0 || (InventoryChanged || !InventoryStarted) && Inventory.Values.Any(n => n != 0);
	}
}
