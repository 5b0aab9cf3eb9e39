/*
 * Plays a scrolling level and a multi-board level to a win and checks how the board moves between
 * stages, and builds a find-behind level from the editor's data to check hidden objects per stage.
 * Listeners record the visible area's top row each time the board returns to the Matchable state,
 * and each board index the HUD event reports. Dispose clears the editor's static edit-mode flag so
 * later tests do not start in it.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaTix.LevelEditor;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public class ScrollingAndMultiBoardTests : GameTest
{
    private const string Indicator = "BoardManager/_boardHUD/_scrollIndicator/_layout/";

    public override void Dispose()
    {
        LevelEditorManager.IsEditMode = false;
        base.Dispose();
    }

    [Fact]
    public void AScrollingLevelScrollsToItsNextObjectivesOnceTheFirstAreMetAndPlaysToItsWin()
    {
        var rows = new List<int>();
        Events.Instance.AddListener<BoardStateEvent>(e =>
        {
            // Recording the top row on every return to Matchable lets the distinct values trace
            // the scroll stages.
            if (e.Event == BoardStateEvent.StateEvent.STATE_CHANGED && e.CurrentStateType == typeof(Matchable)) rows.Add(BoardManager.Instance.CurrentBoard.CurrentVisibleArea.MinRow);
        });
        BoardManager manager = StartLevel(201);
        Assert.Equal(new[] { 0, 8 }, new[] { manager.CurrentBoard.CurrentVisibleArea.MinRow, manager.CurrentBoard.CurrentVisibleArea.MaxRow });
        Vector3 start = GameObject.Find("Board").transform.position;

        PlayLevelTests.PlayUntil(manager, () => Object.FindObjectOfType<PostLevelWinPopupController>() != null);

        // Rows 0 then 1: the visible area moved one row down, matching the board's one-unit drop
        // in y below.
        Assert.Equal(new[] { 0, 1 }, rows.Distinct());
        Assert.Equal(start.y - 1f, GameObject.Find("Board").transform.position.y, 3);
    }

    [Fact]
    public void AScrollingFindBehindLevelTrimsEachStagesHiddenObjectsToItsObjective()
    {
        // The level as the editor play-tests it, a find-behind level.
        StartGame();
        SingleLevelProfile level = AIPlayTests.EditLevel(201, false);
        level.GameType = GameMode.FindBehindBoard;
        // The grid is 10 rows by 7 columns; the loop fills columns 0 to 3 of row 0 and columns 0
        // to 5 of row 9.
        level.LevelBoards[0].HiddenObjects = new HiddenObjectInfo[10, 7];
        // The first stage (rows 0 to 8) hides just its four, the second (rows 1 to 9) six.
        for (int c = 0; c < 6; c++)
        {
            if (c < 4) level.LevelBoards[0].HiddenObjects[0, c] = new HiddenObjectInfo(0, c, 1, 1, 1);
            level.LevelBoards[0].HiddenObjects[9, c] = new HiddenObjectInfo(9, c, 1, 1, 1);
        }
        // Every stage's objective asks for four hidden objects.
        foreach (ObjectiveScrollingNode node in level.ScrollingPath.ObjectivePaths) node.Objective.Objectives = new Dictionary<string, int> { { "HIDDEN_OBJECT", 4 } };
        SceneManager.LoadScene("BoardScene");
        RunUntil(() => BoardManager.Exists && BoardManager.Instance.IsBoardInState<Matchable>(), 30);

        Board board = BoardManager.Instance.CurrentBoard;
        // 8 is row 0's four plus four of row 9's six, each stage keeping only as many as its
        // objective asks for.
        Assert.Equal(8, board.GetAllHiddenObjects(null));
        Assert.Equal(new[] { 0, 8 }, new[] { board.CurrentVisibleArea.MinRow, board.CurrentVisibleArea.MaxRow });
    }

    [Fact]
    public void AMultiBoardLevelMovesToItsNextBoardOnceTheFirstIsClearedAndPlaysToItsWin()
    {
        var indices = new List<int>();
        Events.Instance.AddListener<BoardHUDUpdateEvent>(e =>
        {
            if (e.Event == BoardHUDUpdateEvent.UpdateEvent.UPDATE_CURRENT_BOARD_IDX) indices.Add(e.CurrentBoardIndex);
        });
        BoardManager manager = StartLevel(202);
        Board first = manager.CurrentBoard;
        // On start the HUD event reports 2 and then 1; a further 2 follows the move to the second
        // board.
        Assert.Equal(new[] { 2, 1 }, indices);
        Assert.NotNull(Engine.Find(Indicator + "ScrollIndicatorComponent/On"));
        Assert.NotNull(Engine.Find(Indicator + "FinalIndicatorComponent/Off"));

        PlayLevelTests.PlayUntil(manager, () => Object.FindObjectOfType<PostLevelWinPopupController>() != null);

        Assert.NotSame(first, manager.CurrentBoard);
        Assert.Equal(new[] { 2, 1, 2 }, indices);
        // After the move the board sits at x = -10 and the final indicator turns on.
        Assert.Equal(-10f, GameObject.Find("Board").transform.position.x, 3);
        Assert.NotNull(Engine.Find(Indicator + "FinalIndicatorComponent/On"));
    }
}
