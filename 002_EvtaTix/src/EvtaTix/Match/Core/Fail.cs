using EvtaTix.LevelEditor;
using Prime31.StateKit;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The level is lost for now: no moves are left, or the board has no possible move. Moves
    /// bought or given (a SessionEvent) send the board back to Stable.
    /// </summary>
    public class Fail : SKState<BoardManager>
    {
        public override void begin()
        {
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.DISABLE_BOOSTER_BUTTONS });

            if (LevelEditorManager.IsEditMode)
            {
                Events.Instance.Raise(new LevelStatEvent { Type = LevelStatEvent.EventType.Lose });
            }
        }

        public override void update(float deltaTime)
        {
        }
    }
}
