/// <summary>
/// Marks the start of a board scene load and the end of a level load.
/// </summary>
public class SceneEvent : GameEvent
{
    public enum EventType
    {
        BOARD_SCENE_LOAD_BEGIN,
        LEVEL_WAS_LOADED,
    }

    public EventType Event { get; set; }
}
