/// <summary>
/// Payload-free event; its type alone is the signal.
/// </summary>
public class PlayerExperimentDataLoadedEvent : GameEvent
{
}
