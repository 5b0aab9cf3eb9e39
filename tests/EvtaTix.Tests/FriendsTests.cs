using System;
using System.Linq;
using System.Text;
using EvtaTix.GameServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
    private const string Alex = "100000000000001", Blake = "100000000000002";

    private static JToken As(string identity, string method, string path, object body = null)
    {
        Response response = Server.Handle(new Request
        {
            Method = method, Path = path, Segments = path.Split('/'), IdentityId = identity,
            BodyBytes = Encoding.UTF8.GetBytes(body == null ? "" : JsonConvert.SerializeObject(body))
        });
        Assert.True(response.Status < 300, Encoding.UTF8.GetString(response.Body));
        return response.Status == 204 ? null : JToken.Parse(Encoding.UTF8.GetString(response.Body));
    }

    /// <summary>A friend of Alex's who has played: their client linked to Facebook, and the levels they won.</summary>
    private static string Friend(string facebookId, string name, params (int level, int score)[] wins)
    {
        string identity = "friend-" + Guid.NewGuid().ToString("N");
        As(identity, "POST", "game/player/facebook", new { playerName = name, facebookId, friendIds = new[] { Alex } });
        foreach (var win in wins)
            As(identity, "POST", "game/player/level", new { levelId = win.level, difficulty = 1, win.score });
        return identity;
    }

    private static string Text(string path) => Engine.Find(path).GetComponent<Text>().text;

    [Fact]
    public void TheBoardRacesAFriendsScoreAndTheWinListsItOnTheLevelsLeaderboardWithThePlayersNewScore()
    {
        string blake = Friend(Blake, "Blake Rivers", (101, 150));
        StartGame();
        LogIn();
        RandomNumberManager.Instance.Init(true, 7, 7);
        var board = PlayLevelTests.StartLevel("Level1");

        const string friend = "BoardManager/_boardHUD/_socialComponent/_friendMarker";
        RunUntil(() => Text(friend + "/_score") == "150");
        Assert.Equal(Blake, Engine.Find(friend + "/_socialPicture").GetComponent<Image>().sprite.texture.name);

        PlayLevelTests.PlayUntil(board, () => UnityEngine.Object.FindObjectOfType<PostLevelWinPopupController>() != null);
        const string row = "GameCanvas/PostLevelWinPopupController/_leaderboardRoot/LeaderboardWidget/_content/LeaderboardComponent";
        RunUntil(() => Engine.Find(row) != null);
        Assert.Equal(new[] { "1", "Blake R", "150" }, new[] { Text(row + "/_ordinal"), Text(row + "/_name"), Text(row + "/_score") });

        // The win's final score is Alex's best on Blake's leaderboard.
        RunUntil(() => As(blake, "GET", "game/leaderboard/101").Any());
        Assert.Equal(board.CurrentSession.Score, (int)As(blake, "GET", "game/leaderboard/101")[0]["score"]);
    }
}
