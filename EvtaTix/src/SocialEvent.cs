/*
 * Social event whose Type has a single member, ReceivedRequests.
 */
using System;

public class SocialEvent : GameEvent
{
    public enum Type
    {
        ReceivedRequests,
    }

    public Type EventType;
}
