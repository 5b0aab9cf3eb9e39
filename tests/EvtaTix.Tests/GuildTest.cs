using System;
using System.Globalization;
using System.Linq;
using System.Text;
using EvtaTix.GameServer;
using EvtaTix.Player;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Club tests: the game's player plays through the club tab of the social panel; the other
/// players of a test are identities that ask the server stand-in directly, as their clients would.
/// </summary>
public abstract class GuildTest : GameTest
{
    protected const string Club = "MapHUD/SocialPanel/_tabs/Club";
    protected const string Finder = Club + "/GuildRequirementPanelWidget";
    protected const string Hall = Club + "/GuildMemberPanelWidget";
    protected const string Members = Hall + "/Members/List/GuildMembersPanel/_guildMemberListView/Container";
    protected const string Member = Hall + "/Members/Member/GuildMemberPanel";

    protected static string Me => GameManager.Instance.AuthManager.IdentityId;

    protected static GuildManager Guilds => GameManager.Instance.GuildManager;

    /// <summary>A new player, named, unique to the test (the server is shared by all tests).</summary>
    protected static string Player(string name)
    {
        string id = "test:" + Guid.NewGuid().ToString("N");
        Server.State.GetOrAddPlayer(id).PlayerName = name;
        return id;
    }

    protected static string UniqueName(string name) => name + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

    /// <summary>
    /// What another player's client asks of the server: a path with its query, a body sent as JSON.
    /// The answer's body (null when empty); the client's request must succeed.
    /// </summary>
    internal static JToken Call(string identity, string method, string pathAndQuery, object body = null)
    {
        string[] parts = pathAndQuery.Split('?');
        var request = new Request
        {
            Method = method, Path = parts[0], Segments = parts[0].Split('/'), IdentityId = identity,
            BodyBytes = body == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)),
        };
        foreach (string pair in parts.Skip(1).SelectMany(query => query.Split('&')))
        {
            request.Query[pair.Split('=')[0]] = Uri.UnescapeDataString(pair.Split('=')[1]);
        }
        Response response = Server.Handle(request);
        string text = Encoding.UTF8.GetString(response.Body);
        Assert.True(response.Status < 300, text);
        return text.Length == 0 ? null : JToken.Parse(text);
    }

    /// <summary>Another player founds a club and returns its id.</summary>
    protected static string Found(string leader, string name, bool isOpen = true)
    {
        return (string)Call(leader, "POST", "game/guild", new { name, description = "A club", isOpen, icon = "GUILD_ICON_2", languageCode = "en" })["guild"]["id"];
    }

    /// <summary>The program starts again on this device: same data folder, Facebook not set up yet; it opens the map left.</summary>
    protected static void RestartGame(string map = "Map_R1")
    {
        Engine.Reset();
        typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
        SceneManager.LoadScene(Scenes.Startup);
        RunUntil(() => SceneManager.GetActiveScene().name == map);
    }

    /// <summary>The club tutorial's week is over (or ends in the seconds given): then the player's club gets the server's event.</summary>
    protected static void EndClubTutorial(int inSeconds = -86400)
    {
        EvtaTix.LocalDataCache.PlayerKeyValue.SetStringValue(EvtaTix.LocalDataCache.PlayerKeyValue.Key.TutorialEventExpiration, DateTime.UtcNow.AddSeconds(inSeconds).ToString(CultureInfo.InvariantCulture));
    }

    protected static void OpenClub()
    {
        Engine.Find("MapHUD/SocialPanel").SendMessage("OpenPanel", "Club");
    }

    /// <summary>Opens the club tab on the hall of the player's club, its member list filled.</summary>
    protected static void OpenHall()
    {
        RunUntil(() => PlayerPersistenceManager.Instance.PlayerGuild != null);
        OpenClub();
        RunUntil(() => Engine.Find(Members + "/DefaultItem0") != null);
    }

    /// <summary>Confirms the confirmation popup once it is up.</summary>
    protected static void Confirm()
    {
        RunUntil(() => Engine.Find("GameCanvas/ConfirmationPopupController") != null);
        Engine.Frames(10);
        Engine.Find("GameCanvas/ConfirmationPopupController").SendMessage("OnConfirm");
    }

    protected static string Text(string path)
    {
        GameObject target = Engine.Find(path);
        return target.GetComponent<Text>() != null ? target.GetComponent<Text>().text : target.GetComponent<InputField>().text;
    }

    /// <summary>The names on the rows of a list, in order.</summary>
    protected static string[] Names(string container)
    {
        return Engine.Find(container).GetComponentsInChildren<Transform>()
            .Where(t => t.parent == Engine.Find(container).transform && t.gameObject.activeSelf)
            .Select(t => t.Find("_name").GetComponent<Text>().text).ToArray();
    }

    protected static string Role(string userId) => Server.State.FindGuildOf(userId)?.MembersByUserId[userId].Role;
}
