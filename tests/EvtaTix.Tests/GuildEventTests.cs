/*
 * Tests the club event end to end: each member's score is the CLUB_RACE_1 item in their server
 * inventory, and the hall shows member scores, the club ranking and rewards. Events are played on
 * their own maps, with losses, retries and event lives handled apart from normal lives. A new
 * member first gets an offline tutorial event that ends by winning its levels. The helpers here
 * join a club, reach the event map and open or lose its first level in that order; the tests build
 * on them.
 */
using System.Globalization;
using EvtaTix.Match.Core;
using EvtaTix.Store;
using EvtaTix.TransactionServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The club event of the server stand-in (Resources/GuildEvent.json): its item CLUB_RACE_1 is the
/// members' score, its region 202 the event map.
/// </summary>
public class GuildEventTests : GuildTest
{
    private const string Race = "CLUB_RACE_1";

    /// <summary>The player joins a club of Blake's, as does the event's score of each.</summary>
    private void JoinRacingClub(int myScore, int blakeScore)
    {
        string blake = Player("Blake");
        string club = Found(blake, UniqueName("Racers"));
        Server.State.FindPlayer(blake).Inventory[Race] = blakeScore;
        StartGame();
        EndClubTutorial();
        Call(Me, "POST", "game/guildMember/" + club);
        Server.State.FindPlayer(Me).Inventory[Race] = myScore;
        bool fetched = false;
        // The inventory is fetched and parsed by hand, so the client sees the score set on the
        // server after the game started.
        PlayerTransactionManager.Instance.FetchInventory(reply => { PlayerPersistenceManager.Instance.ParsePlayerInventory(reply.Data); fetched = true; });
        RunUntil(() => fetched);
        Guilds.GetPlayerGuild();
        OpenHall();
        // The test is ready once the current event has come in with at least one event life.
        RunUntil(() => Guilds.GetCurrentGuildEvent() != null && Guilds.GetCurrentGuildEvent().CurrentLives > 0);
    }

    /// <summary>From the hall's event panel to the event map.</summary>
    private static void GoToTheEventMap()
    {
        Engine.Find(Hall + "/_eventPanel").SendMessage("OnButtonPressed");
        Engine.Find("GameCanvas/GuildEventPopupController").SendMessage("OnPlayEvent");
        RunUntil(() => SceneManager.GetActiveScene().name == "Map_R202" && Engine.Find("Markers/Level3") != null);
    }

    /// <summary>The board of the event map's first level.</summary>
    private static void PlayAnEventLevel()
    {
        EventSystem.SimulateClick(Engine.Find("Markers/Level1"));
        RunUntil(() => BoardManager.Exists && BoardManager.Instance.IsBoardInState<Matchable>(), 30);
    }

    /// <summary>The event map's first level, lost.</summary>
    private static PostLevelLosePopupController LoseAnEventLevel()
    {
        PlayAnEventLevel();
        // As the board's Fail state opens it when the moves run out.
        PostLevelLosePopupController lose = UIManager.Instance.OpenPopup<PostLevelLosePopupController>();
        lose.Init(202, 20201, 1);
        return lose;
    }

    [Fact]
    public void TheEventShowsMemberScoresTheClubRankingAndRewardsAndAPlayerClaimsTheirs()
    {
        string rivals = Found(Player("Casey"), UniqueName("Rivals"));
        string dana = Player("Dana");
        Call(dana, "POST", "game/guildMember/" + rivals);
        Server.State.FindPlayer(dana).Inventory[Race] = 25;
        // The club scores 12 + 20 = 32, ahead of Dana's club at 25, so it ranks first.
        JoinRacingClub(12, 20);
        Assert.Equal("Enter Event", Text(Hall + "/_eventPanel/_buttonText"));
        RunUntil(() => Text(Members + "/DefaultItem1/_score") == "12");
        Assert.Equal("20", Text(Members + "/DefaultItem0/_score"));

        EventSystem.SimulateClick(Engine.Find(Hall + "/_tabs/Container/Event"));
        Assert.Equal("Club Race: Venice by Night", Text(Hall + "/Event/_eventTitle"));
        const string ranking = Hall + "/Event/Tabs/Ranking/List/Container";
        RunUntil(() => Engine.Find(ranking + "/Row1") != null);
        Assert.Equal(PlayerPersistenceManager.Instance.PlayerGuild.Guild.Name, Text(ranking + "/Row0/_name"));
        // 32 is the sum of the player's 12 and Blake's 20.
        Assert.Equal("32", Text(ranking + "/Row0/_score"));
        Assert.Equal("25", Text(ranking + "/Row1/_score"));
        Assert.Equal("2", Text(ranking + "/Row1/Second/Rank"));

        EventSystem.SimulateClick(Engine.Find(Hall + "/Event/Tabs/Container/ClubRewards"));
        RunUntil(() => Engine.Find(Hall + "/Event/Tabs/ClubRewards/_listView/Container/DefaultItem0") != null);
        // The club goal shows the 32 points against a target of 40.
        Assert.Equal("32/40", Text(Hall + "/Event/Tabs/ClubRewards/_listView/Container/DefaultItem0/_progress"));
        // Shown again twice before the answers: the club's goal is listed once.
        int answers = 0;
        // Switching tabs twice asks for the club inventory twice; the test waits for both answers
        // and then checks that the goal row was not added again.
        Events.Instance.AddListener<GuildInventoryUpdatedEvent>(e => answers++);
        for (int shown = 0; shown < 2; shown++)
        {
            EventSystem.SimulateClick(Engine.Find(Hall + "/Event/Tabs/Container/Ranking"));
            EventSystem.SimulateClick(Engine.Find(Hall + "/Event/Tabs/Container/ClubRewards"));
        }
        RunUntil(() => answers == 2);
        Assert.Null(Engine.Find(Hall + "/Event/Tabs/ClubRewards/_listView/Container/DefaultItem1"));

        EventSystem.SimulateClick(Engine.Find(Hall + "/Event/Tabs/Container/MyRewards"));
        const string mine = Hall + "/Event/Tabs/MyRewards/_listView/Container/DefaultItem1";
        RunUntil(() => Engine.Find(mine + "/_claimButton") != null);
        // The player's 12 flags meet this reward's 10, so it can be claimed.
        Assert.Equal("Collect 10 race flags", Text(mine + "/_description"));
        Assert.True(EventSystem.SimulateClick(Engine.Find(mine + "/_claimButton")));
        RunUntil(() => Engine.Find(mine + "/_checkmarkIcon") != null);
        // The claim brings the gold balance to 40.
        Assert.Equal(40, GameStoreData.Instance.GetItemBalance("GOLD"));
    }

    [Fact]
    public void RestartedOnTheEventMapARetrySpendsAnEventLife()
    {
        JoinRacingClub(0, 0);
        GoToTheEventMap();
        // The game is restarted straight onto the event map, and the event and its lives must come
        // back before a level is played.
        RestartGame("Map_R202");
        RunUntil(() => Engine.Find("Markers/Level3") != null && Guilds.GetCurrentGuildEvent()?.CurrentLives > 0);
        LoseAnEventLevel().OnRetry();
        RunUntil(() => UIManager.Instance.PopupCount == 0 && BoardManager.Instance.IsBoardInState<Matchable>());

        // The retry costs one event life, 5 − 1 = 4, on the client and on the server, and the
        // normal lives stay at 5.
        Assert.Equal(4, Guilds.GetCurrentGuildEvent().CurrentLives);
        Assert.Equal(4, Server.State.FindPlayer(Me).EventLives);
        Assert.Equal(5, PlayerPersistenceManager.Instance.PlayerLives.CurrentNumLives);
    }

    [Fact]
    public void WithNoEventLifeLeftARetryOffersFullLivesForGold()
    {
        JoinRacingClub(0, 0);
        // With a single event life, the first retry uses it up and the second has none left.
        Server.State.FindPlayer(Me).EventLives = 1;
        Server.State.FindPlayer(Me).EventLifeClockMillis = Server.State.NowMillis();
        GoToTheEventMap();
        PostLevelLosePopupController lose = LoseAnEventLevel();
        lose.OnRetry();
        RunUntil(() => Guilds.GetCurrentGuildEvent().CurrentLives == 0 && BoardManager.Instance.IsBoardInState<Matchable>());

        lose = UIManager.Instance.OpenPopup<PostLevelLosePopupController>();
        lose.Init(202, 20201, 1);
        // A retry with no event lives opens the refill popup instead of the board.
        lose.OnRetry();
        EventLifeRefillPopupController refill = Object.FindObjectOfType<EventLifeRefillPopupController>();
        refill.OnConfirmRefill();
        RunUntil(() => Object.FindObjectOfType<EventLifeRefillPopupController>() == null);
        Assert.Equal(5, Guilds.GetCurrentGuildEvent().CurrentLives);
        Assert.Equal(5, Server.State.FindPlayer(Me).EventLives);
        // The refill restores all 5 event lives and leaves 22 gold.
        Assert.Equal(22, GameStoreData.Instance.GetItemBalance("GOLD"));
    }

    [Fact]
    public void AnEventLevelsWinShowsTheEventsText()
    {
        JoinRacingClub(0, 0);
        GoToTheEventMap();
        PlayAnEventLevel();
        // As the board's Success state opens it when the objectives are met.
        UIManager.Instance.OpenPopup<PostLevelWinPopupController>().Init(202, 20201);
        // A level in region 202 shows the event's own text on the win popup.
        Assert.Equal("First leg of the night race won: your flags count for your club!", Text("GameCanvas/PostLevelWinPopupController/_eventLevelText"));
        // Each star card shows the event's item, its only reward.
        Assert.NotNull(Engine.Find("GameCanvas/PostLevelWinPopupController/Star3/_itemOnlyIcon"));
        Assert.Equal("Okay", Text("GameCanvas/PostLevelWinPopupController/ConfirmText"));
    }

    [Fact]
    public void ANewMembersTutorialEventRunsOfflineUntilItsLevelsAreWonThenItsClaimIsReportedOnce()
    {
        string club = Found(Player("Blake"), UniqueName("Tourists"));
        StartGame();
        Call(Me, "POST", "game/guildMember/" + club);
        Guilds.GetPlayerGuild();
        OpenHall();
        RunUntil(() => Guilds.GetCurrentGuildEvent() != null);
        // Without the club tutorial ended, a new member gets an offline event, and member rows
        // show no score.
        Assert.True(Guilds.GetCurrentGuildEvent().IsOfflineEvent);
        Assert.Null(Engine.Find(Members + "/DefaultItem0/_score"));
        EventSystem.SimulateClick(Engine.Find(Hall + "/_tabs/Container/Event"));
        Assert.Equal("Club Tour", Text(Hall + "/Event/_eventTitle"));
        Engine.Find(Hall + "/_eventPanel").SendMessage("OnButtonPressed");
        Engine.Find("GameCanvas/GuildEventPopupController").SendMessage("OnPlayEvent");
        RunUntil(() => SceneManager.GetActiveScene().name == "Map_R201" && Engine.Find("Markers/Level2") != null);

        string completed = null;
        Events.Instance.AddListener<QuestCompletedEvent>(e => completed = e.QuestID);
        PlayerPersistenceManager.Instance.ReportLevelCompleted(20101, 1);
        // Winning only the first tutorial level does not complete the quest; winning the second
        // does.
        Assert.Null(completed);
        PlayerPersistenceManager.Instance.ReportLevelCompleted(20102, 1);
        Assert.Equal("GUILD_TUTORIAL_QUEST", completed);
        OpenHall();
        EventSystem.SimulateClick(Engine.Find(Hall + "/_tabs/Container/Event"));
        RunUntil(() => Engine.Find(Hall + "/Event/Tabs/Container/MyRewards") != null);
        EventSystem.SimulateClick(Engine.Find(Hall + "/Event/Tabs/Container/MyRewards"));
        RunUntil(() => Engine.Find(Hall + "/Event/Tabs/MyRewards/_listView/Container/DefaultItem0/_claimButton") != null);

        int claims = 0;
        // The log counts quest reports sent to the server across two restarts, and exactly one is
        // expected.
        Server.Log = line => claims += line.StartsWith("POST /game/player/quest") ? 1 : 0;
        for (int start = 0; start < 2; start++)
        {
            RestartGame("Map_R201");
            RunUntil(() => Guilds.GetCurrentGuildEvent()?.CurrentLives > 0);
            // After the tutorial the current event is the club race.
            Assert.Equal("CLUB_RACE_1", Guilds.GetCurrentGuildEvent().ID);
        }
        Server.Log = null;
        Assert.Equal(1, claims);
        // The balance comes from the two levels' rewards plus the quest's.
        RunUntil(() => GameStoreData.Instance.GetItemBalance("GOLD") == 44); // the two levels' rewards and the quest's
    }

    [Fact]
    public void TheTutorialsEndKeepsUnderAnotherLocaleAndOnItsMapTheEndedTutorialStillOffersTheWayOut()
    {
        string club = Found(Player("Blake"), UniqueName("Tourists"));
        CultureInfo device = CultureInfo.CurrentCulture;
        System.DateTime end;
        try
        {
            // The tutorial's end, stored on a Thai device, is read again once it is set to US English.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            StartGame();
            Call(Me, "POST", "game/guildMember/" + club);
            Guilds.GetPlayerGuild();
            RunUntil(() => Guilds.GetCurrentGuildEvent() != null);
            end = Guilds.GetCurrentGuildEvent().ExpirationTime;
            // Prefs are saved as on quit, so the restart reads what was stored under the Thai
            // culture.
            UnityEngine.PlayerPrefs.Save(); // as the game quits
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            RestartGame();
            OpenHall();
            RunUntil(() => Guilds.GetCurrentGuildEvent() != null);
        }
        finally
        {
            // The device culture is put back even if the steps fail, so later tests run under it.
            CultureInfo.CurrentCulture = device;
        }
        // The end time read back under the other culture matches the stored one to within a
        // second.
        Assert.Equal(end, Guilds.GetCurrentGuildEvent().ExpirationTime, System.TimeSpan.FromSeconds(1));

        // On the tutorial's map when the tutorial ends, the hall's panel still offers the way out.
        Engine.Find(Hall + "/_eventPanel").SendMessage("OnButtonPressed");
        Engine.Find("GameCanvas/GuildEventPopupController").SendMessage("OnPlayEvent");
        RunUntil(() => SceneManager.GetActiveScene().name == "Map_R201" && Engine.Find("Markers/Level2") != null);
        // The tutorial is ended while the player is on its map, and the test waits until the event
        // counts as expired.
        EndClubTutorial(2);
        Guilds.GetPlayerGuild();
        RunUntil(() => Guilds.GetCurrentGuildEvent()?.HasExpired == true);
        OpenHall();
        // A few frames let the hall's panel update before its button text is read.
        Engine.Frames(5);
        Assert.Equal("Leave Event", Text(Hall + "/_eventPanel/_buttonText"));
    }
}
