/*
 * Event carrying a list of social graph data, null unless assigned.
 */
using System.Collections.Generic;

public class SocialGraphUpdateEvent : GameEvent
{
    public List<SocialGraphData> GraphData;
}
