/// <summary>
/// Data-only event holding one of four EventType kinds and a Name string.
/// </summary>
public class AudioEvent : GameEvent
{
    public enum EventType
    {
        SOUND_ENABLED,
        SOUND_DISABLED,
        HUD_UPDATE_COLLECT_COUNT,
        COLLECT_PIECE_TWEEN,
    }

    public string Name;

    public EventType Event { get; set; }
}
