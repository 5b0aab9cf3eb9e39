// Stand-in for the game's server and data bucket: the guild area, /game/guild..., /game/guildMember...,
// /game/guildMessage and /game/guildDirectMessage...
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvtaTix.GameServer
{
	/// <summary>
	/// All need X-Identity-Id (401 otherwise). Roles, highest first: LEADER, CO_LEADER, MEMBER,
	/// APPLICANT; a guild's size counts its members but not its applicants, at most 30. Records:
	/// guild {id, name, description, motd, isOpen, languageCode, icon, creationTimeMillis, size};
	/// member {guildId, userId, playerName, facebookId, role, joinTimeMillis, description, highestLevel}.
	/// 403: the caller is in no guild, or not in the target's, or the role does not allow it.
	/// GET    /game/guildMember             204 in no guild, else {guild, guildMember, rank:0}
	/// POST   /game/guild                   {name, description, isOpen, icon, languageCode}: founds a guild
	///                                      led by the caller for GUILD_CREATE; {guild, guildMember,
	///                                      playerInventory:{inventory}}; 400 no name, 409 in a guild,
	///                                      name taken or not affordable
	/// PUT    /game/guild                   leader: {description, icon, isOpen, languageCode, motd}; guild
	/// GET    /game/guild/search?query=Q    [guild] whose name holds Q (any case), by name
	/// DELETE /game/guild/safeDelete        leader: deletes the guild; 412 while other members are in it
	/// GET    /game/guildMember/{guildId}   [member], applicants too; 404 no such guild
	/// POST   /game/guildMember/{guildId}   joins as MEMBER (APPLICANT when the guild is closed);
	///                                      {guild, guildMember, rank}; 404, 409 in a guild or full
	/// DELETE /game/guildMember/{userId}    the caller's id: leaves (a leader only when no other member
	///                                      is left; the guild goes with its last member); another's:
	///                                      an admin (LEADER, CO_LEADER) removes anyone but the leader
	/// PUT    /game/guildMember             {description}: the caller's; member
	/// PUT    /game/guildMember/changeRole  admin: {id, role} one step up or down, not to or from LEADER;
	///                                      member; 400 bad role or step, 409 approving into a full guild
	/// PUT    /game/guildMember/promoteLeader/{userId}  leader: that member leads, the caller is CO_LEADER
	/// PUT    /game/guildMember/autoPromoteLeader       leader: the first co-leader, else member, to join
	///                                      leads and the caller is CO_LEADER; 412 when only applicants remain
	/// GET    /game/guildMessage?pageSize=N[&amp;timeOffsetMillis=T]  the newest N messages (before T),
	///                                      newest first: {id, guildId, creatorUserId, creationTimeMillis,
	///                                      body, bodyTemplate:{templateId, parameters}, creatorGuildRole};
	///                                      joins, leaves and role changes are SYSTEM messages
	/// POST   /game/guildMessage            {body}: the message; 400 empty
	/// GET    /game/guildDirectMessage      a summary per member written with, latest first: {friendId,
	///                                      lastMessageBody, latestMessageTimeMillis, unreadMessageCount,
	///                                      friendGuildRole}
	/// GET    /game/guildDirectMessage/{friendId}  the thread, newest first: {id, guildId, senderId,
	///                                      senderGuildMemberRole, recipientId, recipientGuildMemberRole,
	///                                      sendTimeMillis, receiveTimeMillis (0 unread), body}
	/// POST   /game/guildDirectMessage      {recipientUserId, body} to a member of the caller's guild
	/// PUT    /game/guildDirectMessage/markRead     ["id", ...] received by the caller: read
	/// GET    /game/guildDirectMessage/unreadCount  the caller's unread count, a bare number
	/// </summary>
	public sealed class GuildHandler
	{
		internal const int MaxSize = 30;
		private const int DefaultPageSize = 10;
		internal const string Applicant = "APPLICANT";
		private const string Leader = "LEADER", CoLeader = "CO_LEADER", Member = "MEMBER", SystemUser = "SYSTEM";
		private static readonly string[] Roles = { Leader, CoLeader, Member, Applicant };

		private readonly GameState _state;
		private readonly StoreHandler _store;

		public GuildHandler(GameState state, StoreHandler store)
		{
			_state = state;
			_store = store;
		}

		public void Register(Router router)
		{
			router.Map("GET", "game/guildMember", GetPlayerGuild);
			router.Map("PUT", "game/guildMember", UpdateDescription);
			router.Map("POST", "game/guild", CreateGuild);
			router.Map("PUT", "game/guild", EditGuild);
			router.Map("GET", "game/guild/search", Search);
			router.Map("DELETE", "game/guild/safeDelete", SafeDelete);
			router.Map("PUT", "game/guildMember/changeRole", ChangeRole);
			router.Map("PUT", "game/guildMember/autoPromoteLeader", AutoPromoteLeader);
			router.Map("PUT", "game/guildMember/promoteLeader/{userId}", PromoteLeader);
			router.Map("GET", "game/guildMember/{guildId}", GetMembers);
			router.Map("POST", "game/guildMember/{guildId}", Join);
			router.Map("DELETE", "game/guildMember/{userId}", Remove);
			router.Map("GET", "game/guildMessage", GetMessages);
			router.Map("POST", "game/guildMessage", PostMessage);
			router.Map("GET", "game/guildDirectMessage", GetSummaries);
			router.Map("POST", "game/guildDirectMessage", PostDirectMessage);
			router.Map("PUT", "game/guildDirectMessage/markRead", MarkRead);
			router.Map("GET", "game/guildDirectMessage/unreadCount", UnreadCount);
			router.Map("GET", "game/guildDirectMessage/{friendId}", GetThread);
		}

		private static Response Forbidden(string why) => Response.Error(403, why);

		internal static int Size(Guild guild) => guild.MembersByUserId.Values.Count(m => m.Role != Applicant);

		private static bool IsAdmin(GuildMembership membership) => membership.Role == Leader || membership.Role == CoLeader;

		private static object GuildRecord(Guild guild) =>
			new
			{
				id = guild.Id, name = guild.Name, description = guild.Description, motd = guild.Motd, isOpen = guild.IsOpen,
				languageCode = guild.LanguageCode, icon = guild.Icon, creationTimeMillis = guild.CreationTimeMillis, size = Size(guild)
			};

		private object MemberRecord(Guild guild, string userId)
		{
			Player player = _state.GetOrAddPlayer(userId);
			GuildMembership membership = guild.MembersByUserId[userId];
			return new
			{
				guildId = guild.Id, userId, playerName = player.PlayerName, facebookId = player.FacebookId, role = membership.Role,
				joinTimeMillis = membership.JoinTimeMillis, description = membership.Description, highestLevel = player.HighestLevel.ToString()
			};
		}

		private object PlayerGuild(Guild guild, string userId) =>
			new { guild = GuildRecord(guild), guildMember = MemberRecord(guild, userId), rank = 0 };

		/// <summary>A notice in the chat: templateId a text of the game, MEMBER_NAME the member's name.</summary>
		private void Notice(Guild guild, string templateId, string userId, string newRole = null)
		{
			var parameters = new Dictionary<string, string> { ["MEMBER_NAME"] = _state.GetOrAddPlayer(userId).PlayerName ?? "" };
			if (newRole != null)
				parameters["NEW_ROLE"] = newRole;
			guild.Messages.Add(new GuildChatMessage
			{
				Id = Guid.NewGuid().ToString("N"), CreatorUserId = SystemUser, TemplateId = templateId, Parameters = parameters,
				CreationTimeMillis = _state.NowMillis()
			});
		}

		private Response GetPlayerGuild(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			return guild == null ? Response.NoContent() : Response.Json(PlayerGuild(guild, request.IdentityId));
		}

		private Response CreateGuild(Request request)
		{
			JObject body = request.JsonBody();
			string name = ((string)body?["name"] ?? "").Trim();
			if (name.Length == 0)
				return Response.Error(400, "a guild needs a name");
			if (_state.FindGuildOf(request.IdentityId) != null)
				return Response.Error(409, "already in a guild");
			if (_state.GuildsById.Values.Any(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)))
				return Response.Error(409, "name taken");
			Player player = _store.Player(request);
			if (!_store.TryApply(player, "GUILD_CREATE"))
				return Response.Error(409, "cannot afford GUILD_CREATE");

			var guild = new Guild
			{
				Id = Guid.NewGuid().ToString("N"), Name = name, Description = (string)body["description"], IsOpen = (bool?)body["isOpen"] ?? true,
				Icon = (string)body["icon"], LanguageCode = (string)body["languageCode"], CreationTimeMillis = _state.NowMillis()
			};
			guild.MembersByUserId[request.IdentityId] = new GuildMembership { Role = Leader, JoinTimeMillis = guild.CreationTimeMillis };
			_state.GuildsById[guild.Id] = guild;
			return Response.Json(new
			{
				guild = GuildRecord(guild), guildMember = MemberRecord(guild, request.IdentityId), playerInventory = new { inventory = player.Inventory }
			});
		}

		private Response EditGuild(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null || guild.MembersByUserId[request.IdentityId].Role != Leader)
				return Forbidden("only the leader edits the guild");
			JObject body = request.JsonBody();
			if (body == null)
				return Response.Error(400, "body is not a JSON object");
			guild.Description = (string)body["description"];
			guild.Icon = (string)body["icon"];
			guild.IsOpen = (bool?)body["isOpen"] ?? guild.IsOpen;
			guild.LanguageCode = (string)body["languageCode"];
			guild.Motd = (string)body["motd"];
			return Response.Json(GuildRecord(guild));
		}

		private Response Search(Request request)
		{
			string query = request.Query.TryGetValue("query", out string q) ? q.Trim() : "";
			return Response.Json(_state.GuildsById.Values
				.Where(g => g.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)
				.OrderBy(g => g.Name, StringComparer.OrdinalIgnoreCase)
				.Select(GuildRecord));
		}

		private Response SafeDelete(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null || guild.MembersByUserId[request.IdentityId].Role != Leader)
				return Forbidden("only the leader deletes the guild");
			if (Size(guild) > 1)
				return Response.Error(412, "other members are in the guild");
			_state.GuildsById.Remove(guild.Id);
			return Response.Json(new { });
		}

		private Response GetMembers(Request request)
		{
			if (!_state.GuildsById.TryGetValue(request.Param("guildId"), out Guild guild))
				return Response.Error(404, "no such guild");
			return Response.Json(guild.MembersByUserId.Keys.Select(id => MemberRecord(guild, id)));
		}

		private Response Join(Request request)
		{
			if (!_state.GuildsById.TryGetValue(request.Param("guildId"), out Guild guild))
				return Response.Error(404, "no such guild");
			if (_state.FindGuildOf(request.IdentityId) != null)
				return Response.Error(409, "already in a guild");
			if (Size(guild) >= MaxSize)
				return Response.Error(409, "the guild is full");
			string role = guild.IsOpen ? Member : Applicant;
			guild.MembersByUserId[request.IdentityId] = new GuildMembership { Role = role, JoinTimeMillis = _state.NowMillis() };
			Notice(guild, guild.IsOpen ? "Club_Msg_Joined" : "Club_Msg_Applied", request.IdentityId);
			return Response.Json(PlayerGuild(guild, request.IdentityId));
		}

		private Response Remove(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			string target = request.Param("userId");
			if (guild == null || !guild.MembersByUserId.TryGetValue(target, out GuildMembership membership))
				return Forbidden("not in the caller's guild");
			GuildMembership caller = guild.MembersByUserId[request.IdentityId];
			if (target == request.IdentityId)
			{
				if (caller.Role == Leader && Size(guild) > 1)
					return Forbidden("the leader hands the guild on first");
			}
			else if (!IsAdmin(caller) || membership.Role == Leader)
			{
				return Forbidden("not allowed to remove this member");
			}

			guild.MembersByUserId.Remove(target);
			if (Size(guild) == 0)
				_state.GuildsById.Remove(guild.Id);
			else if (membership.Role != Applicant)
				Notice(guild, target == request.IdentityId ? "Club_Msg_Left" : "Club_Msg_Removed", target);
			return Response.Json(new { });
		}

		private Response UpdateDescription(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null)
				return Forbidden("in no guild");
			JObject body = request.JsonBody();
			if (body == null)
				return Response.Error(400, "body is not a JSON object");
			guild.MembersByUserId[request.IdentityId].Description = (string)body["description"];
			return Response.Json(MemberRecord(guild, request.IdentityId));
		}

		private Response ChangeRole(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			JObject body = request.JsonBody();
			string target = (string)body?["id"];
			int role = Array.IndexOf(Roles, (string)body?["role"]);
			if (guild == null || !IsAdmin(guild.MembersByUserId[request.IdentityId]) || target == null ||
				!guild.MembersByUserId.TryGetValue(target, out GuildMembership membership) || membership.Role == Leader)
				return Forbidden("not allowed to change this member's role");
			if (role <= 0 || Math.Abs(role - Array.IndexOf(Roles, membership.Role)) != 1)
				return Response.Error(400, "a role changes one step, never to LEADER");
			if (membership.Role == Applicant && Size(guild) >= MaxSize)
				return Response.Error(409, "the guild is full");
			membership.Role = Roles[role];
			Notice(guild, "Club_Msg_Role", target, membership.Role);
			return Response.Json(MemberRecord(guild, target));
		}

		private Response PromoteLeader(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			string target = request.Param("userId");
			if (guild == null || guild.MembersByUserId[request.IdentityId].Role != Leader || target == request.IdentityId ||
				!guild.MembersByUserId.TryGetValue(target, out GuildMembership membership) || membership.Role == Applicant)
				return Forbidden("only the leader hands the guild to a member");
			HandOver(guild, request.IdentityId, target);
			return Response.Json(new { });
		}

		private Response AutoPromoteLeader(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null || guild.MembersByUserId[request.IdentityId].Role != Leader)
				return Forbidden("only the leader hands the guild on");
			string next = guild.MembersByUserId
				.Where(m => m.Key != request.IdentityId && m.Value.Role != Applicant)
				.OrderBy(m => Array.IndexOf(Roles, m.Value.Role)).ThenBy(m => m.Value.JoinTimeMillis)
				.Select(m => m.Key).FirstOrDefault();
			if (next == null)
				return Response.Error(412, "only applicants remain");
			HandOver(guild, request.IdentityId, next);
			return Response.Json(new { });
		}

		private void HandOver(Guild guild, string leader, string next)
		{
			guild.MembersByUserId[leader].Role = CoLeader;
			guild.MembersByUserId[next].Role = Leader;
			Notice(guild, "Club_Msg_Role", next, Leader);
		}

		private Response GetMessages(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null)
				return Forbidden("in no guild");
			int pageSize = request.Query.TryGetValue("pageSize", out string size) && int.TryParse(size, out int n) && n > 0 ? n : DefaultPageSize;
			long before = request.Query.TryGetValue("timeOffsetMillis", out string offset) && long.TryParse(offset, out long t) ? t : long.MaxValue;
			return Response.Json(guild.Messages
				.Where(m => m.CreationTimeMillis < before)
				.OrderByDescending(m => m.CreationTimeMillis)
				.Take(pageSize)
				.Select(m => new
				{
					id = m.Id, guildId = guild.Id, creatorUserId = m.CreatorUserId, creationTimeMillis = m.CreationTimeMillis, body = m.Body,
					bodyTemplate = m.TemplateId == null ? null : new { templateId = m.TemplateId, parameters = m.Parameters },
					creatorGuildRole = m.CreatorRole
				}));
		}

		private Response PostMessage(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null)
				return Forbidden("in no guild");
			string text = (string)request.JsonBody()?["body"];
			if (string.IsNullOrWhiteSpace(text))
				return Response.Error(400, "empty message");
			var message = new GuildChatMessage
			{
				Id = Guid.NewGuid().ToString("N"), CreatorUserId = request.IdentityId, CreatorRole = guild.MembersByUserId[request.IdentityId].Role,
				Body = text, CreationTimeMillis = _state.NowMillis()
			};
			guild.Messages.Add(message);
			return Response.Json(new
			{
				id = message.Id, guildId = guild.Id, creatorUserId = message.CreatorUserId, creationTimeMillis = message.CreationTimeMillis,
				body = message.Body, creatorGuildRole = message.CreatorRole
			});
		}

		private static object DirectMessageRecord(DirectMessage dm) =>
			new
			{
				id = dm.Id, guildId = dm.GuildId, senderId = dm.SenderId, senderGuildMemberRole = dm.SenderRole, recipientId = dm.RecipientId,
				recipientGuildMemberRole = dm.RecipientRole, sendTimeMillis = dm.SendTimeMillis, receiveTimeMillis = dm.ReceiveTimeMillis, body = dm.Body
			};

		/// <summary>The direct messages of the caller's guild that the caller sent or got, with members still in it.</summary>
		private IEnumerable<DirectMessage> DirectMessagesOf(Guild guild, string userId) =>
			_state.DirectMessages.Where(dm => dm.GuildId == guild.Id && (dm.SenderId == userId || dm.RecipientId == userId) &&
				guild.MembersByUserId.ContainsKey(dm.SenderId) && guild.MembersByUserId.ContainsKey(dm.RecipientId));

		private Response GetSummaries(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null)
				return Forbidden("in no guild");
			string me = request.IdentityId;
			return Response.Json(DirectMessagesOf(guild, me)
				.GroupBy(dm => dm.SenderId == me ? dm.RecipientId : dm.SenderId)
				.Select(thread =>
				{
					DirectMessage last = thread.OrderByDescending(dm => dm.SendTimeMillis).First();
					return new
					{
						friendId = thread.Key, lastMessageBody = last.Body, latestMessageTimeMillis = last.SendTimeMillis,
						unreadMessageCount = thread.Count(dm => dm.RecipientId == me && dm.ReceiveTimeMillis == 0),
						friendGuildRole = guild.MembersByUserId[thread.Key].Role
					};
				})
				.OrderByDescending(summary => summary.latestMessageTimeMillis));
		}

		private Response GetThread(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null)
				return Forbidden("in no guild");
			string friend = request.Param("friendId");
			return Response.Json(DirectMessagesOf(guild, request.IdentityId)
				.Where(dm => dm.SenderId == friend || dm.RecipientId == friend)
				.OrderByDescending(dm => dm.SendTimeMillis)
				.Select(DirectMessageRecord));
		}

		private Response PostDirectMessage(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			JObject body = request.JsonBody();
			string recipient = (string)body?["recipientUserId"];
			if (guild == null || recipient == null || !guild.MembersByUserId.ContainsKey(recipient))
				return Forbidden("the recipient is not in the caller's guild");
			string text = (string)body["body"];
			if (recipient == request.IdentityId || string.IsNullOrWhiteSpace(text))
				return Response.Error(400, "a message to another member, not empty");
			var dm = new DirectMessage
			{
				Id = Guid.NewGuid().ToString("N"), GuildId = guild.Id, SenderId = request.IdentityId, SenderRole = guild.MembersByUserId[request.IdentityId].Role,
				RecipientId = recipient, RecipientRole = guild.MembersByUserId[recipient].Role, Body = text, SendTimeMillis = _state.NowMillis()
			};
			_state.DirectMessages.Add(dm);
			return Response.Json(DirectMessageRecord(dm));
		}

		private Response MarkRead(Request request)
		{
			JArray ids;
			try
			{
				ids = JArray.Parse(request.Body);
			}
			catch (JsonException)
			{
				return Response.Error(400, "body is not a JSON array");
			}
			var read = new HashSet<string>(ids.Select(id => id.ToString()));
			long now = _state.NowMillis();
			foreach (DirectMessage dm in _state.DirectMessages.Where(dm => read.Contains(dm.Id) && dm.RecipientId == request.IdentityId && dm.ReceiveTimeMillis == 0))
				dm.ReceiveTimeMillis = now;
			return Response.Json(new { });
		}

		private Response UnreadCount(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null)
				return Forbidden("in no guild");
			int count = DirectMessagesOf(guild, request.IdentityId).Count(dm => dm.RecipientId == request.IdentityId && dm.ReceiveTimeMillis == 0);
			return new Response { ContentType = "text/plain", Body = System.Text.Encoding.UTF8.GetBytes(count.ToString()) };
		}
	}
}
