// Stand-in for the game's server and data bucket: the store area, /game/player/inventory, /bundle,
// /level, /quest and /purchase; and for the app store's receipt check (a billing stand-in), which pays
// no receipt unless a test's own call sets PayReceipts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvtaTix.GameServer
{
	/// <summary>
	/// The catalogue is the game's own Catalogue.json in the resources folder: a new player's
	/// starting inventory and every bundle {id, cost, reward, type}.
	/// GET  /game/player/inventory  200 {inventory:{ITEM:n}}; a player's first call gets the starting inventory.
	/// POST /game/player/bundle     body {bundleId}; applies the bundle when the player holds its cost;
	///                              200 {inventory}, 404 unknown bundle, 409 not affordable; 403 for a
	///                              bundle with no cost (rewards come only from the two calls below).
	/// POST /game/player/level      body {levelId, difficulty, score}: the first win at a difficulty gives
	///                              LEVEL_REWARD_<level>_<difficulty>; keeps the highest level and the level's
	///                              best score; 200 {inventory}.
	/// POST /game/player/quest      body {questId}: gives <QUEST>_REWARD once; 200 {inventory}, 409 claimed.
	/// POST /game/player/purchase   body {productId, receipt}: a gold pack (a HardCurrency bundle) gives
	///                              its gold once per receipt that the app store pays; 200 {inventory},
	///                              404 no such pack, 409 receipt not paid, used or missing.
	/// The POSTs answer 400 when the body is not a JSON object.
	/// </summary>
	public sealed class StoreHandler
	{
		private const string Gold = "GOLD";

		private sealed class Bundle
		{
			public string id;
			public Dictionary<string, int> cost = new Dictionary<string, int>();
			public Dictionary<string, int> reward = new Dictionary<string, int>();
			public string type;
		}

		private sealed class Catalogue
		{
			public Dictionary<string, int> startingInventory = new Dictionary<string, int>();
			public List<Bundle> bundles = new List<Bundle>();
		}

		/// <summary>Set only by a test's own call: the app store then pays every receipt.</summary>
		public static bool PayReceipts { get; set; }

		private readonly GameState _state;
		private readonly Catalogue _catalogue;

		public StoreHandler(GameState state, string resourcesDir)
		{
			_state = state;
			_catalogue = JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(Path.Combine(resourcesDir, "Catalogue.json")));
		}

		public void Register(Router router)
		{
			router.Map("GET", "game/player/inventory", GetInventory);
			router.Map("POST", "game/player/bundle", request => WithBody(request, PostBundle));
			router.Map("POST", "game/player/level", request => WithBody(request, PostLevel));
			router.Map("POST", "game/player/quest", request => WithBody(request, PostQuest));
			router.Map("POST", "game/player/purchase", request => WithBody(request, PostPurchase));
		}

		private Response WithBody(Request request, Func<JObject, Player, Response> handler)
		{
			JObject body = request.JsonBody();
			return body == null ? Response.Error(400, "body is not a JSON object") : handler(body, Player(request));
		}

		internal Player Player(Request request)
		{
			Player player = _state.GetOrAddPlayer(request.IdentityId);
			if (!player.InventoryStarted)
			{
				player.InventoryStarted = true;
				foreach (var item in _catalogue.startingInventory)
					player.Inventory[item.Key] = item.Value;
			}
			return player;
		}

		private Response GetInventory(Request request) => Response.Json(new { inventory = Player(request).Inventory });

		private Bundle Find(string bundleId) => _catalogue.bundles.FirstOrDefault(b => b.id == (bundleId ?? "").ToUpperInvariant());

		private Response PostBundle(JObject body, Player player)
		{
			Bundle bundle = Find((string)body["bundleId"]);
			if (bundle == null)
				return Response.Error(404, "no such bundle");
			if (bundle.cost.Count == 0)
				return Response.Error(403, bundle.id + " is not sold");
			if (!TryApply(player, bundle))
				return Response.Error(409, "cannot afford " + bundle.id);
			return Response.Json(new { inventory = player.Inventory });
		}

		/// <summary>
		/// Charges and gives a sold bundle when the player can afford it; false, with nothing
		/// changed, when not (or when there is no such bundle).
		/// </summary>
		internal bool TryApply(Player player, string bundleId)
		{
			Bundle bundle = Find(bundleId);
			return bundle != null && TryApply(player, bundle);
		}

		private bool TryApply(Player player, Bundle bundle)
		{
			if (bundle.cost.Any(cost => Balance(player, cost.Key) < cost.Value))
				return false;

			foreach (var cost in bundle.cost)
				player.Inventory[cost.Key] = Balance(player, cost.Key) - cost.Value;
			Give(player, bundle);
			return true;
		}

		private Response PostLevel(JObject body, Player player)
		{
			int levelId = (int?)body["levelId"] ?? 0;
			player.HighestLevel = Math.Max(player.HighestLevel, levelId);
			player.BestScores[levelId] = Math.Max(player.BestScores.TryGetValue(levelId, out int best) ? best : 0, (int?)body["score"] ?? 0);
			Bundle reward = Find("LEVEL_REWARD_" + levelId + "_" + ((int?)body["difficulty"] ?? 0));
			if (reward != null && player.Rewarded.Add(reward.id))
				Give(player, reward);
			return Response.Json(new { inventory = player.Inventory });
		}

		private Response PostQuest(JObject body, Player player)
		{
			Bundle reward = Find((string)body["questId"] + "_REWARD");
			string claim = "QUEST:" + ((string)body["questId"] ?? "").ToUpperInvariant();
			if (!player.Rewarded.Add(claim))
				return Response.Error(409, "quest already claimed");
			if (reward != null)
				Give(player, reward);
			return Response.Json(new { inventory = player.Inventory });
		}

		private Response PostPurchase(JObject body, Player player)
		{
			Bundle pack = Find((string)body["productId"]);
			if (pack == null || pack.type != "HardCurrency")
				return Response.Error(404, "no such gold pack");
			string receipt = (string)body["receipt"];
			if (!PayReceipts || string.IsNullOrEmpty(receipt) || !_state.Receipts.Add(receipt))
				return Response.Error(409, "receipt not paid, used or missing");
			Give(player, pack);
			return Response.Json(new { inventory = player.Inventory });
		}

		/// <summary>Gives the bundle's reward; false when there is no such bundle.</summary>
		internal bool TryGive(Player player, string bundleId)
		{
			Bundle bundle = Find(bundleId);
			if (bundle != null)
				Give(player, bundle);
			return bundle != null;
		}

		private static void Give(Player player, Bundle bundle)
		{
			foreach (var reward in bundle.reward)
				player.Inventory[reward.Key] = Balance(player, reward.Key) + reward.Value;
			player.InventoryChanged = true;
		}

		internal static int Balance(Player player, string item) => player.Inventory.TryGetValue(item, out int n) ? n : 0;
	}
}
