/*
 * Summary of one direct-message conversation: partner ID and role, last body, its time and unread
 * count.
 */
namespace EvtaTix.TransactionServer
{
    public class GuildDMSummary
    {
        public string FriendID;
        public string LastMessageBody;
        public long LatestMessageTimeMillis;
        public int unreadMessageCount;
        public string FriendGuildRole;

    }
}
