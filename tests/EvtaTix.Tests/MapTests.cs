/*
 * Drives the region one map through its markers: it reads their labels, long-presses them for
 * game-mode hints, reports completed levels through the player, builds landmarks with gold and
 * takes an exit into region two. Labels mark locked and built states with a suffix in brackets.
 * After progress is reported, the map scene is reloaded before the new labels are checked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest
{
    /// <summary>
    /// Reads the text of the marker's _label child, so callers first wait for the marker to exist.
    /// </summary>
    private static string Label(string marker)
    {
        return Engine.Find("Markers/" + marker + "/_label").GetComponent<Text>().text;
    }

    [Fact]
    public void TheMapHoldsEveryMarkerOfTheRegionAndALongPressOnALevelShowsItsGameMode()
    {
        StartGame();
        // Markers appear over frames, so the test waits for Exit9 before reading any label.
        RunUntil(() => Engine.Find("Markers/Exit9") != null);
        Assert.Equal("1", Label("Level1"));
        Assert.Equal("Hot-Air Balloon (locked)", Label("Buildable4"));
        Assert.Equal("Venice (locked)", Label("Exit9"));

        // A long press on Level4 opens no hint popup, while one on Level1 shows its game-mode
        // text.
        Engine.Find("Markers/Level4/_forceTouchHandler").SendMessage("ForceTouchStarted");
        Assert.Null(Object.FindObjectOfType<ForceTouchPopupController>());
        Engine.Find("Markers/Level1/_forceTouchHandler").SendMessage("ForceTouchStarted");
        Text hint = Engine.Find("GameCanvas/3DTouchHintParent/ForceTouchPopupController/_hintText").GetComponent<Text>();
        Assert.Equal("Match gems to reach the goals!", hint.text);
        Engine.Find("Markers/Level1/_forceTouchHandler").SendMessage("ForceTouchEnded");
        // The popup goes away over frames, so the test waits for it instead of asserting at once.
        RunUntil(() => Object.FindObjectOfType<ForceTouchPopupController>() == null);

        // A marker disabled while its hint shows still closes the hint when the press ends.
        Engine.Find("Markers/Level1/_forceTouchHandler").SendMessage("ForceTouchStarted");
        // Disabling the handler between start and end must not stop the end message from closing
        // the hint.
        Engine.Find("Markers/Level1/_forceTouchHandler").SendMessage("SetDisabled");
        Engine.Find("Markers/Level1/_forceTouchHandler").SendMessage("ForceTouchEnded");
        RunUntil(() => Object.FindObjectOfType<ForceTouchPopupController>() == null);
    }

    [Fact]
    public void AnExitWhoseDependencyIsMetTakesThePlayerToItsRegion()
    {
        StartGame();
        PlayerPersistenceManager player = PlayerPersistenceManager.Instance;
        RunUntil(() => Engine.Find("Markers/Exit9") != null);
        // A click on the still locked exit leaves the player in region 1.
        EventSystem.SimulateClick(Engine.Find("Markers/Exit9"));
        Engine.Frame();
        Assert.Equal(1, player.CurrentRegion.DataId);
        // One at a time: each answer carries the whole inventory, and answers may come in any order.
        for (int level = 101; level <= 106; level++)
        {
            player.ReportLevelCompleted(level, 1);
            // Gold must reach 30 plus 2 for each level so far: 32 after level 101, 36 after 103
            // and 42 after 106.
            RunUntil(() => EvtaTix.Store.GameStoreData.Instance.GetItemBalance("GOLD") == 30 + 2 * (level - 100));
        }

        // Unlocked landmarks are built with gold (15 and 25) on the server.
        GameSceneManager.Instance.LoadCurrentMapScene();
        // The reloaded map must show the landmark without its locked suffix before it can be
        // bought.
        RunUntil(() => Engine.Find("Markers/Buildable4") != null && Label("Buildable4") == "Hot-Air Balloon");
        Assert.True(EventSystem.SimulateClick(Engine.Find("Markers/Buildable4")));
        // BuildableBuilt is also awaited, so the next click does not land while the first build is
        // still running.
        RunUntil(() => Label("Buildable4") == "Hot-Air Balloon (built)" && MapController.Instance.BuildableBuilt);
        Assert.True(EventSystem.SimulateClick(Engine.Find("Markers/Buildable8")));
        RunUntil(() => Label("Buildable8") == "Lighthouse (built)");
        // 42 gold less 15 and 25 for the two landmarks leaves 2.
        Assert.Equal(2, EvtaTix.Store.GameStoreData.Instance.GetItemBalance("GOLD"));
        // The exit that the lighthouse unlocks says so on this visit.
        Assert.Equal("Venice", Label("Exit9"));

        // A built landmark shows its photo and fun fact.
        Assert.Equal("Lighthouse (built)", Label("Buildable8"));
        // A second click on a built landmark opens the owned-landmark popup instead of building.
        Assert.True(EventSystem.SimulateClick(Engine.Find("Markers/Buildable8")));
        Assert.Equal("Lighthouse", Engine.Find("GameCanvas/OwnedBuildablePopupController/_titleText").GetComponent<Text>().text);
        Assert.Equal("Lighthouse lamps were once fuelled with whale oil.",
            Engine.Find("GameCanvas/OwnedBuildablePopupController/_widgetRoot/FunFactWidget/_funFactText").GetComponent<Text>().text);

        Assert.True(EventSystem.SimulateClick(Engine.Find("Markers/Exit9")));
        // Waits for both the region two scene and its first marker, Level7, before checking the
        // region.
        RunUntil(() => SceneManager.GetActiveScene().name == "Map_R2" && Engine.Find("Markers/Level7") != null);
        Assert.Equal(2, player.CurrentRegion.DataId);
        Assert.Equal("7", Label("Level7"));
    }
}
