/// <summary>
/// Payload-free event; listeners select it by type.
/// </summary>
public class PlayerProfileUpdatedEvent : GameEvent
{
}
