/*
 * Drives the level editor scene as a user would. Helpers find objects under the LevelEditor root,
 * simulate clicks and typing, pick toolbar options and read each grid cell's label, which lists
 * the pieces in that cell. Tests create or import a level, edit it through the editor's panels and
 * dialogs, then check both the grid and the level profile held by LevelManager. Some tests
 * play-test the level on a BoardManager and come back. Console output is captured to check the
 * editor's error messages. Many helpers advance a frame before reading, because toolbars and lists
 * update on the next frame.
 */
using System.IO;
using System.Linq;
using EvtaTix.LevelEditor;
using EvtaTix.Match.Core;
using EvtaTix.Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class LevelEditorTests : GameTest
{
    private static GameObject Find(string path)
    {
        // Every path given to the helpers is relative to the LevelEditor root object.
        return Engine.Find("LevelEditor/" + path);
    }

    private static T Panel<T>(string path) where T : Component
    {
        return Find(path).GetComponent<T>();
    }

    private static void Click(string path)
    {
        // The test fails if SimulateClick returns false.
        Assert.True(EventSystem.SimulateClick(Find(path)));
    }

    private static void Type(string path, string text)
    {
        Assert.True(EventSystem.SimulateType(Find(path), text));
    }

    private static void SetDropdown(string path, string option)
    {
        Dropdown dropdown = Panel<Dropdown>(path);
        // The option is chosen by its position in the dropdown's option list, matched on exact
        // text.
        dropdown.value = dropdown.options.FindIndex(o => o.text == option);
    }

    /// <summary>A click on the toolbar's option, which the toolbar reports on its next frame.</summary>
    private static void Pick(string toolbar, string option)
    {
        // The toggle is the first ToggleButton under the toolbar whose Option equals the name
        // given, and First throws if there is none.
        Assert.True(EventSystem.SimulateClick(Find("MainEditor/" + toolbar).GetComponentsInChildren<ToggleButton>().First(b => b.Option == option).gameObject));
        Engine.Frame();
    }

    private static string Cell(int row, int col)
    {
        // Each grid cell is an object named Slot{row}_{col}. Its label lists the cell's pieces,
        // for example "NoColorGem, Spawner".
        return Find("MainEditor/Board/Slot" + row + "_" + col + "/_label").GetComponent<Text>().text;
    }

    private static SingleLevelProfile Level
    {
        get { return LevelManager.Instance.CurrentLevelInfo; }
    }

    private static string Captured(System.Action action)
    {
        // The frame runs inside the capture, so messages logged on the frame after the action are
        // included.
        return CaptureConsole(() => { action(); Engine.Frame(); });
    }

    private static void NewLevel(string region, string level)
    {
        // The editor opens on its startup menu. The region and level ids are typed there, and
        // NewLevel builds the MainEditor on the next frame.
        SceneManager.LoadScene(Scenes.Editor);
        Engine.Frame();
        Type("StartupMenu/_regionID", region);
        Type("StartupMenu/_levelID", level);
        Panel<StartupMenuController>("StartupMenu").NewLevel();
        Engine.Frame();
    }

    private static void OpenDialog(DialogOption dialog)
    {
        // The editor's OpenDialog takes the dialog as an int index.
        LevelEditorManager.Instance.OpenDialog((int)dialog);
    }

    [Fact]
    public void ANewLevelIsEditedOnTheGridPlayTestedAndQuitBackToTheEditor()
    {
        NewLevel("1", "7");
        // Region 1 and level 7 give level id 107.
        Assert.Equal(107, Level.LevelID);
        // A new level's cell (8,0) starts with a colourless gem and a spawner.
        Assert.Equal("NoColorGem, Spawner", Cell(8, 0));

        Pick("Tools", "Gem");
        Pick("PieceOptions", "Red");
        // Each placement first picks a tool and option, then clicks the cell. The Slot tool on an
        // existing slot turns it into a hole.
        Click("MainEditor/Board/Slot4_4");
        Pick("Tools", "Slot");
        Click("MainEditor/Board/Slot0_0");
        Pick("Tools", "MLayeredBehindBoardBlocker");
        // The layer count typed here is shown after the blocker's name in the cell label.
        Type("MainEditor/PieceOptions/Inputs/Layers", "2");
        Click("MainEditor/Board/Slot1_1");
        Assert.Equal("RedGem", Cell(4, 4));
        Assert.Equal("Hole", Cell(0, 0));
        Assert.Equal("NoColorGem, MLayeredBehindBoardBlocker 2", Cell(1, 1));

        LevelEditorManager.Instance.PlayTest();
        RunUntil(() => BoardManager.Exists && BoardManager.Instance.IsBoardInState<Matchable>());
        // While a play-test runs, the MainEditor is gone, and the hole at (0,0) has no slot on the
        // board.
        Assert.Null(Find("MainEditor"));
        Assert.Equal(107, BoardManager.Instance.CurrentSession.LevelId);
        Assert.Null(BoardManager.Instance.CurrentBoard.GetSlot(0, 0));
        Assert.NotNull(BoardManager.Instance.CurrentBoard.GetSlot(0, 1));

        // Quitting the board returns to the editor with the edits still in the grid.
        BoardManager.Instance.QuitBoard();
        Engine.Frame();
        Assert.False(BoardManager.Exists);
        Assert.Equal("RedGem", Cell(4, 4));
    }

    [Fact]
    public void APlayTestsPauseButtonTurnsSoundOnSoThatAMetObjectivePlaysTheGoalSoundAndOffAgain()
    {
        NewLevel("1", "7");
        var objectives = Level.LevelBoards[0].BoardObjectives.Objectives;
        // The first objective's target is set to 1, so a goal can be met quickly.
        objectives[objectives.Keys.First()] = 1;
        LevelEditorManager.Instance.PlayTest();
        RunUntil(() => BoardManager.Exists && BoardManager.Instance.IsBoardInState<Matchable>());
        Assert.True(AudioListener.pause); // the editor starts with sound off

        // Each press of the pause button toggles sound: the first press turns it on.
        Engine.Find("BoardManager/_boardHUD").SendMessage("OnPauseBtnClicked");
        Assert.False(AudioListener.pause);
        // Play continues until the goal sound is playing.
        PlayLevelTests.PlayUntil(BoardManager.Instance, () => PlayLevelTests.Playing("GOAL_ACHIEVED"));

        // A second press turns sound off again and stops the goal sound.
        Engine.Find("BoardManager/_boardHUD").SendMessage("OnPauseBtnClicked");
        Assert.True(AudioListener.pause);
        Assert.False(PlayLevelTests.Playing("GOAL_ACHIEVED"));
    }

    [Fact]
    public void ANewLevelNeedsDigitsAndALevelFileMustHoldALevel()
    {
        SceneManager.LoadScene(Scenes.Editor);
        Engine.Frame();
        Type("StartupMenu/_regionID", "1");
        // "x" is not a number, so NewLevel only logs a parse error. No levels are loaded and no
        // MainEditor opens.
        Type("StartupMenu/_levelID", "x");
        Assert.Contains("Cannot parse region and level ID", Captured(Panel<StartupMenuController>("StartupMenu").NewLevel));
        Assert.Null(LevelManager.Instance.AllLevelInfos);
        Assert.Null(Find("MainEditor"));

        Directory.CreateDirectory(Path.Combine(DataPath, "Levels"));
        // A file holding "{}" has no level in it. Importing lists it, and clicking the entry logs
        // a parse exception and closes the browser without opening the editor.
        File.WriteAllText(Path.Combine(DataPath, "Levels", "empty.json"), "{}");
        Panel<StartupMenuController>("StartupMenu").ImportLevel();
        Engine.Frame();
        Assert.Contains("Exception when parsing level files", Captured(Find("FileBrowser/Browser/Files/TableEntry(Clone)").GetComponent<TableEntry>().OnClick));
        Assert.Null(Find("MainEditor"));
        Assert.False(FileBrowserController.Instance.IsBrowserOpen);
    }

    [Fact]
    public void AnImportedLevelFileShowsItsBoardAndItsClearBehindTarget()
    {
        SceneManager.LoadScene(Scenes.Editor);
        Engine.Frame();
        Directory.CreateDirectory(Path.Combine(DataPath, "Levels"));
        // Two level files are copied, and the browser's second entry is expected to be 105.json.
        File.Copy(Path.Combine(Engine.ResourcesRoot, "Levels", "101.json"), Path.Combine(DataPath, "Levels", "101.json"));
        File.Copy(Path.Combine(Engine.ResourcesRoot, "Levels", "105.json"), Path.Combine(DataPath, "Levels", "105.json"));
        Panel<StartupMenuController>("StartupMenu").ImportLevel();
        Engine.Frame();
        Assert.Equal("105.json", Engine.Find("LevelEditor/FileBrowser/Browser/Files").transform.GetChild(1).GetComponentInChildren<Text>().text);

        Engine.Find("LevelEditor/FileBrowser/Browser/Files").transform.GetChild(1).GetComponent<TableEntry>().OnClick();
        Engine.Frame();
        Assert.Equal(105, Level.LevelID);
        // The imported level's grid has 49 cells.
        Assert.Equal(49, Find("MainEditor/Board").transform.childCount);
        Assert.Equal("NoColorGem, MLayeredBehindBoardBlocker 1", Cell(3, 3));

        OpenDialog(DialogOption.ClearBehindboardSetting);
        // With the target input at 0, CountAllLayers sets the JELLY_BLOCKER objective to the
        // number of non-null behind-board pieces. Cast flattens the two-dimensional array for
        // counting.
        Type("MainEditor/Dialogs/ClearBehindBoard/_targetInput", "0");
        Panel<ClearBehindBoardSetting>("MainEditor/Dialogs/ClearBehindBoard").CountAllLayers();
        Assert.Equal(Level.LevelBoards[0].BehindBoardPieces.Cast<BehindBoardPieceInfo>().Count(p => p != null), Level.LevelBoards[0].BoardObjectives.Objectives["JELLY_BLOCKER"]);
    }

    /// <summary>
    /// The editor plays the level it holds: the end popups of a play-test neither need a region
    /// nor read the level's file, and their retry and next play it again.
    /// </summary>
    [Fact]
    public void APlayTestEndsInTheLevelsPopupsWhoseRetryAndNextPlayTheEditedLevelAgain()
    {
        NewLevel("1", "5");
        // One move, with the AI playing, ends the play-test in the lose popup.
        Level.Moves = 1;
        LevelTestManager.Instance.ShouldUseAI = true;
        LevelEditorManager.Instance.PlayTest();
        // An edited level has no region to read.
        Assert.DoesNotContain("RegionData", CaptureConsole(() => RunUntil(() => Object.FindObjectOfType<PostLevelLosePopupController>() != null)));
        // Retry replays the same profile object, which still serves as the level for difficulty 1
        // with its one move.
        Object.FindObjectOfType<PostLevelLosePopupController>().OnRetry();
        RunUntil(() => Object.FindObjectOfType<PostLevelLosePopupController>() == null && BoardManager.Instance.IsBoardInState<Matchable>());
        Assert.Same(Level, LevelManager.Instance.AllLevelInfos.GetLevelByDifficulty(1));
        Assert.Equal(105, Level.LevelID);
        Assert.Equal(1, BoardManager.Instance.CurrentSession.Moves);

        // Three moves and a JELLY_BLOCKER target of 0 make the restarted board end in the win
        // popup. Next then plays the edited level again with its three moves.
        Level.Moves = 3;
        Level.LevelBoards[0].BoardObjectives.Objectives = new System.Collections.Generic.Dictionary<string, int> { { "JELLY_BLOCKER", 0 } };
        BoardManager.Instance.RestartBoard();
        RunUntil(() => Object.FindObjectOfType<PostLevelWinPopupController>() != null);
        Object.FindObjectOfType<PostLevelWinPopupController>().OnNext();
        RunUntil(() => Object.FindObjectOfType<PostLevelWinPopupController>() == null && BoardManager.Instance.IsBoardInState<Matchable>());
        Assert.Equal(3, BoardManager.Instance.CurrentSession.Moves);
    }

    private static int CellCount()
    {
        // A frame passes first so the grid is rebuilt before its cells are counted.
        Engine.Frame();
        return Find("MainEditor/Board").transform.childCount;
    }

    [Fact]
    public void BoardsAreSizedAddedAndDeletedAndTheGridShowsTheBoardLeft()
    {
        NewLevel("2", "1");
        OpenDialog(DialogOption.GenericSetting);
        const string single = "MainEditor/Dialogs/Generic/SingleBoard/";
        Type(single + "_rowInput", "15");
        Type(single + "_colInput", "3");
        // A 15 by 3 single board shows 27 cells in the grid.
        Panel<SingleBoardSettingController>(single).ApplyRowColumn();
        Assert.Equal(27, CellCount());

        SetDropdown("MainEditor/Dialogs/Generic/BoardType", "MultipleBoards");
        // Switching to multiple boards removes the single-board settings panel.
        LevelEditorManager.Instance.ChangeBoardType();
        const string multiple = "MainEditor/Dialogs/Generic/MultipleBoards/";
        Assert.Null(Find(single));
        var boards = Panel<MultipleBoardSettingController>(multiple);
        boards.AddNewBoard();
        // After a board is added, option "1" selects it before it is sized 5 by 6, which shows 30
        // cells.
        SetDropdown(multiple + "_boardIdxSelectDropdown", "1");
        boards.ChangeBoard();
        Type(multiple + "_rowInput", "5");
        Type(multiple + "_colInput", "6");
        boards.ApplySettings();
        Assert.Equal(30, CellCount());
        SetDropdown(multiple + "_nextBoardSideDropdown", "Top");
        // ChangeSide writes the chosen side to the level's NextBoardSide.
        boards.ChangeSide();
        Assert.Equal(Side.Top, Level.NextBoardSide);

        // The grid then shows the first board, the one left, and edits go to it.
        boards.DeleteCurrentBoard();
        Assert.Equal(27, CellCount());
        // The remaining board's column count of 3 is shown again in the input.
        Assert.Equal("3", Panel<InputField>(multiple + "_colInput").text);
        Pick("Tools", "Slot");
        Click("MainEditor/Board/Slot2_2");
        // The Slot tool on (2,2) edits the only board left, leaving a null slot there.
        Assert.Null(Assert.Single(Level.LevelBoards).Slots[2, 2]);
    }

    [Fact]
    public void AScrollingBoardIsWiderOrTallerThanNineAndItsNodesCarryTheClearBehindTarget()
    {
        NewLevel("2", "2");
        OpenDialog(DialogOption.GenericSetting);
        SetDropdown("MainEditor/Dialogs/Generic/BoardType", "ScrollingBoard");
        LevelEditorManager.Instance.ChangeBoardType();
        const string scrolling = "MainEditor/Dialogs/Generic/ScrollingBoard/";
        Type(scrolling + "_rowInput", "8");
        Type(scrolling + "_colInput", "9");
        // An 8 by 9 scrolling board shows 90 cells.
        Panel<ScrollingBoardSettingController>(scrolling).ApplySettings();
        Assert.Equal(90, CellCount());
        Type(scrolling + "_anchorRowInput", "1");
        Type(scrolling + "_anchorColInput", "0");
        // Anchor row 1 sets the level's MinVisibleRow to 1.
        Panel<ScrollingBoardSettingController>(scrolling).OnAnchorRowColInput();
        Assert.Equal(1, Level.MinVisibleRow);

        // The target set for a scrolling board is the next node's, not the board's.
        OpenDialog(DialogOption.ClearBehindboardSetting);
        Type("MainEditor/Dialogs/ClearBehindBoard/_targetInput", "4");
        // A target of 4 is not written into the board's own objectives.
        Panel<ClearBehindBoardSetting>("MainEditor/Dialogs/ClearBehindBoard").OnInputEnd();
        Assert.False(Level.LevelBoards[0].BoardObjectives.Objectives.ContainsKey("JELLY_BLOCKER"));
        OpenDialog(DialogOption.ObjectiveScrollingSetting);
        const string nodes = "MainEditor/Dialogs/ObjectiveScrolling/";
        // The first node is Top with 2 moves. Turning on the end toggle makes the second node an
        // End node.
        SetDropdown(nodes + "_directionDropdown", "Top");
        Type(nodes + "_moveCountInput", "2");
        Panel<ObjectiveScrollingSetting>(nodes).AddNode();
        Click(nodes + "_endNodeToggle");
        Panel<ObjectiveScrollingSetting>(nodes).OnToggle();
        Panel<ObjectiveScrollingSetting>(nodes).AddNode();
        Engine.Frame();
        Assert.Equal(new[] { "Top : 2", "End" }, Find(nodes + "_scrollingPath").GetComponentsInChildren<Text>().Select(t => t.text));
        // Every node of the path carries the target of 4 entered earlier.
        Assert.All(Level.ScrollingPath.ObjectivePaths, node => Assert.Equal(4, node.Objective.Objectives["JELLY_BLOCKER"]));

        // Another scrolling type starts a new path.
        OpenDialog(DialogOption.GenericSetting);
        SetDropdown(scrolling + "_scrollingTypeDropdown", "CollectibleFollowing");
        Panel<ScrollingBoardSettingController>(scrolling).OnSwitchScrollingType();
        // The path and the current objectives are both emptied.
        Assert.Empty(Level.ScrollingPath.ObjectivePaths);
        Assert.Empty(LevelEditorManager.Instance.CurrentObjectives.Objectives);
    }

    private static string[] Texts(string path)
    {
        Engine.Frame();
        return Find(path).GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    }

    [Fact]
    public void TheSpawnTableAndQueueTakeThePieceOfTheToolbar()
    {
        NewLevel("1", "8");
        Pick("Tools", "Collectible");
        // 12.5 percent is added for the picked Collectible. "x" then only logs a parse error, and
        // the table keeps its single row.
        Type("MainEditor/SpawnPercentage", "12.5");
        Panel<SpawnTableSetting>("MainEditor/SpawnTable").AddtoTable();
        Type("MainEditor/SpawnPercentage", "x");
        Assert.Contains("Cannot parse percentage", Captured(Panel<SpawnTableSetting>("MainEditor/SpawnTable").AddtoTable));

        var queue = Panel<SpawneQueueScrollViewController>("MainEditor/SpawnQueue");
        // A movable three-layer blocker shows as "3M", and a blue gem as "Gem". Adding the Spawner
        // queues nothing, so two entries are listed.
        Pick("Tools", "MultiLayeredBlocker");
        Type("MainEditor/PieceOptions/Inputs/Layers", "3");
        Click("MainEditor/PieceOptions/Inputs/Movable");
        queue.AddToQueue();
        Pick("Tools", "Gem");
        Pick("PieceOptions", "Blue");
        queue.AddToQueue();
        Pick("Tools", "Spawner");
        queue.AddToQueue();
        Assert.Equal(new[] { "Collectible", "12.5%" }, Texts("MainEditor/SpawnTable"));
        Assert.Equal(new[] { "3M", "", "Gem", "" }, Texts("MainEditor/SpawnQueue"));

        // Clicking the first queue entry removes it, leaving only the blue gem in the board's
        // spawn queue.
        Find("MainEditor/SpawnQueue").transform.GetChild(0).GetComponent<QueueButton>().OnClick();
        BoardProfile board = Level.LevelBoards[0];
        Assert.Equal(BoardPieceColor.Blue, Assert.Single(board.SpawnQueue).Color);
        Assert.Equal(12.5f, Assert.Single(board.PresetPieceSpawnPercentage).Value);
        Assert.Equal(new[] { "Gem", "" }, Texts("MainEditor/SpawnQueue"));
    }

    private static TableEntry Row(string table, string label)
    {
        Engine.Frame();
        // The row returned is the first TableEntry whose first Text equals the label.
        return Find(table).GetComponentsInChildren<TableEntry>().First(e => e.GetComponentInChildren<Text>().text == label);
    }

    [Fact]
    public void ALevelAllowsAtMostFiveBoostersAndTheBoardVariationsAdded()
    {
        NewLevel("1", "6");
        OpenDialog(DialogOption.LevelBoostersSetting);
        const string boosters = "MainEditor/Dialogs/LevelBoosters/";
        // A new level starts with these five boosters.
        Assert.Equal(new[] { "SINGLE_BREAKER", "ROW_BREAKER", "COLUMN_BREAKER", "PLUS_BREAKER", "FREE_SWAP" }, Texts(boosters + "_table"));
        foreach (string booster in new[] { "ROW_BREAKER", "FREE_SWAP" })
        {
            // Clicking a row removes its booster, leaving three.
            Row(boosters + "_table", booster).OnClick();
        }
        // SINGLE_BREAKER is already listed and is not added twice. FREE_SWAP and COLOR_BREAKER
        // bring the count to five, and ROW_BREAKER is then refused because five is the limit.
        foreach (string booster in new[] { "SINGLE_BREAKER", "FREE_SWAP", "COLOR_BREAKER", "ROW_BREAKER" })
        {
            SetDropdown(boosters + "_boosterDropdown", booster);
            Panel<LevelBoosterSetting>(boosters).AddBoosters();
        }
        Assert.Equal(new[] { "SINGLE_BREAKER", "COLUMN_BREAKER", "PLUS_BREAKER", "FREE_SWAP", "COLOR_BREAKER" }, Texts(boosters + "_table"));
        Assert.Equal(5, LevelManager.Instance.AllLevelInfos.AllowedBoosters.Count);

        OpenDialog(DialogOption.BoardVariationSetting);
        const string variations = "MainEditor/Dialogs/BoardVariations/";
        // HARD_LEVEL is added twice but counts once: the mask 3 has two bits set, one for each
        // distinct variation.
        foreach (string variation in new[] { "HARD_LEVEL", "SPECIFIC_GRAVITY", "HARD_LEVEL" })
        {
            SetDropdown(variations + "_boardVariationDropdown", variation);
            Panel<BoardVariationSetting>(variations).AddVariations();
        }
        Assert.Equal(3u, LevelManager.Instance.AllLevelInfos.BoardVariationBitmask);
        // Clicking the HARD_LEVEL row removes it, leaving only SPECIFIC_GRAVITY.
        Row(variations + "_table", "HARD_LEVEL").OnClick();
        Assert.Equal(new[] { "SPECIFIC_GRAVITY" }, Texts(variations + "_table"));
    }
}
