using Prime31.StateKit;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// First state of a board: shows the pre-level slider, then scrolls a scrolling or
    /// multiple-board level from its far end to its start, then moves to Preparation.
    /// </summary>
    public class Init : SKState<BoardManager>
    {
        bool _done;

        public override void begin()
        {
            _done = false;
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.DISABLE_BOOSTER_BUTTONS });
            _context.StartPrelevelSlider(OnSliderClosed);
        }

        public override void reason()
        {
            if (_done)
            {
                _machine.changeState<Preparation>();
            }
        }

        public override void update(float deltaTime)
        {
        }

        void OnSliderClosed()
        {
            if (_context.CurrentSession.CurrentBoardType == GameBoardType.SingleBoard)
            {
                OnPrelevelComplete();
            }
            else
            {
                _context.StartPrelevelScrolling(OnPrelevelComplete);
            }
        }

        void OnPrelevelComplete()
        {
            if (_machine.currentState != this)
            {
                return;
            }
            _done = true;
            Events.Instance.Raise(new BoardStateEvent
            {
                Event = BoardStateEvent.StateEvent.PRE_LEVEL_SEQUENCE_COMPLETED,
                CurrentStateType = GetType()
            });
        }
    }
}
