using EvtaTix.LevelEditor;
using Prime31.StateKit;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The level is won. The moves left turn random gems into bonuses, which go off as pending
    /// matches (through Unstable, back here). Once the board has settled here with no moves left,
    /// the win is reported with the final score (the player's progress, the level events, the
    /// recording) and the win popup opens, once; it leaves for the map (or restarts in the level
    /// editor).
    /// </summary>
    public class Success : SKState<BoardManager>
    {
        bool _bonusesPlaced;
        bool _popupOpened;

        public override void begin()
        {
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.DISABLE_BOOSTER_BUTTONS });
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.DISABLE_PAUSE_BUTTON });

            BoardSessionManager session = _context.CurrentSession;
            _bonusesPlaced = false;
            if (session.Moves > 0)
            {
                _context.PostWinEffects(session.Moves, OnBonusesPlaced);
            }
            else if (!_popupOpened)
            {
                _popupOpened = true;
                ReportWin(session);
                // An edited level belongs to no region.
                UIManager.Instance.OpenPopup<PostLevelWinPopupController>().Init(LevelEditorManager.IsEditMode ? 0 : PlayerPersistenceManager.Instance.CurrentRegion.DataId, session.LevelId);
            }
        }

        public override void reason()
        {
            if (_bonusesPlaced)
            {
                _machine.changeState<Unstable>();
            }
        }

        public override void update(float deltaTime)
        {
        }

        void OnBonusesPlaced()
        {
            if (_machine.currentState == this)
            {
                _bonusesPlaced = true;
            }
        }

        void ReportWin(BoardSessionManager session)
        {
            Events.Instance.Raise(new LevelEvent
            {
                LevelID = session.LevelId,
                DifficultyID = session.Difficulty,
                Type = LevelEvent.EventType.Success,
                Score = session.Score,
                MovesMade = session.MovesMade,
                MovesRemaining = session.Moves
            });

            if (_context.GameRecorder != null)
            {
                _context.GameRecorder.StopRecording(true);
            }

            if (LevelEditorManager.IsEditMode)
            {
                Events.Instance.Raise(new LevelStatEvent { Type = LevelStatEvent.EventType.Win });
            }
            else
            {
                PlayerPersistenceManager.Instance.ReportLevelCompleted(session.LevelId, session.Difficulty, session.Score);
            }
        }
    }
}
