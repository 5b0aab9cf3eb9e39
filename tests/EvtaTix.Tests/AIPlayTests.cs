using EvtaTix.LevelEditor;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AIPlayTests : GameTest
{
    public override void Dispose()
    {
        LevelEditorManager.IsEditMode = false;
        base.Dispose();
    }

    /// <summary>The editor keeps its level and its level test manager while it plays the board scene.</summary>
    internal static SingleLevelProfile EditLevel(int levelId, bool useAI)
    {
        var editor = new GameObject("LevelEditor");
        Object.DontDestroyOnLoad(editor);
        SingleLevelProfile level = editor.AddComponent<LevelManager>().GetLevelProfile(levelId, 1);
        editor.AddComponent<LevelTestManager>().ShouldUseAI = useAI;
        LevelEditorManager.IsEditMode = true;
        return level;
    }

    [Fact]
    public void InTheEditorWithAIOnALevelPlaysToItsEndWithNoInput()
    {
        StartGame();
        SingleLevelProfile level = EditLevel(105, true);
        LevelStatEvent.EventType? end = null;
        Events.Instance.AddListener<LevelStatEvent>(e => end = e.Type == LevelStatEvent.EventType.Start ? end : e.Type);

        SceneManager.LoadScene("BoardScene");
        RunUntil(() => end != null, 60);

        BoardSessionManager session = BoardManager.Instance.CurrentSession;
        // The AI's moves were counted off the level's, until the objectives were met or no move was left.
        Assert.InRange(session.MovesMade, 1, level.Moves);
        Assert.True(session.IsLevelSucceed || session.Moves == 0);
    }

    /// <summary>
    /// A find-behind board under two layers of glass but for the cell right of the hidden object
    /// at (2,2): matching over the still covered object is no objective move, so the AI takes the
    /// match of four in the top row over the match of three at the object.
    /// </summary>
    [Fact]
    public void OnAFindBehindLevelTheAIWeighsOnlyTheHiddenObjectsOwnCells()
    {
        StartGame();
        SingleLevelProfile level = EditLevel(105, true);
        RandomNumberManager.Instance.Init(true, 7, 7);
        BoardProfile board = BoardProfile.GenerateNewBoard(6, 6);
        for (int r = 0; r < 6; r++) for (int c = 0; c < 6; c++)
        {
            board.BoardPieces[r, c].Color = (BoardPieceColor)(1 + (r + 2 * c) % 5);
            if (r != 2 || c != 3) board.BehindBoardPieces[r, c] = new BehindBoardPieceInfo(r, c, BoardPieceType.MLayeredBehindBoardBlocker, 2);
        }
        foreach (var cell in new[] { (2, 0), (2, 1), (3, 2) }) board.BoardPieces[cell.Item1, cell.Item2].Color = BoardPieceColor.Yellow;
        foreach (var cell in new[] { (5, 0), (5, 1), (5, 3), (4, 2) }) board.BoardPieces[cell.Item1, cell.Item2].Color = BoardPieceColor.Red;
        board.HiddenObjects = new HiddenObjectInfo[6, 6];
        board.HiddenObjects[2, 2] = new HiddenObjectInfo(2, 2, 1, 1, 1);
        board.BoardObjectives.Objectives["HIDDEN_OBJECT"] = 1;
        level.LevelBoards[0] = board;
        level.GameType = GameMode.FindBehindBoard;

        // The AI's move is the first match of three or four; the refill's matches come after it.
        System.Enum first = null;
        Events.Instance.AddListener<MatchEvent>(e => first ??= e.EventType.Equals(MatchEvent.Type.Match3) || e.EventType.Equals(MatchEvent.Type.Match4) ? e.EventType : null);
        SceneManager.LoadScene("BoardScene");
        RunUntil(() => first != null, 30);

        Assert.Equal(MatchEvent.Type.Match4, first);
    }
}
