/*
 * Picks the pieces a plus breaker hits: the tapped piece's row across the visible columns, joined
 * with its column across the visible rows.
 */
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Clears the visible row and column of the tapped piece.
    /// </summary>
    public class PlusBreakerBooster : Booster
    {
        public override BoosterType Type
        {
            get { return BoosterType.PLUS_BREAKER; }
        }

        protected override List<BoardBaseObject> PiecesHit(Board board, BoardBaseObject target)
        {
            VisibleArea area = board.CurrentVisibleArea;
            List<BoardBaseObject> pieces = board.GetPiecesInArea(target.Info.Row, target.Info.Row, area.MinColumn, area.MaxColumn);
            foreach (BoardBaseObject piece in board.GetPiecesInArea(area.MinRow, area.MaxRow, target.Info.Column, target.Info.Column))
            {
                // The crossing slot lies in both areas, so this check keeps its piece from being
                // listed twice.
                if (!pieces.Contains(piece))
                {
                    pieces.Add(piece);
                }
            }
            return pieces;
        }
    }
}
