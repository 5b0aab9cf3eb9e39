/*
 * Data-only event pairing an EventType kind with the BoosterType it concerns.
 */
using EvtaTix.Match.Core;

public class BoosterEvent : GameEvent
{
    public enum EventType
    {
        BOOSTER_EXECUTED,
        DEACTIVATE_BOOSTER,
    }

    public EventType Event { get; set; }

    public BoosterType BoosterEventType { get; set; }
}
