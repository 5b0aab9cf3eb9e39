using EvtaTix.Utilities;
using Prime31.StateKit;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The board is still and has no match. In order: a won level goes to Success (once the HUD
    /// has counted every objective); after each move the pieces and conveyors take their turn; a
    /// scrolling board follows its collectibles or scrolls to its next objectives, a
    /// multiple-board level moves to its next board; no moves left goes to Fail; a board with no
    /// possible move is shuffled (Fail when it cannot be); otherwise the player plays (Matchable).
    /// </summary>
    public class Stable : SKState<BoardManager>
    {
        enum Next
        {
            Waiting,
            Decide,
            Unstable,
            Matchable,
            Success,
            Fail,
        }

        Next _next;
        int _postTurnMovesMade = -1;

        public override void begin()
        {
            Decide();
        }

        public override void reason()
        {
            switch (_next)
            {
                case Next.Decide:
                    Decide();
                    break;
                case Next.Unstable:
                    _machine.changeState<Unstable>();
                    break;
                case Next.Matchable:
                    _machine.changeState<Matchable>();
                    break;
                case Next.Fail:
                    _machine.changeState<Fail>();
                    break;
                case Next.Success:
                    // A won level waits until the HUD has counted every objective.
                    if (_context.IsHUDUpdated())
                    {
                        _machine.changeState<Success>();
                    }
                    break;
            }
        }

        public override void update(float deltaTime)
        {
        }

        void Decide()
        {
            BoardSessionManager session = _context.CurrentSession;
            _next = Next.Waiting;

            if (session.IsLevelSucceed)
            {
                _next = Next.Success;
                return;
            }

            if (session.MovesMade != _postTurnMovesMade)
            {
                _postTurnMovesMade = session.MovesMade;
                if (_context.StartPostTurnActions(() => Continue(Next.Unstable)))
                {
                    return;
                }
            }

            if (session.CurrentBoardType == GameBoardType.ScrollingBoard)
            {
                if (session.ScrollingType == ScrollingBoardType.CollectibleFollowing)
                {
                    if (_context.FollowCollectibles(() => Continue(Next.Unstable)))
                    {
                        return;
                    }
                }
                else if (session.AreCurrentTargetsMet && session.HasNextObjectives &&
                         _context.ScrollBoardToNextObjective(() => Continue(Next.Unstable)))
                {
                    return;
                }
            }
            else if (session.CurrentBoardType == GameBoardType.MultipleBoards && session.AreCurrentTargetsMet && session.HasNextBoard &&
                     _context.ScrollToNextBoard(OnNextBoardReached))
            {
                return;
            }

            if (session.Moves <= 0)
            {
                _next = Next.Fail;
                return;
            }

            if (MatchSolver.GetRandomMove(_context.CurrentBoard) == null)
            {
                if (_context.ShuffleBoard(true, () => Continue(Next.Unstable)))
                {
                    return;
                }
                // A board that cannot be shuffled into a playable one loses the level.
                _next = Next.Fail;
                return;
            }

            _next = Next.Matchable;
        }

        void OnNextBoardReached()
        {
            Events.Instance.Raise(new BoardStateEvent
            {
                Event = BoardStateEvent.StateEvent.MULTI_BOARD_DONE_SCROLLING,
                CurrentStateType = GetType()
            });
            Continue(Next.Decide);
        }

        void Continue(Next next)
        {
            if (_machine.currentState == this && _next == Next.Waiting)
            {
                _next = next;
            }
        }
    }
}
