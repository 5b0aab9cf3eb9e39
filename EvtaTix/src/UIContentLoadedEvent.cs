/// <summary>
/// Event naming loaded UI content by its string ContentID.
/// </summary>
public class UIContentLoadedEvent : GameEvent
{
    public string ContentID { get; set; }
}
