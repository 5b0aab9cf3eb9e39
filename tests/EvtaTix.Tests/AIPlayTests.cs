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
    [Fact]
    public void InTheEditorWithAIOnALevelPlaysToItsEndWithNoInput()
    {
        StartGame();
        var editor = new GameObject("LevelEditor");
        Object.DontDestroyOnLoad(editor);
        SingleLevelProfile level = editor.AddComponent<LevelManager>().GetLevelProfile(105, 1);
        editor.AddComponent<LevelTestManager>().ShouldUseAI = true;
        LevelEditorManager.IsEditMode = true;
        LevelStatEvent.EventType? end = null;
        Events.Instance.AddListener<LevelStatEvent>(e => end = e.Type == LevelStatEvent.EventType.Start ? end : e.Type);

        SceneManager.LoadScene("BoardScene");
        RunUntil(() => end != null, 60);

        BoardSessionManager session = BoardManager.Instance.CurrentSession;
        // The AI's moves were counted off the level's, until the objectives were met or no move was left.
        Assert.InRange(session.MovesMade, 1, level.Moves);
        Assert.True(session.IsLevelSucceed || session.Moves == 0);
    }
}
