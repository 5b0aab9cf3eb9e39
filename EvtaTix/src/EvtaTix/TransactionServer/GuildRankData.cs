/*
 * One guild's leaderboard row: guild ID, name, icon, size, ordinal position and score.
 */
namespace EvtaTix.TransactionServer
{
    public class GuildRankData
    {
        public string GuildID;
        public string GuildName;
        public string GuildIcon;
        public int GuildSize;
        public int Ordinal;
        public int Score;
    }
}
