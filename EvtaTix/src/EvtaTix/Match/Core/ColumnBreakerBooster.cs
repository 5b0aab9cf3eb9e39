/*
 * Gives the pieces a column-breaker booster hits: those in the tapped piece's column, bounded by
 * the rows now visible.
 */
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Clears the visible column of the tapped piece.
    /// </summary>
    public class ColumnBreakerBooster : Booster
    {
        public override BoosterType Type
        {
            get { return BoosterType.COLUMN_BREAKER; }
        }

        protected override List<BoardBaseObject> PiecesHit(Board board, BoardBaseObject target)
        {
            VisibleArea area = board.CurrentVisibleArea;
            // Passing the target's column as both column bounds makes the area one column wide.
            return board.GetPiecesInArea(area.MinRow, area.MaxRow, target.Info.Column, target.Info.Column);
        }
    }
}
