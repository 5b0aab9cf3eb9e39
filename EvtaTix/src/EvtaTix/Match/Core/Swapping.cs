namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Swaps the two selected pieces; the swap's matches go to Matching, a swap without matches
    /// (swapped back) returns to Matchable.
    /// </summary>
    public class Swapping : MoveState
    {
        public override void begin()
        {
            _done = false;
            _context.CurrentMatches = null;
            if (_context.SwappingObject1 == null || _context.SwappingObject2 == null ||
                !_context.SwapTwoObjects(_context.SwappingObject1, _context.SwappingObject2, OnMoveComplete))
            {
                _done = true;
            }
        }

        protected override bool TookEffect
        {
            get { return _context.CurrentMatches != null; }
        }
    }
}
