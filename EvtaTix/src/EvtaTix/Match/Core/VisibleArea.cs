namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The block of rows and columns of a board that the player sees and plays on; both bounds are
    /// inclusive.
    /// </summary>
    public class VisibleArea
    {
        public VisibleArea(int minRow, int maxRow, int minColumn, int maxColumn)
        {
            MinRow = minRow;
            MaxRow = maxRow;
            MinColumn = minColumn;
            MaxColumn = maxColumn;
        }

        public VisibleArea(VisibleArea area) : this(area.MinRow, area.MaxRow, area.MinColumn, area.MaxColumn)
        {
        }

        public int MinRow { get; set; }

        public int MaxRow { get; set; }

        public int MinColumn { get; set; }

        public int MaxColumn { get; set; }

        public bool InsideVisibleArea(int row, int column)
        {
            return row >= MinRow && row <= MaxRow && column >= MinColumn && column <= MaxColumn;
        }
    }
}
