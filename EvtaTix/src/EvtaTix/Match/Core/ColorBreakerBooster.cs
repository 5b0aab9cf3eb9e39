/*
 * Gives the pieces a colour-breaker booster hits: each visible piece of the tapped piece's colour.
 */
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Clears every visible piece of the tapped piece's colour.
    /// </summary>
    public class ColorBreakerBooster : Booster
    {
        public override BoosterType Type
        {
            get { return BoosterType.COLOR_BREAKER; }
        }

        protected override List<BoardBaseObject> PiecesHit(Board board, BoardBaseObject target)
        {
            // A tapped piece whose colour is not a regular one hits nothing, and an empty list
            // comes back rather than null.
            if (!BoardPieceUtilities.IsRegularColor(target.Info.Color))
            {
                return new List<BoardBaseObject>();
            }
            return board.GetVisiblePiecesOfColor(target.Info.Color);
        }
    }
}
