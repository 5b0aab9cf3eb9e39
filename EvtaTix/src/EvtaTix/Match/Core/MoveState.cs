using Prime31.StateKit;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A move on the selected pieces (a swap, or a booster's use): once it is done, it goes on to
    /// Matching when it took effect and back to Matchable when not; leaving clears the selection.
    /// </summary>
    public abstract class MoveState : SKState<BoardManager>
    {
        protected bool _done;

        protected abstract bool TookEffect { get; }

        public override void reason()
        {
            if (!_done)
            {
                return;
            }

            if (TookEffect)
            {
                _machine.changeState<Matching>();
            }
            else
            {
                _machine.changeState<Matchable>();
            }
        }

        public override void update(float deltaTime)
        {
        }

        public override void end()
        {
            _context.SwappingObject1 = null;
            _context.SwappingObject2 = null;
        }

        protected void OnMoveComplete()
        {
            _done = true;
        }
    }
}
