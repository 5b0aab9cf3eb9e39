namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece under a slot (for example a jelly); each match on the slot above removes one Layer.
    /// </summary>
    public class BehindBoardPieceInfo : LayeredPieceInfo
    {
        public BehindBoardPieceInfo()
        {
        }

        public BehindBoardPieceInfo(int row, int col, BoardPieceType type, int layer)
        {
            Row = row;
            Column = col;
            Type = type;
            Layer = layer;
        }
    }
}
