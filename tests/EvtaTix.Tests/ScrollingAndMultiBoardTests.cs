using System.Collections.Generic;
using System.Linq;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ScrollingAndMultiBoardTests : GameTest
{
    private const string Indicator = "BoardManager/_boardHUD/_scrollIndicator/_layout/";

    [Fact]
    public void AScrollingLevelScrollsToItsNextObjectivesOnceTheFirstAreMetAndPlaysToItsWin()
    {
        var rows = new List<int>();
        Events.Instance.AddListener<BoardStateEvent>(e =>
        {
            if (e.Event == BoardStateEvent.StateEvent.STATE_CHANGED && e.CurrentStateType == typeof(Matchable)) rows.Add(BoardManager.Instance.CurrentBoard.CurrentVisibleArea.MinRow);
        });
        BoardManager manager = StartLevel(201);
        Assert.Equal(new[] { 0, 8 }, new[] { manager.CurrentBoard.CurrentVisibleArea.MinRow, manager.CurrentBoard.CurrentVisibleArea.MaxRow });
        Vector3 start = GameObject.Find("Board").transform.position;

        PlayLevelTests.PlayUntil(manager, () => Object.FindObjectOfType<PostLevelWinPopupController>() != null);

        Assert.Equal(new[] { 0, 1 }, rows.Distinct());
        Assert.Equal(start.y - 1f, GameObject.Find("Board").transform.position.y, 3);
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
        Assert.Equal(new[] { 2, 1 }, indices);
        Assert.NotNull(Engine.Find(Indicator + "ScrollIndicatorComponent/On"));
        Assert.NotNull(Engine.Find(Indicator + "FinalIndicatorComponent/Off"));

        PlayLevelTests.PlayUntil(manager, () => Object.FindObjectOfType<PostLevelWinPopupController>() != null);

        Assert.NotSame(first, manager.CurrentBoard);
        Assert.Equal(new[] { 2, 1, 2 }, indices);
        Assert.Equal(-10f, GameObject.Find("Board").transform.position.x, 3);
        Assert.NotNull(Engine.Find(Indicator + "FinalIndicatorComponent/On"));
    }
}
