using EvtaTix.Match.Core;
using UnityEngine;
using Xunit;

public class CelebrationTests : GameTest
{
    private static CelebrationWord Word()
    {
        return CelebrationTextSystem.Instance.CurrentWord;
    }

    [Fact]
    public void OnLevelTwoAMatchOverATicketShowsTheTicketWordOverTheBoardUntilTheTicketIsCounted()
    {
        BoardManager manager = StartLevel(102);

        PlayLevelTests.PlayUntil(manager, () => Word() != null && Word().IsAnimating);

        Assert.Equal("Ticket!", Word().ThisOutline.text);
        Assert.False(Word().ThisText.renderer.enabled);
        Assert.Equal(Vector3.zero, Word().transform.position);
        Assert.NotNull(GameObject.Find("MatchFeedback_Ticket"));
        RunUntil(() => GameObject.Find("MatchFeedback_Ticket") == null && manager.IsHUDUpdated());
        Assert.True(Word() == null || !Word().IsAnimating);
    }

    [Fact]
    public void TicketsClearedTogetherAreEachCountedOnTheHudThoughEachWordReplacesTheLast()
    {
        BoardManager manager = StartLevel(105);
        Board board = manager.CurrentBoard;
        // The session takes its seed from the clock: a painted board and a set seed give one outcome.
        BonusAndComboTests.Paint(board, 0, 0);
        RandomNumberManager.Instance.RegenerateBoardSessionSeed(true, 7);
        board.GetPiece(3, 2).Info.Type = BoardPieceType.HMatchFour;
        board.GetPiece(3, 3).Info.Type = BoardPieceType.VMatchFour;

        PlayLevelTests.Drag(board.GetPiece(3, 2), board.GetPiece(3, 3));
        RunUntil(() => manager.IsBoardInState<Matchable>() || manager.IsBoardInState<Success>());
        RunUntil(() => manager.IsHUDUpdated());

        // Five of the nine jellies go; the tile counts down to the four left.
        Assert.Equal(4, manager.CurrentSession.TotalTargets["JELLY_BLOCKER"]);
        Assert.Equal("4", GameObject.Find("BoardManager/_boardHUD/_objectives/ObjectiveItemComponent/_countText").GetComponent<UnityEngine.UI.Text>().text);
    }
}
