/*
 * Event classes derived from GameEvent, one per guild state change; most carry no data and are
 * told apart only by their type. The few with fields carry the changed message, DM, member or
 * inventory total, and both boolean flags default to true unless the sender sets them.
 */
using EvtaTix.TransactionServer;

public class GuildUnsetEvent : GameEvent
{
}

public class GuildSetEvent : GameEvent
{
}

public class GuildUpdateEvent : GameEvent
{
}

public class GuildMemberEvent : GameEvent
{
}

public class GuildSearchEvent : GameEvent
{
}

public class GuildSuggestEvent : GameEvent
{
}

public class UpdatedGuildEventListEvent : GameEvent
{
}

public class GuildEventExpiredEvent : GameEvent
{
    public bool IsGuildMember = true;
}

public class GuildRankEvent : GameEvent
{
}

public class GuildMembersRankEvent : GameEvent
{
}

public class GuildLivesUpdatedEvent : GameEvent
{
}

public class GuildMessageEvent : GameEvent
{
    public GuildMessage Message;
    public bool ScrollToEnd = true;
}

public class GuildDMEvent : GameEvent
{
    public GuildDM Message;
}

public class GuildDMCountUpdateEvent : GameEvent
{
}

public class GuildMemberRoleEvent : GameEvent
{
    public GuildMember GuildMember;
}

public class GuildInventoryUpdatedEvent : GameEvent
{
    public int CurrentEventGuildTotal;
    /// <summary>
    /// The total must be supplied at construction, since this class has no parameterless
    /// constructor.
    /// </summary>
    public GuildInventoryUpdatedEvent(int guildTotal)
    {
        CurrentEventGuildTotal = guildTotal;
    }
}

public class GuildMemberItemUpdatedEvent : GameEvent
{
}
