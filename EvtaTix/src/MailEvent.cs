/*
 * Mail event with a Type kind, an int HashId and a list of message ids that is null unless
 * assigned.
 */
using System;
using System.Collections.Generic;

public class MailEvent : GameEvent
{
    public enum Type
    {
        Fetched,
        Consumed,
        SocialLivesConsumed,
        Populated,
        Deleted,
    }

    public int HashId;
    public Type EventType;

    public List<string> MessageIds;

    public MailEvent()
    {
    }
}
