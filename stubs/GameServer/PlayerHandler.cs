// Stand-in for the game's server and data bucket: the player area, /game/player...
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace EvtaTix.GameServer
{
	/// <summary>
	/// All need X-Identity-Id (401 otherwise).
	/// GET  /game/player/progress/{fbUserId} 204 when no player linked to that Facebook user has progress,
	///                                       else 200 {inventory:{ITEM:n}, highestLevel:"12"}.
	/// POST /game/player/facebook            body {playerName, facebookId, friendIds:[...]}; links the
	///                                       caller to that Facebook user; 200 the caller's record
	///                                       {userId, playerName, facebookId, friendIds, inventory,
	///                                       highestLevel}; 400 without facebookId.
	/// </summary>
	public sealed class PlayerHandler
	{
		private readonly GameState _state;

		public PlayerHandler(GameState state)
		{
			_state = state;
		}

		public void Register(Router router)
		{
			router.Map("GET", "game/player/progress/{facebookId}", GetProgress);
			router.Map("POST", "game/player/facebook", PostFacebook);
		}

		private Response GetProgress(Request request)
		{
			var player = _state.FindProgressByFacebookId(request.Param("facebookId"));
			return player == null ? Response.NoContent() : Response.Json(Progress(player));
		}

		private Response PostFacebook(Request request)
		{
			JObject body = request.JsonBody();
			if (body == null)
				return Response.Error(400, "body is not a JSON object");
			var facebookId = (string)body["facebookId"];
			if (string.IsNullOrEmpty(facebookId))
				return Response.Error(400, "facebookId is required");
			var friends = body["friendIds"] is JArray list ? list.Select(t => t.ToString()).ToList() : new List<string>();
			var player = _state.GetOrAddPlayer(request.IdentityId);
			_state.LinkFacebook(player, (string)body["playerName"] ?? "", facebookId, friends);
			return Response.Json(Record(player));
		}

		private static object Progress(Player player) =>
			new { inventory = player.Inventory, highestLevel = player.HighestLevel.ToString() };

		private static object Record(Player player) =>
			new
			{
				userId = player.IdentityId,
				playerName = player.PlayerName,
				facebookId = player.FacebookId,
				friendIds = player.FriendFacebookIds,
				inventory = player.Inventory,
				highestLevel = player.HighestLevel.ToString()
			};
	}
}
