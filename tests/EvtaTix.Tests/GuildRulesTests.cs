/*
 * Plays club scenarios in which the other players act through direct server calls and the game's
 * player acts through the club tab, then checks what the tab shows and what the server holds. Each
 * test first sets up the server, starts or updates the game, and waits with RunUntil for rows or
 * panels to appear before sending a click, because the lists fill over later frames.
 */
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The club rules that the jobs rest on: who may change roles, the 30-member limit, and how the
/// game reads the server's 204, 403 and 412.
/// </summary>
public class GuildRulesTests : GuildTest
{
    [Fact]
    public void AMemberIsOfferedNoAdminActionOnAnother()
    {
        string blake = Player("Blake"), casey = Player("Casey");
        string club = Found(blake, UniqueName("Ranks"));
        // Casey joins before the game starts, so the hall lists two members once it opens.
        Call(casey, "POST", "game/guildMember/" + club);
        StartGame();
        Call(Me, "POST", "game/guildMember/" + club);
        Guilds.GetPlayerGuild();
        OpenHall();
        RunUntil(() => Engine.Find(Members + "/DefaultItem2") != null);

        // A member sees no admin buttons on another member, only the message button.
        int row = System.Array.IndexOf(Names(Members), "Casey");
        // Casey's position in the list's order picks the DefaultItem row that is clicked.
        Engine.Find(Hall + "/Members").SendMessage("OnMemberClick", Engine.Find(Members + "/DefaultItem" + row));
        Assert.Null(Engine.Find(Member + "/Admin"));
        Assert.NotNull(Engine.Find(Member + "/_message"));
    }

    [Fact]
    public void AFullClubTakesNoOneMore()
    {
        // The club is founded closed, so each joiner is promoted to MEMBER by the leader.
        string leader = Player("Blake");
        string name = UniqueName("Crowd");
        string club = Found(leader, name, false);
        // The loop runs for i = 1 to 29 and adds 29 players. With the leader that makes 30, which
        // the details panel must show as "30/30".
        for (int i = 1; i < 30; i++)
        {
            string member = Player("Member " + i);
            Call(member, "POST", "game/guildMember/" + club);
            Call(leader, "PUT", "game/guildMember/changeRole", new { id = member, role = "MEMBER" });
        }
        StartGame();

        OpenClub();
        // The search uses the club's unique name, so the first result is this club even though
        // other tests share the server.
        EventSystem.SimulateType(Engine.Find(Finder + "/Search/_search"), name);
        Engine.Find(Finder + "/Search").SendMessage("OnSearch");
        RunUntil(() => Engine.Find(Finder + "/Search/_guildsListView/Container/DefaultItem0") != null);
        Engine.Find(Finder).SendMessage("OnGuildClick", Engine.Find(Finder + "/Search/_guildsListView/Container/DefaultItem0"));
        Assert.Equal("30/30", Text(Finder + "/Details/_size"));
        Assert.NotNull(Engine.Find(Finder + "/Details/_buttonFull"));
        Assert.Null(Engine.Find(Finder + "/Details/_buttonJoin"));
    }

    [Fact]
    public void APlayerRemovedMeanwhileIsToldByTheNextRefusalAndLeftWithNoClub()
    {
        string blake = Player("Blake");
        string club = Found(blake, UniqueName("Strict"));
        StartGame();
        // The player joins only after the game has started, and the hall is opened on that club.
        Call(Me, "POST", "game/guildMember/" + club);
        Guilds.GetPlayerGuild();
        OpenHall();
        EventSystem.SimulateClick(Engine.Find(Hall + "/_tabs/Container/Chat"));
        // Blake removes the player on the server while the chat tab is still open, so the game
        // still believes it is a member.
        Call(blake, "DELETE", "game/guildMember/" + Me);

        // The post is refused (403); the game asks for its club again, gets none (204) and unsets it.
        EventSystem.SimulateType(Engine.Find(Hall + "/Chat/_message"), "Anyone here?");
        Engine.Find(Hall + "/Chat").SendMessage("OnSendClick");
        RunUntil(() => Engine.Find(Finder + "/Search") != null);
        // The finder panel is shown again, and no club or unread message count remains.
        Assert.Null(PlayerPersistenceManager.Instance.PlayerGuild);
        Assert.Equal(0, Guilds.UnreadDmCount);
    }

    [Fact]
    public void ALeaderLeftWithOnlyApplicantsDeletesTheClubWhenHandingOnIsRefused()
    {
        StartGame();
        // The player founds a closed club. Blake joins and is promoted, while Casey stays an
        // applicant.
        string club = Found(Me, UniqueName("Fading"), false);
        string blake = Player("Blake"), casey = Player("Casey");
        Call(blake, "POST", "game/guildMember/" + club);
        Call(Me, "PUT", "game/guildMember/changeRole", new { id = blake, role = "MEMBER" });
        Call(casey, "POST", "game/guildMember/" + club);
        Guilds.GetPlayerGuild();
        OpenHall();
        // The wait is for the second row, so Blake is listed before he leaves.
        RunUntil(() => Engine.Find(Members + "/DefaultItem1") != null);

        // Blake leaves after the hall has listed him: handing on finds only an applicant (412).
        Call(blake, "DELETE", "game/guildMember/" + blake);
        // Leaving as leader asks for confirmation, and Confirm presses it once the popup is up.
        Engine.Find(Hall).SendMessage("OnLeaveClick");
        Confirm();
        RunUntil(() => Engine.Find(Finder + "/Search") != null);
        // The club is gone from the server, and Casey has no role because FindGuildOf no longer
        // finds a club for him.
        Assert.False(Server.State.GuildsById.ContainsKey(club));
        Assert.Null(Role(casey));
    }
}
