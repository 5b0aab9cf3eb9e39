/// <summary>
/// Payload-free event; listeners find it by its exact type alone.
/// </summary>
public class AnalyticsEvent : GameEvent
{
}
