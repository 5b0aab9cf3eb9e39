/// <summary>
/// Asks the board camera to fit the board again, for a screen of this width to height ratio.
/// </summary>
public class BoardCameraRefreshEvent : GameEvent
{
    public float AspectRatio { get; set; }
}
