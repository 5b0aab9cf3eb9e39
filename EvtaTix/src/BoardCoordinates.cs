using UnityEngine;

/// <summary>
/// Coordinates used to refer to a position on a RC board.
/// Top left coordinates are 0, 0.
/// </summary>
[System.Serializable]
public struct BoardCoordinates
{
    public int row;
    public int column;

    /// <summary>
    /// Row counts down from the top and column from the left.
    /// </summary>
    public BoardCoordinates(int r, int c)
    {
        row = r;
        column = c;
    }

    public BoardCoordinates(BoardCoordinates coordinate) : this(coordinate.row, coordinate.column)
    {
    }   
}
