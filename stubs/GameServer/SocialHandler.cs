// Stand-in for the game's server and data bucket: the friends area, /game/player/friends,
// /game/leaderboard and /game/mail.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EvtaTix.GameServer
{
	/// <summary>
	/// All need X-Identity-Id (401 otherwise). A player's friends are the Facebook friends sent with
	/// POST /game/player/facebook, each as the player last linked to that Facebook user.
	/// GET  /game/player/friends          200 [{facebookData:{facebookId}, highestLevel:"105", guildMembership:{guildId}}]
	///                                    (highestLevel "" before a first win, guildId "" when in no guild).
	/// GET  /game/leaderboard/{levelId}   200 the friends' best scores of the level, best first:
	///                                    [{playerName, facebookId, score, ordinal}].
	/// GET  /game/mail                    200 the caller's mail, oldest first: [{id, messageType, requestType,
	///                                    senderFacebookId, senderName, message, payload:{reward:{ITEM:n}} or null}]:
	///                                    requests to the caller's Facebook user and rewards to the caller.
	/// POST /game/mail                    body {requestType (Send, Ask, GuildInvite), message, facebookIds}: a mail to
	///                                    each; 204; 403 caller not linked to Facebook, 400 unknown type or not a
	///                                    friend, 409 a club invite from a player in no club.
	/// POST /game/mail/accept             body {mailIds}: a club invite joins its club as MEMBER (409 when already
	///                                    in one or the club is full), a reward's items go to the inventory; the
	///                                    mail is gone; 200 {inventory}; 404 when one is not the caller's.
	/// POST /game/mail/decline            body {mailIds}: the mail is gone; 204; 404 when one is not the caller's.
	/// </summary>
	public sealed class SocialHandler
	{
		private static readonly string[] RequestTypes = { "Send", "Ask", "GuildInvite" };

		private readonly GameState _state;

		public SocialHandler(GameState state)
		{
			_state = state;
		}

		public void Register(Router router)
		{
			router.Map("GET", "game/player/friends", GetFriends);
			router.Map("GET", "game/leaderboard/{levelId}", GetLeaderboard);
			router.Map("GET", "game/mail", GetMail);
			router.Map("POST", "game/mail", PostMail);
			router.Map("POST", "game/mail/accept", AcceptMail);
			router.Map("POST", "game/mail/decline", DeclineMail);
		}

		private IEnumerable<Player> Friends(Request request) =>
			_state.GetOrAddPlayer(request.IdentityId).FriendFacebookIds.Select(_state.FindByFacebookId).Where(p => p != null);

		/// <summary>The club the player is a member of (not an applicant); null if none.</summary>
		private Guild GuildOf(string identityId)
		{
			Guild guild = _state.FindGuildOf(identityId);
			return guild != null && guild.MembersByUserId[identityId].Role != "APPLICANT" ? guild : null;
		}

		private Response GetFriends(Request request) =>
			Response.Json(Friends(request).Select(p => new
			{
				facebookData = new { facebookId = p.FacebookId },
				highestLevel = p.HighestLevel > 0 ? p.HighestLevel.ToString() : "",
				guildMembership = new { guildId = GuildOf(p.IdentityId)?.Id ?? "" }
			}));

		private Response GetLeaderboard(Request request)
		{
			if (!int.TryParse(request.Param("levelId"), out int levelId))
				return Response.Error(400, "levelId is not a number");
			return Response.Json(Friends(request)
				.Where(p => p.BestScores.ContainsKey(levelId))
				.OrderByDescending(p => p.BestScores[levelId])
				.Select((p, i) => new { playerName = p.PlayerName, facebookId = p.FacebookId, score = p.BestScores[levelId], ordinal = i + 1 }));
		}

		private List<Mail> MailOf(Request request)
		{
			string facebookId = _state.GetOrAddPlayer(request.IdentityId).FacebookId;
			return _state.Mail.Where(m => m.ToIdentityId == request.IdentityId || facebookId != null && m.ToFacebookId == facebookId).ToList();
		}

		private Response GetMail(Request request) =>
			Response.Json(MailOf(request).Select(m => new
			{
				id = m.Id, messageType = m.MessageType, requestType = m.RequestType, senderFacebookId = m.SenderFacebookId,
				senderName = m.SenderName, message = m.Message, payload = m.Reward == null ? null : new { reward = m.Reward }
			}));

		private Response PostMail(Request request)
		{
			JObject body = request.JsonBody();
			if (body == null)
				return Response.Error(400, "body is not a JSON object");
			Player sender = _state.GetOrAddPlayer(request.IdentityId);
			if (string.IsNullOrEmpty(sender.FacebookId))
				return Response.Error(403, "not linked to Facebook");
			string type = (string)body["requestType"];
			if (!RequestTypes.Contains(type))
				return Response.Error(400, "unknown request type " + type);
			List<string> to = body["facebookIds"] is JArray ids ? ids.Select(t => t.ToString()).ToList() : new List<string>();
			string stranger = to.FirstOrDefault(id => !sender.FriendFacebookIds.Contains(id));
			if (stranger != null)
				return Response.Error(400, stranger + " is not a friend");
			Guild guild = GuildOf(request.IdentityId);
			if (type == "GuildInvite" && guild == null)
				return Response.Error(409, "not in a club");
			foreach (string id in to)
			{
				_state.Mail.Add(new Mail
				{
					Id = _state.NextMailId(), MessageType = "facebook", RequestType = type, SenderFacebookId = sender.FacebookId,
					SenderName = sender.PlayerName, Message = (string)body["message"], GuildId = type == "GuildInvite" ? guild.Id : null,
					ToFacebookId = id
				});
			}
			return Response.NoContent();
		}

		private Response AcceptMail(Request request)
		{
			if (!TryTakeMail(request, out List<Mail> mail, out Response error))
				return error;
			Player player = _state.GetOrAddPlayer(request.IdentityId);
			foreach (Mail invite in mail.Where(m => m.RequestType == "GuildInvite"))
			{
				if (_state.FindGuildOf(request.IdentityId) != null)
					return Response.Error(409, "already in a club");
				if (!_state.GuildsById.TryGetValue(invite.GuildId, out Guild guild) || GuildHandler.Size(guild) >= GuildHandler.MaxSize)
					return Response.Error(409, "the club is gone or full");
				guild.MembersByUserId[request.IdentityId] = new GuildMembership { Role = "MEMBER", JoinTimeMillis = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
			}
			foreach (var item in mail.Where(m => m.Reward != null).SelectMany(m => m.Reward))
			{
				player.Inventory[item.Key] = (player.Inventory.TryGetValue(item.Key, out int n) ? n : 0) + item.Value;
				player.InventoryChanged = true;
			}
			_state.Mail.RemoveAll(mail.Contains);
			return Response.Json(new { inventory = player.Inventory });
		}

		private Response DeclineMail(Request request)
		{
			if (!TryTakeMail(request, out List<Mail> mail, out Response error))
				return error;
			_state.Mail.RemoveAll(mail.Contains);
			return Response.NoContent();
		}

		/// <summary>The caller's mail named by the body's mailIds; an error when one is not there.</summary>
		private bool TryTakeMail(Request request, out List<Mail> mail, out Response error)
		{
			mail = null;
			error = null;
			JObject body = request.JsonBody();
			if (body == null || !(body["mailIds"] is JArray ids))
			{
				error = Response.Error(400, "body needs mailIds");
				return false;
			}
			List<Mail> mine = MailOf(request);
			mail = ids.Select(id => mine.FirstOrDefault(m => m.Id == id.ToString())).ToList();
			if (mail.Contains(null))
			{
				error = Response.Error(404, "no such mail");
				return false;
			}
			return true;
		}
	}
}
