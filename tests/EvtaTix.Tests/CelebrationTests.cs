/*
 * Plays levels until a celebration word animates, then checks its text and placement, how its
 * letters are moved, and its offset as the screen turns. It also checks the word's removal when
 * the system is re-enabled and the HUD count after a combo clears several tickets. Word returns
 * the system's current word, or null when none is shown.
 */
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.StandIn;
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

        // Plays moves until a word is shown and animating.
        PlayLevelTests.PlayUntil(manager, () => Word() != null && Word().IsAnimating);

        Assert.Equal("Ticket!", Word().ThisOutline.text);
        // The word shows through the outline text; the plain text's renderer stays off.
        Assert.False(Word().ThisText.renderer.enabled);
        Assert.Equal(Vector3.zero, Word().transform.position);
        Assert.NotNull(GameObject.Find("MatchFeedback_Ticket"));
        // The feedback object stays until the ticket is counted, and by then no word animates.
        RunUntil(() => GameObject.Find("MatchFeedback_Ticket") == null && manager.IsHUDUpdated());
        Assert.True(Word() == null || !Word().IsAnimating);
    }

    [Fact]
    public void AWordWithASpaceMovesEachLetterByItsOwnAnimatorAndTurnsWithTheDevice()
    {
        BoardManager manager = StartLevel(102);
        // The ticket word's data is edited before play, so the next ticket shows the new word and
        // offsets.
        CelebrationData ticket = CelebrationTextSystem.Instance.Data["TravelBlast"][(int)GameFeedbackTextOptions.MatchFeedback_Ticket];
        ticket.Word = "Nice job!";
        ticket.MasterOffsetY = 1f;
        ticket.MasterOffsetYLandscape = 2f;

        PlayLevelTests.PlayUntil(manager, () => Word() != null && Word().IsAnimating);
        // One more frame lets the letter animators move the mesh.
        Engine.Frame();

        // The letter after the space is moved by the animator placed on it.
        TMPro.TMP_CharacterInfo j = Word().ThisOutline.textInfo.characterInfo[5];
        // In "Nice job!" index 5 is the j; its vertex less its bottom-left is how far it moved.
        Vector3 moved = Word().ThisOutline.textInfo.meshInfo[0].vertices[j.vertexIndex] - j.bottomLeft;
        Assert.True(Engine.Find("CelebrationTextSystem/_holder/Animator_j").transform.position == moved);
        // 1920 by 1080 is landscape and takes the offset 2; 1080 by 1920 takes 1.
        Engine.SetScreenSize(1920, 1080);
        Engine.Frame();
        Assert.Equal(2f, Word().OffsetTransform.localPosition.y);
        Engine.SetScreenSize(1080, 1920);
        Engine.Frame();
        Assert.Equal(1f, Word().OffsetTransform.localPosition.y);

        // Enabled again, the system starts from no word: the shown one goes.
        CelebrationWord shown = Word();
        CelebrationTextSystem.Instance.enabled = false;
        CelebrationTextSystem.Instance.enabled = true;
        // The == comparison makes a destroyed word compare equal to null.
        Assert.True(shown == null);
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

        // Swapping the two striped pieces sets off their row and column combo.
        PlayLevelTests.Drag(board.GetPiece(3, 2), board.GetPiece(3, 3));
        RunUntil(() => manager.IsBoardInState<Matchable>() || manager.IsBoardInState<Success>());
        RunUntil(() => manager.IsHUDUpdated());

        // Five of the nine jellies go; the tile counts down to the four left.
        Assert.Equal(4, manager.CurrentSession.TotalTargets["JELLY_BLOCKER"]);
        Assert.Equal("4", GameObject.Find("BoardManager/_boardHUD/_objectives/ObjectiveItemComponent/_countText").GetComponent<UnityEngine.UI.Text>().text);
    }
}
