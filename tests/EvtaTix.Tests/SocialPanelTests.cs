/*
 * Opens the map HUD's social panel by message and checks its tabs and scrapbook. The first test
 * clicks each tab and expects MapHUDEvent to report Quests, from OpenPanel, then each clicked tab
 * in order, and ClosePanel to remove the tabs. The second fills the player's inventory, reads the
 * region header and the completion bar, and follows polaroids to a landmark on the current map and
 * on another region's map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class SocialPanelTests : GameTest
{
    private const string Tabs = "MapHUD/SocialPanel/_tabs";
    /// <summary>
    /// Scrapbook is built from Tabs, so moving the panel means changing only Tabs.
    /// </summary>
    private const string Scrapbook = Tabs + "/Scrapbook/InventoryPanelWidget/TrophyTab";

    private static string Text(string path)
    {
        return Engine.Find(path).GetComponent<Text>().text;
    }

    [Fact]
    public void TheHudOpensThePanelAndEachTabClickRaisesItsTab()
    {
        StartGame();
        var selected = new List<SocialPanelController.SocialPanelTabs>();
        Events.Instance.AddListener<MapHUDEvent>(e => selected.Add(e.TabSelected));

        Engine.Find("MapHUD/SocialPanel").SendMessage("OpenPanel", "Quests");
        foreach (string tab in new[] { "Map", "Scrapbook", "Club", "Friends" })
        {
            Assert.True(EventSystem.SimulateClick(Engine.Find(Tabs + "/Container/" + tab)));
        }

        Assert.Equal(new[] { SocialPanelController.SocialPanelTabs.Quests, SocialPanelController.SocialPanelTabs.Map,
            SocialPanelController.SocialPanelTabs.Scrapbook, SocialPanelController.SocialPanelTabs.Club,
            SocialPanelController.SocialPanelTabs.Friends }, selected);
        Engine.Find("MapHUD/SocialPanel").SendMessage("ClosePanel");
        Assert.Null(Engine.Find(Tabs));
    }

    [Fact]
    public void TheScrapbookShowsTheRegionAndAPolaroidTakesThePlayerToItsLandmark()
    {
        StartGame();
        PlayerPersistenceManager player = PlayerPersistenceManager.Instance;
        player.ReportLevelCompleted(101, 1);
        // Inventory is set straight from JSON; the BALLOON_COMPLETE sprite below shows the owned
        // balloon drawn as built.
        player.ParsePlayerInventory("{\"inventory\":{\"BALLOON\":1,\"GONDOLA\":1}}");
        Engine.Find("MapHUD/SocialPanel").SendMessage("OpenPanel", "Scrapbook");
        // One frame lets the panel lay out its page before it is read.
        Engine.Frame();

        Assert.Equal("Paris", Text(Tabs + "/Scrapbook/InventoryPanelWidget/_header"));
        Assert.Equal("Tour Paris by car: win every level on easy", Text(Scrapbook + "/EasyText"));
        Assert.Equal("16%", Text(Scrapbook + "/EasyBar/TextComponent"));
        Assert.Equal("BALLOON_COMPLETE", Engine.Find(Scrapbook + "/Photo1/Image").GetComponent<Image>().sprite.name);

        // A landmark of this map: the camera goes to it, and the popup and the panel close.
        Engine.Find(Scrapbook).SendMessage("OnClick", Engine.Find(Scrapbook + "/Photo1"));
        Assert.Equal("Hot-Air Balloon", Text("GameCanvas/PolaroidPopupController/_buildableName"));
        Engine.Find("GameCanvas/PolaroidPopupController").SendMessage("OnClick");
        Vector3 marker = Engine.Find("Markers/Buildable4").transform.position;
        // Vector2.Distance drops z, so only the camera's x and y must be within 0.01 of the
        // marker, and the popup must be gone as well.
        RunUntil(() => Vector2.Distance(Camera.main.transform.position, marker) < 0.01f && Engine.Find("GameCanvas/PolaroidPopupController") == null);
        Assert.Null(Engine.Find(Tabs));

        // A landmark of Venice, on the next page: its map opens on it, and the popup closes.
        Engine.Find("MapHUD/SocialPanel").SendMessage("OpenPanel", "Scrapbook");
        Engine.Frame();
        // GoToPreviousPage followed by RaisePageUpEvent turns to the Venice page; the header check
        // confirms it before the photo is clicked.
        Engine.Find(Scrapbook).SendMessage("GoToPreviousPage");
        Engine.Find(Scrapbook).SendMessage("RaisePageUpEvent");
        Assert.Equal("Venice", Text(Tabs + "/Scrapbook/InventoryPanelWidget/_header"));
        Engine.Find(Scrapbook).SendMessage("OnClick", Engine.Find(Scrapbook + "/Photo1"));
        Engine.Find("GameCanvas/PolaroidPopupController").SendMessage("OnClick");
        // A landmark of another region loads Map_R2 first; the camera then moves to Buildable2 on
        // that map.
        RunUntil(() => SceneManager.GetActiveScene().name == "Map_R2" && MapController.Exists && Engine.Find("GameCanvas/PolaroidPopupController") == null);
        marker = Engine.Find("Markers/Buildable2").transform.position;
        RunUntil(() => Vector2.Distance(Camera.main.transform.position, marker) < 0.01f);
    }
}
