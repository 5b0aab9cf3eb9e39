/// <summary>
/// Marker event with no payload.
/// </summary>
public class RestartEvent : GameEvent
{
}
