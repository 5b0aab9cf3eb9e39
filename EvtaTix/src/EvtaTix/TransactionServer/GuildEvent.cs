/*
 * Field-only guild event record with IDs, start and end times, and arrays of user and guild
 * quests; each quest's requirement maps inventory keys to integer counts. The top-level client
 * GuildEvent is built by copying an instance of it.
 */
using System.Collections.Generic;

namespace EvtaTix.TransactionServer
{
    public class GuildEvent
    {
        public class EventQuest
        {
            public class Requirement
            {
                public Dictionary<string, int> Inventory;
            }

            public string Id;
            public string Description;
            public Requirement Requirements;
        }
        public string       EventId;
        public string       GuildId;
        public string       RegionId;
        public long         StartTimeMillis;
        public long         EndTimeMillis;
        private bool        IsGuildEnrolled;
        public EventQuest[] UserQuests;
        public EventQuest[] GuildQuests;
    }
}
