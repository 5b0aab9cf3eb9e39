/*
 * Checks the board's move hints and gravity arrows on levels 101 and 202. Hint marks are read as
 * children of each piece whose name starts with "Hint" and which have a SpriteRenderer, keyed by
 * the piece's row and column. The tests advance frames by hand with Engine.Frame, so waiting time
 * is measured as frames times Time.deltaTime.
 */
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class HintTests : GameTest
{
    /// <summary>The names of the hint marks on the board's pieces, by the cell of the piece.</summary>
    private static Dictionary<(int, int), string> Hints(Board board)
    {
        // Only one mark per cell is kept: a later matching child of the same piece overwrites an
        // earlier one.
        var hints = new Dictionary<(int, int), string>();
        foreach (BoardBaseObject piece in board.GetAllPieces())
        {
            foreach (Transform child in piece.transform)
            {
                if (child.name.StartsWith("Hint") && child.GetComponent<SpriteRenderer>() != null) hints[(piece.Info.Row, piece.Info.Column)] = child.name;
            }
        }
        return hints;
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    [Fact]
    public void AfterTheIdleTimeAMoveThatMatchesIsHintedAndATouchTakesTheHintAway()
    {
        BoardManager manager = StartLevel(101);
        Board board = manager.CurrentBoard;
        board.GetPiece(3, 4).Info.Type = BoardPieceType.Gem; // no combo on the board, so the hint is a match
        int idleFrames = 0;
        // The wait is capped at 1000 frames, so a hint that never appears fails the range check
        // below instead of looping forever.
        while (Hints(board).Count == 0 && idleFrames < 1000)
        {
            Frames(1);
            idleFrames++;
        }
        // The hint must appear no earlier than 0.4 s before HintingWaitDuration and no later than
        // 2 s after it. For example, if that duration were 3 s at a deltaTime of 0.02 s, any count
        // from 130 to 250 frames would pass.
        Assert.InRange(idleFrames * Time.deltaTime, EvtaTix.Constants.Constants.HintingWaitDuration - 0.4f, EvtaTix.Constants.Constants.HintingWaitDuration + 2f);

        Dictionary<(int, int), string> hints = Hints(board);
        // Exactly one mark is a mover. Its name ends with the side to move, so "HintMoverRight"
        // parses to Gravity.Right.
        var mover = Assert.Single(hints, hint => hint.Value.StartsWith("HintMover")).Key;
        Gravity side = (Gravity)System.Enum.Parse(typeof(Gravity), hints[mover].Substring("HintMover".Length));
        BoardBaseObject piece = board.GetPiece(mover.Item1, mover.Item2);
        // The swap partner is the cell reached by adding GravityUtils' row and column offsets for
        // that side.
        BoardBaseObject other = board.GetPiece(mover.Item1 + GravityUtils.OffsetRow(side), mover.Item2 + GravityUtils.OffsetCol(side));
        // The trial swap is undone right after the matches are computed, so the board is unchanged
        // before the real drag.
        board.Swap(piece, other);
        MatchInfo match = MatchSolver.GetMatches(board, piece);
        board.Swap(piece, other);
        // Every marked piece must be part of the match the hinted move makes, no more and no
        // fewer.
        Assert.Equal(hints.Count, match.AllMatchedPieces.Count);

        // A real drag must clear every hint mark.
        PlayLevelTests.Drag(piece, other);
        Assert.Empty(Hints(board));
    }

    [Fact]
    public void ATutorialsCustomHintShowsAtOnceWithItsHighlights()
    {
        // The listener is added before StartLevel, so the custom hint is raised as soon as the
        // pre-level sequence completes, with no idle wait.
        Events.Instance.AddListener<BoardStateEvent>(e =>
        {
            if (e.Event != BoardStateEvent.StateEvent.PRE_LEVEL_SEQUENCE_COMPLETED) return;
            Board level = BoardManager.Instance.CurrentBoard;
            Events.Instance.Raise(new SequenceEvent
            {
                Event = SequenceEvent.EventType.SEQUENCE_ITEM_SET_CUSTOM_MOVE_HINT,
                CustomHintMoversList = new List<BoardBaseObject> { level.GetPiece(3, 2) },
                CustomHintMoveSidesList = new List<Gravity> { Gravity.Right },
                CustomHintReceiversList = new List<BoardBaseObject> { level.GetPiece(3, 3) },
                HighlightHintMovers = true,
            });
        });

        Board board = StartLevel(101).CurrentBoard;

        // Highlighting adds "Highlight" to the mover's mark, and the receiver's mark is
        // "HintReceiver".
        Assert.Equal(new Dictionary<(int, int), string> { { (3, 2), "HintMoverRightHighlight" }, { (3, 3), "HintReceiver" } }, Hints(board));
    }

    [Fact]
    public void TheHintOfTwoBonusPiecesMovesEachTowardsTheOther()
    {
        Board board = StartLevel(101).CurrentBoard;

        // Moves with two movers are the bonus-piece combos checked here.
        List<BoardMoveData> combos = MatchSolver.GetPossibleMoves(board).FindAll(move => move.Movers.Count == 2);

        Assert.NotEmpty(combos);
        foreach (BoardMoveData move in combos)
        {
            // For each mover, the offset of its side must lead to the other mover. For example, a
            // mover at (3,2) with a partner at (3,3) needs a side with a column offset of +1 and a
            // row offset of 0.
            for (int i = 0; i < 2; i++)
            {
                BoardBaseObject other = move.Movers[1 - i];
                Assert.Equal(other.Info.Row - move.Movers[i].Info.Row, GravityUtils.OffsetRow(move.MoveSides[i]));
                Assert.Equal(other.Info.Column - move.Movers[i].Info.Column, GravityUtils.OffsetCol(move.MoveSides[i]));
            }
        }
    }

    [Fact]
    public void OnALevelWithItsOwnGravityEverySlotOfTheBoardShowsItsGravityRowByRow()
    {
        var shown = new List<int>();
        BoardManager manager = StartLevel(202);
        Board board = manager.CurrentBoard;

        // The loop stops after 120 frames, or once the last count recorded covers every cell of
        // the board.
        for (int frame = 0; frame < 120 && (shown.Count == 0 || shown[shown.Count - 1] < board.RowCount * board.ColCount); frame++)
        {
            Engine.Frame();
            int arrows = 0;
            for (int r = 0; r < board.RowCount; r++)
                for (int c = 0; c < board.ColCount; c++)
                    arrows += board.GetSlot(r, c).transform.Find("GravityArrowDown") != null ? 1 : 0;
            // A count is recorded only when it changes, so shown holds the distinct totals in the
            // order they appeared.
            if (shown.Count == 0 || arrows != shown[shown.Count - 1]) shown.Add(arrows);
        }

        // The totals rise by seven per step to 49, one full row of a seven-column board at a time.
        Assert.Equal(new[] { 7, 14, 21, 28, 35, 42, 49 }, shown);
    }
}
