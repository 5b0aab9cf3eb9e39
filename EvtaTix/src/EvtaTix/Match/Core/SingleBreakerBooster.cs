/*
 * Picks the pieces a single breaker hits: only the tapped piece, in a new one-item list, with no
 * look at its neighbours or the visible area.
 */
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Clears the tapped piece.
    /// </summary>
    public class SingleBreakerBooster : Booster
    {
        public override BoosterType Type
        {
            get { return BoosterType.SINGLE_BREAKER; }
        }

        protected override List<BoardBaseObject> PiecesHit(Board board, BoardBaseObject target)
        {
            return new List<BoardBaseObject> { target };
        }
    }
}
