/*
 * Holds one direct message between two guild members: both IDs and guild roles, send and receive
 * times, and the body text.
 */
namespace EvtaTix.TransactionServer
{
    public class GuildDM
    {
        public string ID;
        public string GuildID;
        public string SenderID;
        public string SenderGuildMemberRole;
        public string RecipientID;
        public string RecipientGuildMemberRole;
        public long SendTimeMillis;
        public long ReceiveTimeMillis;
        public string Body;
    }
}
