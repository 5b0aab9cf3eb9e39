/*
 * Level editor events, each raised and listened for by its type. Only the spawn-setting and
 * toolbar events carry data; the toolbar event names the chosen option and the toolbar it came
 * from.
 */
using I2.Loc;
using EvtaTix.LevelEditor;

namespace EvtaTix.LevelEditor
{
    /// <summary>
    /// Level Editor related events
    /// </summary>
    public class BoardChangesEvent : GameEvent
    {
    }

    public class BoardSceneUnloadedEvent : GameEvent
    {
    }

    public class CustomSpawnSettingEvent : GameEvent
    {
        public bool IsSet { get; set; }
    }

    public class LevelChangesEvent : GameEvent
    {
    }

    public class ToolbarOptionChangedEvent : GameEvent
    {
        public string SelectedOption { get; set; }

        public ToolbarController OriginatedWidget { get; set; }
    }
}
