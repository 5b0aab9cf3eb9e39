/*
 * Checks on a seeded level-101 board, at difficulty 1 and 2, that a three-piece clear in column 0
 * drops the pieces above it, refills the column and leaves every other column alone, and that the
 * cascade this sets off is scored on top of the first pass.
 */
using System.Collections.Generic;
using EvtaTix.Match.Core;
using Xunit;

public class GravityAndScoringTests : GameTest
{
    /// <summary>
    /// A purple gem dragged into column 0 clears its three bottom pieces; the green gem above them
    /// falls next to two green gems and makes a cascade.
    /// </summary>
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void PiecesAboveAMatchFallIntoItsPlaceTheSpawnersRefillAndACascadeScoresDouble(int difficulty)
    {
        BoardManager manager = StartLevel(101, difficulty);
        Board board = manager.CurrentBoard;
        BonusAndComboTests.Paint(board, 0, 0, 4);
        // Dragging the purple at (2,1) left lines up rows 0 to 2 of column 0, and the green at
        // (3,0) then falls beside the greens at (0,1) and (0,2).
        foreach (var (row, column) in new[] { (0, 0), (1, 0), (2, 1) }) board.GetPiece(row, column).Info.Color = BoardPieceColor.Purple;
        foreach (var (row, column) in new[] { (3, 0), (0, 1), (0, 2) }) board.GetPiece(row, column).Info.Color = BoardPieceColor.Green;
        List<BoardBaseObject> column0 = new List<BoardBaseObject>();
        for (int row = 3; row < 7; row++) column0.Add(board.GetPiece(row, 0));
        // (2,1) is left out because the drag changes the piece there.
        List<BoardBaseObject> others = board.GetAllPieces().FindAll(piece => piece.Info.Column > 0 && (piece.Info.Row, piece.Info.Column) != (2, 1));
        var passes = new List<List<MatchEvent>>();
        var scores = new List<int>();
        var settled = new List<BoardBaseObject>();
        bool othersStayed = false;
        // Each match event is filed under the latest Matching pass, so a Matching begin must come
        // first; every settle into Unstable records the score, and only the first one also
        // snapshots column 0 and checks the other pieces.
        Events.Instance.AddListener<MatchEvent>(e => passes[passes.Count - 1].Add(e));
        Events.Instance.AddListener<BoardStateEvent>(e =>
        {
            if (e.Event == BoardStateEvent.StateEvent.STATE_BEGIN && e.CurrentStateType == typeof(Matching)) passes.Add(new List<MatchEvent>());
            if (e.Event != BoardStateEvent.StateEvent.STATE_CHANGED || e.CurrentStateType != typeof(Unstable)) return;
            scores.Add(manager.CurrentSession.Score);
            if (scores.Count > 1) return;
            for (int row = 0; row < 7; row++) settled.Add(board.GetPiece(row, 0));
            othersStayed = others.TrueForAll(piece => board.GetPiece(piece.Info.Row, piece.Info.Column) == piece);
        });

        PlayLevelTests.Drag(board.GetPiece(2, 1), board.GetPiece(2, 0));
        RunUntil(() => scores.Count >= 2);

        // The four pieces above the clear now sit three rows lower, at rows 0 to 3.
        Assert.Equal(column0, settled.GetRange(0, 4));
        Assert.All(settled.GetRange(4, 3), piece => Assert.True(piece != null && !column0.Contains(piece)));
        Assert.True(othersStayed);

        // At difficulty 2 the first pass scores (3 × 25 + 75) × 2 = 300.
        Assert.Equal((3 * 25 + 75) * difficulty, scores[0]);
        Assert.Contains(passes[1], e => e.EventType.Equals(MatchEvent.Type.Match3) && e.Multipler == 2);
        int points = 0;
        foreach (MatchEvent e in passes[1]) points += MatchEvent.Scores[e.EventType] * e.Multipler;
        // The cascade's points are its own events' scores times their multipliers, scaled by
        // difficulty and added to the first pass's total.
        Assert.Equal(scores[0] + points * difficulty, scores[1]);
    }
}
