/*
 * Picks the pieces a row breaker hits: those in the tapped piece's row, limited to the current
 * visible area's columns, so columns outside it are left alone.
 */
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Clears the visible row of the tapped piece.
    /// </summary>
    public class RowBreakerBooster : Booster
    {
        public override BoosterType Type
        {
            get { return BoosterType.ROW_BREAKER; }
        }

        protected override List<BoardBaseObject> PiecesHit(Board board, BoardBaseObject target)
        {
            VisibleArea area = board.CurrentVisibleArea;
            return board.GetPiecesInArea(target.Info.Row, target.Info.Row, area.MinColumn, area.MaxColumn);
        }
    }
}
