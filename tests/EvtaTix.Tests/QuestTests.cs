/*
 * Drives the map HUD's quest panel with SendMessage calls and reads its cards by hierarchy path,
 * checking titles, progress counts and button texts as levels are completed. The first test clicks
 * a finished quest twice in a row and counts progression events to show it is claimed once. It
 * then checks the gold total, the card's reset state, and that a quest not yet won moves the
 * camera to its marker. The second test writes a quest expiration with a +02:00 offset into the
 * server's region data and runs under a time zone five hours behind UTC.
 */
using System;
using System.Text;
using EvtaTix.Player;
using EvtaTix.Store;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class QuestTests : GameTest
{
    private const string Panel = "MapHUD/SocialPanel/_tabs/Quests/QuestPanelWidget";

    /// <summary>
    /// Reads the Text component of the object at a full hierarchy path; a missing object makes the
    /// GetComponent call throw, so callers use it only for objects that must exist.
    /// </summary>
    private static string Text(string path)
    {
        return Engine.Find(path).GetComponent<Text>().text;
    }

    [Fact]
    public void TheQuestPanelListsTheOpenQuestsWithProgressAndAWonQuestIsClaimedOnce()
    {
        Engine.ThrowExceptions = true;
        SceneManager.LoadScene(Scenes.Startup);
        RunUntil(() => SceneManager.GetActiveScene().name == "Map_R1" && MapController.Exists);
        // Start-up gold arrives asynchronously, so the test waits for 30 before reporting levels
        // whose rewards later bring it to 36.
        RunUntil(() => GameStoreData.Instance.GetItemBalance("GOLD") == 30);
        PlayerPersistenceManager player = PlayerPersistenceManager.Instance;
        player.ReportLevelCompleted(101, 1);

        Engine.Find("MapHUD/SocialPanel").SendMessage("OpenPanel", "Quests");
        Assert.Equal("A Stroll in Paris", Text(Panel + "/List/Container/Card0/_title"));
        Assert.Equal("1/3", Text(Panel + "/List/Container/Card0/_costGridLayout/QuestCostComponent/_countText"));
        Assert.Equal("Go!", Text(Panel + "/List/Container/Card0/_buttonGoText"));
        Assert.Null(Engine.Find(Panel + "/List/Container/Card1"));

        player.ReportLevelCompleted(102, 1);
        player.ReportLevelCompleted(103, 1);
        RunUntil(() => GameStoreData.Instance.GetItemBalance("GOLD") == 36); // the three level rewards
        Engine.Find("MapHUD/SocialPanel").SendMessage("OpenPanel", "Quests");
        // Three frames let the reopened panel rebuild its cards before they are read.
        for (int i = 0; i < 3; i++) Engine.Frame();
        Assert.Equal("Claim", Text(Panel + "/List/Container/Card0/_buttonGoText"));
        Assert.Equal("Up, Up and Away", Text(Panel + "/List/Container/Card1/_title"));

        int claims = 0;
        Events.Instance.AddListener<PlayerProgressionUpdatedEvent>(e => claims++);
        GameObject card = Engine.Find(Panel + "/List/Container/Card0");
        // Both clicks reach the panel before the first claim can finish, and the claim count of
        // one below shows the second is dropped.
        Engine.Find(Panel).SendMessage("OnQuestListItemClicked", card);
        Engine.Find(Panel).SendMessage("OnQuestListItemClicked", card);
        RunUntil(() => player.HasClaimedQuest("QUEST_R1_LEVELS_EASY") && Text(Panel + "/List/Container/Card0/_title") == "Up, Up and Away");
        // 120 more frames give any late duplicate claim time to raise a second event before the
        // count is checked.
        for (int i = 0; i < 120; i++) Engine.Frame();
        Assert.Equal(1, claims);
        RunUntil(() => GameStoreData.Instance.GetItemBalance("GOLD") == 46); // three level rewards and the quest's
        Assert.Null(Engine.Find(Panel + "/List/Container/Card1"));
        Assert.False(Engine.Find(Panel + "/List/Container/Card0").GetComponent<Animator>().GetBool("ResetAlpha"));
        // The card that showed the claimable quest shows the time remaining again for one that is not.
        Assert.NotNull(Engine.Find(Panel + "/List/Container/Card0/_timeRemainingText"));

        // A quest not ready to claim goes to its marker on this map and closes the panel.
        Engine.Find(Panel).SendMessage("OnQuestListItemClicked", Engine.Find(Panel + "/List/Container/Card0"));
        Assert.Null(Engine.Find("MapHUD/SocialPanel/_tabs"));
        Vector3 marker = Engine.Find("Markers/Buildable4").transform.position;
        RunUntil(() => Vector2.Distance(Camera.main.transform.position, marker) < 0.01f);
    }

    [Fact]
    public void AQuestExpiringInAnHourWrittenWithAnOffsetIsListedOnADeviceBehindUtc()
    {
        byte[] original = Server.Bucket.Read("Regions/Region1");
        // The expiration is one hour from now, written in +02:00 time: for example 10:00 UTC is
        // written as 12:00+02:00.
        string expiration = DateTimeOffset.UtcNow.AddHours(1).ToOffset(TimeSpan.FromHours(2)).ToString("yyyy-MM-ddTHH:mm:sszzz");
        Server.Bucket.Replace("Regions/Region1", Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(original)
            .Replace("\"levelMarkerIdsList\": \"1,2,3\",", "\"levelMarkerIdsList\": \"1,2,3\", \"expiration\": \"" + expiration + "\",")));
        // Etc/GMT+5 means five hours behind UTC; ClearCachedData makes TimeZoneInfo read the
        // changed TZ variable.
        Environment.SetEnvironmentVariable("TZ", "Etc/GMT+5");
        TimeZoneInfo.ClearCachedData();
        try
        {
            StartGame();
            Engine.Find("MapHUD/SocialPanel").SendMessage("OpenPanel", "Quests");
            Assert.Equal("A Stroll in Paris", Text(Panel + "/List/Container/Card0/_title"));
        }
        finally
        {
            // The time zone and the region file are restored even when an assertion fails, so
            // later tests see the original data.
            Environment.SetEnvironmentVariable("TZ", null);
            TimeZoneInfo.ClearCachedData();
            Server.Bucket.Replace("Regions/Region1", original);
        }
    }
}
