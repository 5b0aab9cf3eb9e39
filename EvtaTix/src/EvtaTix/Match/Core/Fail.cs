using EvtaTix.LevelEditor;
using Prime31.StateKit;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The level is lost for now: no moves are left, and the out-of-moves popup offers more; or the
    /// board has no possible move (or the level editor plays it), and the lose popup opens. Moves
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

            if (_context.InSolvable || LevelEditorManager.IsEditMode)
            {
                BoardSessionManager session = _context.CurrentSession;
                RegionData region = LevelEditorManager.IsEditMode ? null : PlayerPersistenceManager.Instance.CurrentRegion;
                UIManager.Instance.OpenPopup<PostLevelLosePopupController>().Init(region != null ? region.DataId : 0, session.LevelId, session.Difficulty, _context.InSolvable);
            }
            else
            {
                UIManager.Instance.OpenPopup<OutOfMovesPopupController>().Init();
            }
        }

        public override void update(float deltaTime)
        {
        }
    }
}
