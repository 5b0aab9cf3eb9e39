/*
 * Holds one guild chat message: IDs, creator and creator's role, creation time, and body as text
 * or template.
 */
namespace EvtaTix.TransactionServer
{
    public class GuildMessage
    {
        public string ID;
        public string GuildID;
        public string CreatorUserID;
        public long CreationTimeMillis;
        public string Body;
        public MessageTemplate BodyTemplate;
        public string CreatorGuildRole;
    }
}
