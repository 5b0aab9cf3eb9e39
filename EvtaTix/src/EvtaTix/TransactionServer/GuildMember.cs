/*
 * Field-only record of one player's membership in a guild, plus Update, which copies another
 * instance's identity, profile, role and join time into this one.
 */
namespace EvtaTix.TransactionServer
{
    public class GuildMember
    {
        public string  GuildID;
        public string  UserId;
        public string  PlayerName;
        public string  FacebookID;
        public string  Role;
        public int     Rank;
        public int     Score;
        public long    JoinTimeMillis;
        public string  Description;
        public string  Vehicle;
        public string  HighestLevel;

        public GuildMember()
        {

        }

        /// <summary>
        /// Copies every field except Rank and Score, which keep their current values; a null
        /// argument throws NullReferenceException on the first read.
        /// </summary>
        public void Update( GuildMember guildMember )
        {
            GuildID = guildMember.GuildID;
            UserId = guildMember.UserId;
            PlayerName = guildMember.PlayerName;
            FacebookID = guildMember.FacebookID;
            Role = guildMember.Role;
            JoinTimeMillis = guildMember.JoinTimeMillis;
            Description = guildMember.Description;
            Vehicle = guildMember.Vehicle;
            HighestLevel = guildMember.HighestLevel;
        }
    }
}
