// Stand-in for the game's server and data bucket: the guild event area, /game/guildEvent... and the
// event lives under /game/guild.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace EvtaTix.GameServer
{
	/// <summary>
	/// The current event is the resources folder's GuildEvent.json {eventId, regionId, hours,
	/// userQuests, guildQuests: [{id, description, requirements:{inventory:{ITEM:n}}}]}, running for
	/// its hours from the server's start. Its item is its id: a member's score is the member's
	/// balance of it (level rewards of the event's levels give it), a guild's the sum over its
	/// members (applicants not counted). All need X-Identity-Id (401 otherwise).
	/// GET  /game/guildEvent                   204 in no guild or with no event running, else the event
	///                                         {eventId, guildId, regionId, startTimeMillis, endTimeMillis,
	///                                         userQuests, guildQuests}
	/// GET  /game/guildEvent/leaderboard/{eventId}  every guild, best first: {guildId, guildName, guildIcon,
	///                                         guildSize, ordinal, score}; 404 not the running event
	/// GET  /game/guildEvent/inventory         {inventory:{eventId: the caller's guild's score}}; 403 in no guild
	/// GET  /game/guildEvent/inventory/{eventId}  [{guildMemberStub:{userId, context: guildId}, quantity}]
	/// POST /game/guildEvent/completeQuest/{eventId}/{questId}  a user quest whose requirements the
	///                                         caller's inventory meets: completed; {inventory}; 409 not met
	/// POST /game/guildEvent/claimQuest/{eventId}/{questId}  a completed user quest: its &lt;QUEST&gt;_REWARD,
	///                                         once; {inventory}; 409 not completed or claimed before
	/// GET  /game/guild/lives                  the caller's event lives {currentNumLives, nextLifeTimeMillis
	///                                         (0 when full)}: 5 at most, one back every 20 minutes
	/// PUT  /game/guild/life                   spends one; the lives; 409 with none left
	/// PUT  /game/guild/refillLives            full lives for REFILL_EVENT_LIVES; {playerInventory:{inventory}};
	///                                         409 not affordable
	/// The event paths answer 404 while no event runs.
	/// </summary>
	public sealed class GuildEventHandler
	{
		public const int MaxLives = 5;
		private const long LifeMillis = 20 * 60 * 1000;

		private sealed class EventQuest
		{
			public string id, description;
			public Requirements requirements = new Requirements();
		}

		private sealed class Requirements
		{
			public Dictionary<string, int> inventory = new Dictionary<string, int>();
		}

		private sealed class GuildEventData
		{
			public string eventId, regionId;
			public int hours;
			public List<EventQuest> userQuests = new List<EventQuest>(), guildQuests = new List<EventQuest>();
		}

		private readonly GameState _state;
		private readonly StoreHandler _store;
		private readonly GuildEventData _event;
		private readonly long _start, _end;

		public GuildEventHandler(GameState state, StoreHandler store, string resourcesDir)
		{
			_state = state;
			_store = store;
			_event = JsonConvert.DeserializeObject<GuildEventData>(File.ReadAllText(Path.Combine(resourcesDir, "GuildEvent.json")));
			_start = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			_end = _start + _event.hours * 3600L * 1000;
		}

		public void Register(Router router)
		{
			router.Map("GET", "game/guildEvent", GetEvent);
			router.Map("GET", "game/guildEvent/leaderboard/{eventId}", GetLeaderboard);
			router.Map("GET", "game/guildEvent/inventory", GetGuildInventory);
			router.Map("GET", "game/guildEvent/inventory/{eventId}", GetMemberInventory);
			router.Map("POST", "game/guildEvent/completeQuest/{eventId}/{questId}", CompleteQuest);
			router.Map("POST", "game/guildEvent/claimQuest/{eventId}/{questId}", ClaimQuest);
			router.Map("GET", "game/guild/lives", GetLives);
			router.Map("PUT", "game/guild/life", SpendLife);
			router.Map("PUT", "game/guild/refillLives", RefillLives);
		}

		private bool Running => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() < _end;

		private static Response NoEvent() => Response.Error(404, "no such event running");

		private IEnumerable<string> Scorers(Guild guild) =>
			guild.MembersByUserId.Where(m => m.Value.Role != GuildHandler.Applicant).Select(m => m.Key);

		private int Score(string userId) => StoreHandler.Balance(_state.GetOrAddPlayer(userId), _event.eventId);

		private int Score(Guild guild) => Scorers(guild).Sum(id => Score(id));

		private Response GetEvent(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null || !Running)
				return Response.NoContent();
			return Response.Json(new
			{
				_event.eventId, guildId = guild.Id, _event.regionId, startTimeMillis = _start, endTimeMillis = _end,
				_event.userQuests, _event.guildQuests
			});
		}

		private Response GetLeaderboard(Request request)
		{
			if (!Running || request.Param("eventId") != _event.eventId)
				return NoEvent();
			int ordinal = 0;
			return Response.Json(_state.GuildsById.Values
				.OrderByDescending(g => Score(g)).ThenBy(g => g.Name, StringComparer.OrdinalIgnoreCase).ToList()
				.Select(g => new { guildId = g.Id, guildName = g.Name, guildIcon = g.Icon, guildSize = GuildHandler.Size(g), ordinal = ++ordinal, score = Score(g) }));
		}

		private Response GetGuildInventory(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null)
				return Response.Error(403, "in no guild");
			var inventory = new Dictionary<string, int>();
			if (Running)
				inventory[_event.eventId] = Score(guild);
			return Response.Json(new { inventory });
		}

		private Response GetMemberInventory(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null)
				return Response.Error(403, "in no guild");
			if (!Running || request.Param("eventId") != _event.eventId)
				return NoEvent();
			return Response.Json(Scorers(guild).Select(id => new { guildMemberStub = new { userId = id, context = guild.Id }, quantity = Score(id) }));
		}

		private EventQuest UserQuest(Request request) =>
			Running && request.Param("eventId") == _event.eventId ? _event.userQuests.FirstOrDefault(q => q.id == request.Param("questId")) : null;

		private Response CompleteQuest(Request request)
		{
			EventQuest quest = UserQuest(request);
			if (quest == null)
				return NoEvent();
			Player player = _store.Player(request);
			if (quest.requirements.inventory.Any(item => StoreHandler.Balance(player, item.Key) < item.Value))
				return Response.Error(409, "requirements not met");
			player.Rewarded.Add("EVENT_QUEST_COMPLETED:" + _event.eventId + "/" + quest.id);
			return Response.Json(new { inventory = player.Inventory });
		}

		private Response ClaimQuest(Request request)
		{
			EventQuest quest = UserQuest(request);
			if (quest == null)
				return NoEvent();
			Player player = _store.Player(request);
			string key = _event.eventId + "/" + quest.id;
			if (!player.Rewarded.Contains("EVENT_QUEST_COMPLETED:" + key) || !player.Rewarded.Add("EVENT_QUEST_CLAIMED:" + key))
				return Response.Error(409, "not completed, or claimed before");
			_store.TryGive(player, quest.id + "_REWARD");
			return Response.Json(new { inventory = player.Inventory });
		}

		/// <summary>The lives the player has now, those come back since counted.</summary>
		private Player LivesOf(Request request, long now)
		{
			Player player = _state.GetOrAddPlayer(request.IdentityId);
			if (player.EventLives < MaxLives)
			{
				long back = (now - player.EventLifeClockMillis) / LifeMillis;
				player.EventLives = (int)Math.Min(MaxLives, player.EventLives + back);
				player.EventLifeClockMillis += back * LifeMillis;
			}
			return player;
		}

		private static Response Lives(Player player) =>
			Response.Json(new
			{
				currentNumLives = player.EventLives,
				nextLifeTimeMillis = player.EventLives < MaxLives ? player.EventLifeClockMillis + LifeMillis : 0
			});

		private Response GetLives(Request request)
		{
			if (!Running)
				return NoEvent();
			return Lives(LivesOf(request, _state.NowMillis()));
		}

		private Response SpendLife(Request request)
		{
			if (!Running)
				return NoEvent();
			long now = _state.NowMillis();
			Player player = LivesOf(request, now);
			if (player.EventLives == 0)
				return Response.Error(409, "no lives left");
			if (player.EventLives == MaxLives)
				player.EventLifeClockMillis = now;
			player.EventLives--;
			return Lives(player);
		}

		private Response RefillLives(Request request)
		{
			if (!Running)
				return NoEvent();
			Player player = _store.Player(request);
			if (!_store.TryApply(player, "REFILL_EVENT_LIVES"))
				return Response.Error(409, "cannot afford REFILL_EVENT_LIVES");
			player.EventLives = MaxLives;
			return Response.Json(new { playerInventory = new { inventory = player.Inventory } });
		}
	}
}
