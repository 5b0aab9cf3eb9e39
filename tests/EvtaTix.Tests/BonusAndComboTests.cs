/*
 * Checks on level 101 which bonus a match shape makes, which cells a matched bonus clears, and
 * what two swapped bonus pieces, or a rainbow and a gem, clear together. Paint resets every piece
 * to a known gem pattern, and Set then places the pieces a case needs. Swap drags one piece onto
 * another and returns the cells destroyed at the board's first change into Matching. Expected
 * cells are built by Cells and compared as sets of (row, column).
 */
using System;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using Xunit;

public class BonusAndComboTests : GameTest
{
    /// <summary>Colours every piece as a plain gem of the first few colours, no three alike in a line.</summary>
    internal static BoardPieceColor Paint(Board board, int row, int column, int colors = 5)
    {
        // The colour steps by 2 along a row and by 1 down a column, modulo colors; with 5, row 0
        // reads 1, 3, 5, 2, 4, 1, 3 and (3,4) gets 1 + 11 % 5 = 2.
        foreach (BoardBaseObject piece in board.GetAllPieces())
        {
            // Bonus types are reset too, so one shape's Set calls don't carry into the next.
            piece.Info.Type = BoardPieceType.Gem;
            piece.Info.Color = (BoardPieceColor)(1 + (piece.Info.Row + 2 * piece.Info.Column) % colors);
        }
        return board.GetPiece(row, column).Info.Color;
    }

    private static void Set(Board board, int row, int column, BoardPieceType type, BoardPieceColor color)
    {
        board.GetPiece(row, column).Info.Type = type;
        board.GetPiece(row, column).Info.Color = color;
    }

    /// <summary>Drags one piece onto another; returns the cells of the pieces that the first match pass took.</summary>
    private static HashSet<(int, int)> Swap(BoardManager manager, BoardBaseObject from, BoardBaseObject to)
    {
        // The list is taken before the drag, so pieces the match removes can still be tested with
        // IsDestroyed.
        List<BoardBaseObject> pieces = manager.CurrentBoard.GetAllPieces();
        HashSet<(int, int)> hit = null;
        Events.Instance.AddListener<BoardStateEvent>(e =>
        {
            // Only the first change into Matching is kept; later passes after refills are ignored.
            if (hit != null || e.Event != BoardStateEvent.StateEvent.STATE_CHANGED || e.CurrentStateType != typeof(Matching)) return;
            hit = new HashSet<(int, int)>();
            foreach (BoardBaseObject piece in pieces) if (piece.IsDestroyed) hit.Add((piece.Info.Row, piece.Info.Column));
        });
        PlayLevelTests.Drag(from, to);
        RunUntil(() => hit != null);
        return hit;
    }

    private static HashSet<(int, int)> Cells(Func<int, int, bool> inArea)
    {
        var cells = new HashSet<(int, int)>();
        // Rows and columns 0 to 6 cover the 7 by 7 board, 49 pieces.
        for (int r = 0; r < 7; r++) for (int c = 0; c < 7; c++) if (inArea(r, c)) cells.Add((r, c));
        return cells;
    }

    [Fact]
    public void OnLevelOneSwappingTheTwoStripedPiecesPlaysTheirComboOverARowAndAColumn()
    {
        BoardManager manager = StartLevel(101);
        Board board = manager.CurrentBoard;
        Assert.Equal(BoardPieceType.HMatchFour, board.GetPiece(3, 2).Info.Type);
        Assert.Equal(BoardPieceType.VMatchFour, board.GetPiece(3, 3).Info.Type);
        int moves = manager.CurrentSession.Moves;
        ComboMatchType combo = ComboMatchType.None;
        Events.Instance.AddListener<LevelEvent>(e => combo = e.Type == LevelEvent.EventType.ComboPlayed ? e.ComboType : combo);

        HashSet<(int, int)> hit = Swap(manager, board.GetPiece(3, 2), board.GetPiece(3, 3));

        Assert.Equal(ComboMatchType.MatchFour, combo);
        Assert.Equal(moves - 1, manager.CurrentSession.Moves);
        Assert.False(board.IsTemporary);
        // A superset check: the combo may spare some cells of row 3 and column 3, but it touches
        // none outside them.
        Assert.Superset(Cells((r, c) => r == 3 || c == 3), hit);
        RunUntil(() => manager.IsBoardInState<Matchable>() || manager.IsBoardInState<Success>());
        Assert.Equal(49, board.GetAllPieces().Count);
    }

    [Fact]
    public void AMatchOfFourAnLOrTAndFiveOrSixMakeTheBonusThatTheSolverNames()
    {
        Board board = StartLevel(101).CurrentBoard;
        var shapes = new (string cells, int row, int column, BoardPieceType? bonus)[]
        {
            ("0,0 0,1 0,2", 0, 1, null),
            ("0,1 0,2 0,3 0,4", 0, 2, BoardPieceType.VMatchFour),
            ("1,0 2,0 3,0 4,0", 2, 0, BoardPieceType.HMatchFour),
            ("0,0 0,1 0,2 1,0 2,0", 0, 0, BoardPieceType.MatchL),
            ("0,0 0,1 0,2 1,1 2,1", 0, 1, BoardPieceType.MatchT),
            ("0,0 0,1 0,2 0,3 0,4", 0, 2, BoardPieceType.MatchFive),
            ("0,0 0,1 0,2 0,3 0,4 1,2", 0, 2, BoardPieceType.MatchSix),
        };
        foreach (var shape in shapes)
        {
            Paint(board, 0, 0);
            foreach (string cell in shape.cells.Split(' '))
            {
                // Each cell is written "row,column" with one digit each, read from characters 0
                // and 2.
                Set(board, cell[0] - '0', cell[2] - '0', BoardPieceType.Gem, BoardPieceColor.Purple);
            }

            // The solver starts from the pivot cell. All listed cells must match and the given
            // bonus must appear, with none for three in a row; a row of four is expected to give
            // VMatchFour.
            MatchInfo match = MatchSolver.GetMatches(board, board.GetPiece(shape.row, shape.column));

            Assert.Equal(shape.cells.Split(' ').Length, match.AllMatchedPieces.Count);
            Assert.Equal(shape.bonus, match.CreatedBonus == null ? null : match.CreatedBonus.BonusType);
        }
    }

    public static TheoryData<BoardPieceType, Func<int, int, bool>> Bonuses = new TheoryData<BoardPieceType, Func<int, int, bool>>
    {
        { BoardPieceType.HMatchFour, (r, c) => r == 3 },
        { BoardPieceType.VMatchFour, (r, c) => c == 3 },
        { BoardPieceType.MatchL, (r, c) => Math.Abs(r - 3) <= 1 && Math.Abs(c - 3) <= 1 },
    };

    [Theory]
    [MemberData(nameof(Bonuses))]
    public void AMatchedBonusPieceGoesOffOverItsArea(BoardPieceType type, Func<int, int, bool> area)
    {
        BoardManager manager = StartLevel(101);
        Board board = manager.CurrentBoard;
        Paint(board, 0, 0);
        // With purple at (3,3) and (3,4), dragging the purple gem at (4,5) up to (3,5) makes row
        // 3, columns 3 to 5, a match that takes the bonus with it.
        Set(board, 3, 3, type, BoardPieceColor.Purple);
        Set(board, 3, 4, BoardPieceType.Gem, BoardPieceColor.Purple);
        Set(board, 4, 5, BoardPieceType.Gem, BoardPieceColor.Purple);

        HashSet<(int, int)> hit = Swap(manager, board.GetPiece(4, 5), board.GetPiece(3, 5));

        Assert.Equal(Cells((r, c) => area(r, c) || r == 3 && c >= 3 && c <= 5), hit);
    }

    /// <summary>
    /// Areas centre on (3,4): striped with L clears three rows and three columns, L with T a 5 by 5
    /// square, and a rainbow with a gem every piece of the gem's colour. MatchSix with a gem adds a
    /// 3 by 3 square, and two rainbows clear everything.
    /// </summary>
    public static TheoryData<BoardPieceType, BoardPieceType, Func<int, int, BoardPieceColor, bool>> Combos = new TheoryData<BoardPieceType, BoardPieceType, Func<int, int, BoardPieceColor, bool>>
    {
        { BoardPieceType.HMatchFour, BoardPieceType.MatchL, (r, c, color) => Math.Abs(r - 3) <= 1 || Math.Abs(c - 4) <= 1 },
        { BoardPieceType.MatchL, BoardPieceType.MatchT, (r, c, color) => Math.Abs(r - 3) <= 2 && Math.Abs(c - 4) <= 2 },
        { BoardPieceType.MatchFive, BoardPieceType.Gem, (r, c, color) => color == BoardPieceColor.Red || r == 3 && c == 4 },
        { BoardPieceType.MatchSix, BoardPieceType.Gem, (r, c, color) => color == BoardPieceColor.Red || Math.Abs(r - 3) <= 1 && Math.Abs(c - 4) <= 1 },
        { BoardPieceType.MatchFive, BoardPieceType.MatchSix, (r, c, color) => true },
    };

    /// <summary>The first piece is dragged from (3,3) onto the second at (3,4), a red gem when plain.</summary>
    [Theory]
    [MemberData(nameof(Combos))]
    public void TwoBonusPiecesOrARainbowAndAGemSwappedGoOffTogether(BoardPieceType first, BoardPieceType second, Func<int, int, BoardPieceColor, bool> area)
    {
        BoardManager manager = StartLevel(101);
        Board board = manager.CurrentBoard;
        Assert.Equal(BoardPieceColor.Red, Paint(board, 3, 4));
        // MatchFive and MatchSix, ordered at or after MatchFive, get the rainbow colour; the other
        // types get purple.
        Set(board, 3, 3, first, first >= BoardPieceType.MatchFive ? BoardPieceColor.Rainbow : BoardPieceColor.Purple);
        board.GetPiece(3, 4).Info.Type = second;
        var colors = new Dictionary<(int, int), BoardPieceColor>();
        // Colours are keyed by cell, then the two swapped cells' entries are exchanged to give the
        // colours after the drag. With MatchFive and a gem, the red gem moves to (3,3) and is
        // counted by its colour, while (3,4) holds the rainbow.
        foreach (BoardBaseObject piece in board.GetAllPieces()) colors[(piece.Info.Row, piece.Info.Column)] = piece.Info.Color;
        (colors[(3, 3)], colors[(3, 4)]) = (colors[(3, 4)], colors[(3, 3)]);

        HashSet<(int, int)> hit = Swap(manager, board.GetPiece(3, 3), board.GetPiece(3, 4));

        Assert.Equal(Cells((r, c) => area(r, c, colors[(r, c)])), hit);
    }
}
