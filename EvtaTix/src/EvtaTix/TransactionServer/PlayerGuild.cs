/*
 * Pairs a guild's data with the player's membership record and a rank.
 */
namespace EvtaTix.TransactionServer
{
    public class PlayerGuild
    {
        public GuildData Guild;
        public GuildMember GuildMember;
        public int Rank;
    }
}
