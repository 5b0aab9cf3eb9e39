/// <summary>
/// Payload-free event; listeners are selected by this type alone.
/// </summary>
public class ApplicationRestartEvent : GameEvent
{
}
