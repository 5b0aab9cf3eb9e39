/// <summary>
/// Session event carrying an AddMove integer, 0 unless set.
/// </summary>
public class SessionEvent : GameEvent
{
    public int AddMove { get; set; }
}
