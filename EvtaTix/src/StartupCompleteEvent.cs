/// <summary>
/// Raised by GameManager once the services have been started.
/// </summary>
public class StartupCompleteEvent : GameEvent
{
}
