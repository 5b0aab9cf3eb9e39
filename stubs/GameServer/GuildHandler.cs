// Stand-in for the game's server and data bucket: the guild area, /game/guildMember...
namespace EvtaTix.GameServer
{
	/// <summary>
	/// All need X-Identity-Id (401 otherwise).
	/// GET /game/guildMember  204 when the caller is in no guild, else 200 the caller's guild
	///                        {guild:{id, name, description, motd, isOpen, languageCode, icon,
	///                        creationTimeMillis, size}, guildMember:{guildId, userId, playerName,
	///                        facebookId, role, joinTimeMillis, description, highestLevel}, rank}
	///                        (rank 0: no event leaderboard).
	/// </summary>
	public sealed class GuildHandler
	{
		private readonly GameState _state;

		public GuildHandler(GameState state)
		{
			_state = state;
		}

		public void Register(Router router)
		{
			router.Map("GET", "game/guildMember", GetPlayerGuild);
		}

		private Response GetPlayerGuild(Request request)
		{
			Guild guild = _state.FindGuildOf(request.IdentityId);
			if (guild == null)
				return Response.NoContent();
			Player player = _state.GetOrAddPlayer(request.IdentityId);
			GuildMembership membership = guild.MembersByUserId[request.IdentityId];
			return Response.Json(new
			{
				guild = new
				{
					id = guild.Id, name = guild.Name, description = guild.Description, motd = guild.Motd, isOpen = guild.IsOpen,
					languageCode = guild.LanguageCode, icon = guild.Icon, creationTimeMillis = guild.CreationTimeMillis,
					size = guild.MembersByUserId.Count
				},
				guildMember = new
				{
					guildId = guild.Id, userId = player.IdentityId, playerName = player.PlayerName, facebookId = player.FacebookId,
					role = membership.Role, joinTimeMillis = membership.JoinTimeMillis, description = membership.Description,
					highestLevel = player.HighestLevel.ToString()
				},
				rank = 0
			});
		}
	}
}
