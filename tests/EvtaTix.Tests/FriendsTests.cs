/*
 * Runs the game as the local user while the friends' requests go straight to the server. It then
 * checks the inbox rows, club invites, the friend marker on the board, the level leaderboard and
 * the friends shown on the map. Friend links a new identity to Facebook as a friend of the local
 * user and posts its won levels, and Request posts mail from such an identity to the local user.
 * Each test creates its friends before StartGame and LogIn, and server mail and clubs are cleared
 * around each test.
 */
using System;
using System.Linq;
using EvtaTix.GameServer;
using EvtaTix.Store;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The local user Alex plays; the friends Blake and Casey play elsewhere, as calls of their own
/// clients to the server stand-in.
/// </summary>
public class FriendsTests : GameTest
{
    private const string Alex = "100000000000001", Blake = "100000000000002", Casey = "100000000000003";
    /// <summary>
    /// Rows are found by appending the row index, as in Inbox + "0/Accept".
    /// </summary>
    private const string Inbox = "MapHUD/SocialPanel/_tabs/Friends/InboxPanelWidget/List/Container/Row";

    public FriendsTests()
    {
        Server.State.Mail.Clear();
    }

    // The friends' clubs and mail would be other tests' too.
    public override void Dispose()
    {
        Server.State.GuildsById.Clear();
        Server.State.Mail.Clear();
        base.Dispose();
    }

    /// <summary>A friend of Alex's who has played: their client linked to Facebook, and the levels they won.</summary>
    private static string Friend(string facebookId, string name, params (int level, int score)[] wins)
    {
        // A fresh identity per call keeps each friend's server data apart.
        string identity = "friend-" + Guid.NewGuid().ToString("N");
        // Links the identity to the Facebook id and name and lists the local user among its
        // friends.
        GuildTest.Call(identity, "POST", "game/player/facebook", new { playerName = name, facebookId, friendIds = new[] { Alex } });
        foreach (var win in wins)
            GuildTest.Call(identity, "POST", "game/player/level", new { levelId = win.level, difficulty = 1, win.score });
        return identity;
    }

    private static void Request(string identity, string type, string message) =>
        GuildTest.Call(identity, "POST", "game/mail", new { requestType = type, message, facebookIds = new[] { Alex } });

    private static string Text(string path) => Engine.Find(path).GetComponent<Text>().text;

    private static void OpenInbox(int rows)
    {
        Engine.Find("MapHUD/SocialPanel").SendMessage("OpenPanel", "Friends");
        // Waits for the last expected row, index rows - 1, so rows must be at least 1.
        RunUntil(() => Engine.Find(Inbox + (rows - 1)) != null);
    }

    [Fact]
    public void AnAskIsAnsweredWithALifeAndGiftsOfLivesAndARewardAreAccepted()
    {
        string blake = Friend(Blake, "Blake Rivers"), casey = Friend(Casey, "Casey Morgan Hill");
        StartGame();
        LogIn();
        // Lives start at 3 so that the two gifts can be seen to add up to 5.
        PlayerPersistenceManager.Instance.PlayerLives.CurrentNumLives = 3;
        Request(blake, "Ask", "Could you send me a life?");
        Request(blake, "Send", "Here is a life for you!");
        Request(casey, "Send", "Have a life!");
        // The reward mail is added to the server state directly and addressed to the player's
        // identity, not to a Facebook id.
        Server.State.Mail.Add(new Mail
        {
            Id = Server.State.NextMailId(), MessageType = "eventReward", Message = "Your club came first!",
            Reward = new() { ["GOLD"] = 25 }, ToIdentityId = GameManager.Instance.AuthManager.IdentityId
        });
        OpenInbox(3);

        Assert.Equal("Blake Rivers: Could you send me a life?", Text(Inbox + "0/_message"));
        // An ask row offers Send, not Accept.
        Assert.Null(Engine.Find(Inbox + "0/Accept"));
        // Both gifts share a row, with a picture of each sender.
        Assert.Equal("Blake Rivers, Casey Morgan Hill: Have a life!", Text(Inbox + "1/_message"));
        Assert.Equal(Casey, Engine.Find(Inbox + "1/Sender2/Picture").GetComponent<Image>().sprite.texture.name);
        Assert.Null(Engine.Find(Inbox + "1/Sender3"));
        Assert.Equal("Accept", Text(Inbox + "1/Accept/Text"));
        // The reward row shows its message and then the reward amount.
        Assert.Equal("Your club came first!\n25 GOLDs", Text(Inbox + "2/_message"));
        Assert.Equal("Claim", Text(Inbox + "2/Accept/Text"));

        // Answering the ask sends Blake a life, which shows in his inbox.
        Assert.True(EventSystem.SimulateClick(Engine.Find(Inbox + "0/Send")));
        // The friend's own mail is read through that friend's identity.
        RunUntil(() => GuildTest.Call(blake, "GET", "game/mail").Any());
        Assert.Equal("Send", (string)GuildTest.Call(blake, "GET", "game/mail")[0]["requestType"]);
        Assert.Equal("Alex Traveler", (string)GuildTest.Call(blake, "GET", "game/mail")[0]["senderName"]);

        int gold = GameStoreData.Instance.GetItemBalance("GOLD");
        // With the ask row gone, row 0 is now the gifts row, and accepting it adds one life per
        // gift: 3 + 2 = 5.
        Assert.True(EventSystem.SimulateClick(Engine.Find(Inbox + "0/Accept")));
        RunUntil(() => PlayerPersistenceManager.Instance.PlayerLives.CurrentNumLives == 5);
        // Row 0 then holds the reward, which adds 25 gold.
        Assert.True(EventSystem.SimulateClick(Engine.Find(Inbox + "0/Accept")));
        RunUntil(() => GameStoreData.Instance.GetItemBalance("GOLD") == gold + 25);
        Assert.Null(Engine.Find(Inbox + "0"));
        // Once all three rows are handled, no mail for the player is left on the server.
        Assert.Empty(GuildTest.Call(GameManager.Instance.AuthManager.IdentityId, "GET", "game/mail"));
    }

    [Fact]
    public void AClubInviteAcceptedJoinsTheClubOneDeclinedIsGoneAndClubMembersAreNotInvited()
    {
        string blake = Friend(Blake, "Blake Rivers"), casey = Friend(Casey, "Casey Morgan Hill");
        string blakesClub = "club-" + Guid.NewGuid().ToString("N"), caseysClub = "club-" + Guid.NewGuid().ToString("N");
        // The first friend leads a club before the game starts.
        Server.State.GuildsById[blakesClub] = new Guild { Id = blakesClub, Name = "Globetrotters" };
        Server.State.GuildsById[blakesClub].MembersByUserId[blake] = new EvtaTix.GameServer.GuildMembership { Role = "LEADER" };
        StartGame();
        LogIn();
        // Waits for both friends to load before opening the picker.
        RunUntil(() => SocialManager.Instance.SocialGraph.Count == 2);

        MFSController picker = UIManager.Instance.OpenPopup<MFSController>();
        picker.Init(RequestType.GuildInvite);
        // Only the friend with no club is offered an invite.
        Assert.Equal(new[] { "Casey H" }, picker.GetComponentsInChildren<TileViewComponent>().Select(row => row.PlayerName.text));
        UIManager.Instance.ClosePopup(picker);

        Server.State.GuildsById[caseysClub] = new Guild { Id = caseysClub, Name = "Wanderers" };
        Server.State.GuildsById[caseysClub].MembersByUserId[casey] = new EvtaTix.GameServer.GuildMembership { Role = "LEADER" };
        // Two invites arrive: row 0 is the first friend's and row 1 the second's, in the order
        // they were sent.
        Request(blake, "GuildInvite", "Come and join my club!");
        Request(casey, "GuildInvite", "Join us!");
        OpenInbox(2);

        // The second invite is declined, and its row must be gone before the first is accepted.
        Assert.True(EventSystem.SimulateClick(Engine.Find(Inbox + "1/Decline")));
        RunUntil(() => Engine.Find(Inbox + "1") == null);
        Assert.True(EventSystem.SimulateClick(Engine.Find(Inbox + "0/Accept")));
        RunUntil(() => PlayerPersistenceManager.Instance.PlayerGuild != null);

        Assert.Equal(blakesClub, PlayerPersistenceManager.Instance.PlayerGuild.Guild.ID);
        // The player joined only the accepted club, and both invites are gone from the server.
        Assert.False(Server.State.GuildsById[caseysClub].MembersByUserId.ContainsKey(GameManager.Instance.AuthManager.IdentityId));
        Assert.Empty(GuildTest.Call(GameManager.Instance.AuthManager.IdentityId, "GET", "game/mail"));
    }

    [Fact]
    public void TheBoardRacesAFriendsScoreAndTheWinListsItOnTheLevelsLeaderboardWithThePlayersNewScore()
    {
        string blake = Friend(Blake, "Blake Rivers", (101, 150));
        Friend(Casey, "Casey Morgan ", (101, 90000));
        StartGame();
        LogIn();
        // A fixed seed makes the level play the same way on each run.
        RandomNumberManager.Instance.Init(true, 7, 7);
        var board = PlayLevelTests.StartLevel("Level1");

        const string friend = "BoardManager/_boardHUD/_socialComponent/_friendMarker";
        // Waits until the friend marker shows 150, the first friend's score, rather than the
        // other's 90000.
        RunUntil(() => Text(friend + "/_score") == "150");
        Assert.Equal(Blake, Engine.Find(friend + "/_socialPicture").GetComponent<Image>().sprite.texture.name);

        PlayLevelTests.PlayUntil(board, () => UnityEngine.Object.FindObjectOfType<PostLevelWinPopupController>() != null);
        const string content = "GameCanvas/PostLevelWinPopupController/_leaderboardRoot/LeaderboardWidget/_content";
        // Two rows, one per friend, listed from the highest score.
        RunUntil(() => Engine.Find(content).GetComponentsInChildren<LeaderboardComponent>().Length == 2);
        // A name that ends in a space is shortened as the others are, and the rows after it show.
        Assert.Equal(new[] { "1 Casey M 90000", "2 Blake R 150" }, Engine.Find(content).GetComponentsInChildren<LeaderboardComponent>()
            .Select(row => string.Join(" ", new[] { "_ordinal", "_name", "_score" }.Select(t => row.transform.Find(t).GetComponent<Text>().text))));

        // The win's final score is Alex's best on Blake's leaderboard.
        RunUntil(() => GuildTest.Call(blake, "GET", "game/leaderboard/101").Any());
        // The first entry of the first friend's level 101 leaderboard holds the player's score
        // from this session.
        Assert.Equal(board.CurrentSession.Score, (int)GuildTest.Call(blake, "GET", "game/leaderboard/101")[0]["score"]);
    }

    [Fact]
    public void ALevelThatNoFriendHasWonShowsNoFriendsMarkerOnTheBoard()
    {
        // The first friend has won only level 102 and the second none, so this level has no friend
        // to race.
        Friend(Blake, "Blake Rivers", (102, 100));
        Friend(Casey, "Casey Morgan Hill");
        StartGame();
        LogIn();
        PlayLevelTests.StartLevel("Level1");
        Assert.NotNull(Engine.Find("BoardManager/_boardHUD/_socialComponent/_playerMarker"));
        Assert.Null(Engine.Find("BoardManager/_boardHUD/_socialComponent/_friendMarker"));
    }

    [Fact]
    public void TheMapOverviewShowsThePlayersBalloonAndGroupsNearbyFriendsOnce()
    {
        // Friends at levels 103 and 101 are expected to share one map marker.
        Friend(Blake, "Blake Rivers", (103, 100));
        Friend(Casey, "Casey Morgan Hill", (101, 90));
        StartGame();
        LogIn();
        RunUntil(() => SocialManager.Instance.SocialGraph.Count == 2);
        Engine.Find("MapHUD/SocialPanel").SendMessage("OpenPanel", "Map");
        const string social = "MapHUD/SocialPanel/_tabs/Map/MapPanelWidget/Map/Social";

        Assert.NotNull(Engine.Find(social + "/Player/PlayerBalloonComponent"));
        // Levels 101 to 103 share one marker, at level 101.
        Events.Instance.Raise(new SocialGraphUpdateEvent());
        Engine.Frame();
        FriendsProgressComponent[] friends = Engine.Find(social + "/Friends").GetComponentsInChildren<FriendsProgressComponent>();
        Assert.Single(friends);
        // The single marker is expected to show "+1" and the second friend's picture.
        Assert.Equal("+1", friends[0].transform.Find("_moreCount").GetComponent<Text>().text);
        Assert.Equal(Casey, friends[0].transform.Find("_picture/_image").GetComponent<Image>().sprite.texture.name);
        Assert.Equal(0f, friends[0].GetComponent<RectTransform>().anchoredPosition.y);
    }
}
