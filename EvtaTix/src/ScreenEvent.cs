/// <summary>
/// Game event carrying a screen width and height as integers.
/// </summary>
public class ScreenEvent : GameEvent
{
    public ScreenEvent() {
    }

    public int ScreenWidth { get; set; }

    public int ScreenHeight { get; set; }
}
