using Prime31.StateKit;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Swaps the two selected pieces; the swap's matches go to Matching, a swap without matches
    /// (swapped back) returns to Matchable.
    /// </summary>
    public class Swapping : SKState<BoardManager>
    {
        bool _done;

        public override void begin()
        {
            _done = false;
            _context.CurrentMatches = null;
            if (_context.SwappingObject1 == null || _context.SwappingObject2 == null ||
                !_context.SwapTwoObjects(_context.SwappingObject1, _context.SwappingObject2, OnSwapComplete))
            {
                _done = true;
            }
        }

        public override void reason()
        {
            if (!_done)
            {
                return;
            }

            if (_context.CurrentMatches != null)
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

        void OnSwapComplete()
        {
            _done = true;
        }
    }
}
