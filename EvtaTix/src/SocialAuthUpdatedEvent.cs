/// <summary>
/// Event carrying the login state passed to its constructor.
/// </summary>
public class SocialAuthUpdatedEvent : GameEvent
{
    public bool LoggedIn;

    public SocialAuthUpdatedEvent(bool loggedIn)
    {
        LoggedIn = loggedIn;
    }
}
