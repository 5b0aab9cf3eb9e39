/*
 * Holds a bonus piece's type, color and board cell; the empty constructor plus Assign lets one
 * instance be filled or refilled in place.
 */
namespace EvtaTix.Match.Core {

    public class BonusInfo {

        public BoardPieceType BonusType;
        public BoardPieceColor BonusColor;

        public int Row;
        public int Column;

        public BonusInfo() {

        }

        public void Assign(BoardPieceType type, BoardPieceColor color, int r, int c) {
            this.BonusType = type;
            this.BonusColor = color;
            this.Row = r;
            this.Column = c;
        }
    }
}
