using System.Linq;
using EvtaTix.Store;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a club job, played from the club tab as the player does.
/// </summary>
public class GuildClubTests : GuildTest
{
    [Fact]
    public void AClubIsFoundedForTheCreateBundleAndLoadedAgainAtTheNextStart()
    {
        StartGame();
        // The test later expects founding to bring this balance to 0 on both the client and the
        // server.
        RunUntil(() => GameStoreData.Instance.GetItemBalance("GOLD") == 30);
        string name = UniqueName("Wanderers");
        OpenClub();
        // The create form is opened, named and confirmed in that order, as the buttons would do
        // it.
        Engine.Find(Finder).SendMessage("OnCreateClick");
        EventSystem.SimulateType(Engine.Find(Finder + "/Create/Name"), name);
        Engine.Find(Finder).SendMessage("OnConfirmCreateClick");
        // The first member row appears only once the new club has come back from the server.
        RunUntil(() => Engine.Find(Members + "/DefaultItem0") != null);

        Assert.Equal(name, Text(Hall + "/_name"));
        // One member out of thirty places.
        Assert.Equal("1/30", Text(Hall + "/_size"));
        Assert.Equal("Leader", Text(Members + "/DefaultItem0/_role"));
        Assert.Equal("LEADER", Role(Me));
        Assert.Equal(0, GameStoreData.Instance.GetItemBalance("GOLD"));
        // The server's inventory is checked as well, so the gold is not spent on the client alone.
        Assert.Equal(0, Server.State.FindPlayer(Me).Inventory["GOLD"]);

        // After a restart the club has to be loaded again from the server into the player's data.
        RestartGame();
        RunUntil(() => PlayerPersistenceManager.Instance.PlayerGuild != null);
        Assert.Equal(name, PlayerPersistenceManager.Instance.PlayerGuild.Guild.Name);
    }

    [Fact]
    public void APlayerFindsAClubSeesItsMembersAndJoinsIt()
    {
        string name = UniqueName("Nomads");
        // Blake founds the club before the game starts, so it already exists when the player
        // searches.
        Found(Player("Blake"), name);
        StartGame();
        OpenClub();
        EventSystem.SimulateType(Engine.Find(Finder + "/Search/_search"), "Nobody by this name");
        Engine.Find(Finder + "/Search").SendMessage("OnSearch");
        // A search with no hits shows an Empty label instead of a list.
        RunUntil(() => Engine.Find(Finder + "/Search/Empty") != null);
        Assert.Equal("No clubs found.", Text(Finder + "/Search/Empty"));
        // The search uses the name's second space-separated word, not the whole name.
        EventSystem.SimulateType(Engine.Find(Finder + "/Search/_search"), name.Split(' ')[1]);
        Engine.Find(Finder + "/Search").SendMessage("OnSearch");
        RunUntil(() => Engine.Find(Finder + "/Search/_guildsListView/Container/DefaultItem0") != null);
        Assert.Equal(name, Text(Finder + "/Search/_guildsListView/Container/DefaultItem0/_name"));

        // Shown, back and shown again before the first answer: its members are listed once.
        int answers = 0;
        // Both clicks are answered, so the test waits for both answers before checking that
        // Blake's row is not listed twice.
        Events.Instance.AddListener<GuildMemberEvent>(e => answers++);
        GameObject row = Engine.Find(Finder + "/Search/_guildsListView/Container/DefaultItem0");
        Engine.Find(Finder).SendMessage("OnGuildClick", row);
        Engine.Find(Finder).SendMessage("OnBackClick");
        Engine.Find(Finder).SendMessage("OnGuildClick", row);
        RunUntil(() => answers == 2);
        Assert.Equal(new[] { "Blake" }, Names(Finder + "/Details/_guildMemberListView/Container"));
        Assert.Equal("1/30", Text(Finder + "/Details/_size"));

        Engine.Find(Finder + "/Details").SendMessage("OnJoinClick");
        // A second member row means the join has been answered.
        RunUntil(() => Engine.Find(Members + "/DefaultItem1") != null);
        Assert.Equal("MEMBER", Role(Me));
        Assert.Equal("2/30", Text(Hall + "/_size"));
        // Blake keeps the lead and the player joins as a plain member.
        Assert.Equal(new[] { "Leader", "Member" }, new[] { Text(Members + "/DefaultItem0/_role"), Text(Members + "/DefaultItem1/_role") });
    }

    [Fact]
    public void TheLeaderEditsTheClub()
    {
        StartGame();
        Found(Me, UniqueName("Drifters"));
        Guilds.GetPlayerGuild();
        OpenHall();

        Engine.Find(Hall + "/Members").SendMessage("OnEditClick");
        EventSystem.SimulateType(Engine.Find(Hall + "/Members/Edit/GuildEditPanel/_motd"), "Beach day on Friday");
        // The server's IsOpen is asserted false after this click, so the club starts open and the
        // toggle closes it.
        EventSystem.SimulateClick(Engine.Find(Hall + "/Members/Edit/GuildEditPanel/_isOpen"));
        Engine.Find(Hall + "/Members/Edit/GuildEditPanel").SendMessage("OnSaveClick");
        // The member list returns only once the edit panel has been saved and closed.
        RunUntil(() => Engine.Find(Hall + "/Members/List") != null);

        Assert.Equal("Beach day on Friday", Text(Hall + "/_motd"));
        Assert.False(Server.State.FindGuildOf(Me).IsOpen);
        Assert.Null(Engine.Find(Hall + "/Members/Edit"));
    }

    [Fact]
    public void AnAdminApprovesOneApplicantAndRejectsAnother()
    {
        StartGame();
        EndClubTutorial();
        // Founded with false, the club takes joins as applications, which is why Blake and Casey
        // show up as applicants.
        string club = Found(Me, UniqueName("Gatekeepers"), false);
        string blake = Player("Blake"), casey = Player("Casey");
        Call(blake, "POST", "game/guildMember/" + club);
        Call(casey, "POST", "game/guildMember/" + club);
        Guilds.GetPlayerGuild();
        OpenHall();
        const string applicants = Hall + "/Members/List/GuildMembersPanel/Approval/Applicants/Container";
        RunUntil(() => Engine.Find(applicants + "/DefaultItem1") != null);
        Assert.Equal(new[] { "Blake", "Casey" }, Names(applicants));

        var panel = Engine.Find(Hall + "/Members/List/GuildMembersPanel").GetComponent<GuildMembersPanel>();
        // Approving Blake takes his row off the applicants list, so Casey moves up to the first
        // row that is then rejected.
        panel.OnYesClick(Engine.Find(applicants + "/DefaultItem0").GetComponent<GuildApplicantItemComponent>());
        RunUntil(() => Engine.Find(Members + "/DefaultItem1") != null);
        panel.OnNoClick(Engine.Find(applicants + "/DefaultItem0").GetComponent<GuildApplicantItemComponent>());
        RunUntil(() => Role(casey) == null);

        Assert.Equal("MEMBER", Role(blake));
        Assert.Equal("Member", Text(Members + "/DefaultItem1/_role"));
        Assert.Equal("0", Text(Members + "/DefaultItem1/_score"));
        Assert.NotNull(Engine.Find(Members + "/DefaultItem1/_scoreToken").GetComponent<Image>().sprite);
        // With no applicants left, the approval section is removed.
        Assert.Null(Engine.Find(Hall + "/Members/List/GuildMembersPanel/Approval"));

        // The club's size is the server's at the hall's next look-up.
        OpenClub();
        // The hall's size is waited for here and not asserted at once, because it changes only
        // when the club is looked up again.
        RunUntil(() => Text(Hall + "/_size") == "2/30");
    }

    [Fact]
    public void TheLeaderPromotesDemotesAndHandsTheClubOnThenRemovesAMember()
    {
        StartGame();
        string club = Found(Me, UniqueName("Captains"));
        string blake = Player("Blake"), casey = Player("Casey");
        Call(blake, "POST", "game/guildMember/" + club);
        Guilds.GetPlayerGuild();
        OpenHall();
        RunUntil(() => Engine.Find(Members + "/DefaultItem1") != null);
        // The second member row is Blake, since the player, as founder, is listed first.
        Engine.Find(Hall + "/Members").SendMessage("OnMemberClick", Engine.Find(Members + "/DefaultItem1"));
        Assert.Equal("Blake", Text(Member + "/_name"));
        Assert.NotNull(Engine.Find(Member + "/Admin/Promote"));
        // Only the buttons that fit the member's current role are shown: Promote for a member and
        // Demote for a co-leader.
        Assert.Null(Engine.Find(Member + "/Admin/Demote"));

        Engine.Find(Member).SendMessage("OnPromoteClick");
        Assert.Equal("Promote this member?", Text("GameCanvas/ConfirmationPopupController/Content/Message"));
        // Each admin action needs the confirmation popup before it goes to the server.
        Confirm();
        RunUntil(() => Text(Member + "/_role") == "Co-Leader");
        Assert.Equal("CO_LEADER", Role(blake));
        Assert.NotNull(Engine.Find(Member + "/Admin/Demote"));
        Assert.Null(Engine.Find(Member + "/Admin/Promote"));

        Engine.Find(Member).SendMessage("OnDemoteClick");
        Confirm();
        RunUntil(() => Text(Member + "/_role") == "Member");

        Engine.Find(Member).SendMessage("OnPassLeaderClick");
        Confirm();
        RunUntil(() => Role(blake) == "LEADER" && Text(Member + "/_role") == "Leader");
        // Handing on the lead makes the player a co-leader, and a co-leader gets neither the
        // MakeLeader nor the Kick button for the new leader.
        Assert.Equal("CO_LEADER", Role(Me));
        Assert.Null(Engine.Find(Member + "/Admin/MakeLeader"));
        Assert.Null(Engine.Find(Member + "/Admin/Kick"));

        Call(casey, "POST", "game/guildMember/" + club);
        OpenClub();
        // A third row appears once the look-up has picked up Casey's join.
        RunUntil(() => Engine.Find(Members + "/DefaultItem2") != null);
        Engine.Find(Hall + "/Members").SendMessage("OnMemberClick", Engine.Find(Members + "/DefaultItem2"));
        Assert.Equal("Casey", Text(Member + "/_name"));
        Engine.Find(Member).SendMessage("OnKickClick");
        Confirm();
        // Kicking is confirmed and the view returns to the member list, leaving two members.
        RunUntil(() => Engine.Find(Hall + "/Members/List") != null);
        Assert.Null(Role(casey));
        Assert.Equal("2/30", Text(Hall + "/_size"));
    }

    [Fact]
    public void APlayerEditsTheirDescriptionButNotWithBadLanguage()
    {
        StartGame();
        Found(Me, UniqueName("Storytellers"));
        Guilds.GetPlayerGuild();
        OpenHall();
        EventSystem.SimulateClick(Engine.Find(Hall + "/_tabs/Container/Profile"));
        const string profile = Hall + "/Profile";
        RunUntil(() => Engine.Find(profile + "/Content") != null);
        Assert.Equal("Leader", Text(profile + "/Content/Role"));
        Assert.Equal("1", Text(profile + "/Content/Rank"));

        EventSystem.SimulateType(Engine.Find(profile + "/Content/Description"), "What a stupid map");
        Engine.Find(profile).SendMessage("OnUpdateDescription");
        // Bad language is refused on the client at once, with no server answer to wait for, and
        // the field is tinted with the error colour.
        Assert.Equal(GuildUtils.ErrorColor, Engine.Find(profile + "/Content/Description").GetComponent<Image>().color);

        EventSystem.SimulateType(Engine.Find(profile + "/Content/Description"), "Loves old harbours");
        Engine.Find(profile).SendMessage("OnUpdateDescription");
        // A clean text is saved to the player's club data and to the server, and the field goes
        // back to white.
        RunUntil(() => PlayerPersistenceManager.Instance.PlayerGuild.GuildMember.Description == "Loves old harbours");
        Assert.Equal("Loves old harbours", Server.State.FindGuildOf(Me).MembersByUserId[Me].Description);
        Assert.Equal(Color.white, Engine.Find(profile + "/Content/Description").GetComponent<Image>().color);
    }

    [Fact]
    public void ALeaderLeavingAloneDeletesTheClubAndWithMembersHandsItOn()
    {
        StartGame();
        string alone = Found(Me, UniqueName("Solo"));
        Guilds.GetPlayerGuild();
        OpenHall();
        Engine.Find(Hall).SendMessage("OnLeaveClick");
        Confirm();
        RunUntil(() => Engine.Find(Finder + "/Search") != null);
        // A leader leaving as the only member deletes the club on the server.
        Assert.False(Server.State.GuildsById.ContainsKey(alone));

        // The player's server-side gold is set back to 30 before the second founding.
        Server.State.FindPlayer(Me).Inventory["GOLD"] = 30;
        string club = Found(Me, UniqueName("Relay"));
        string blake = Player("Blake");
        Call(blake, "POST", "game/guildMember/" + club);
        Guilds.GetPlayerGuild();
        RunUntil(() => Engine.Find(Members + "/DefaultItem1") != null);
        Engine.Find(Hall).SendMessage("OnLeaveClick");
        Confirm();
        RunUntil(() => Engine.Find(Finder + "/Search") != null);
        // With another member present, the leaving leader loses their role and Blake becomes
        // leader.
        Assert.Null(Role(Me));
        Assert.Equal("LEADER", Role(blake));
    }

    [Fact]
    public void TheChatShowsTheNewestPageThenOlderOnesAndPostsTheirMessage()
    {
        string blake = Player("Blake");
        string club = Found(blake, UniqueName("Chatters"));
        // Twelve posts plus the player's join message make thirteen messages, more than one page.
        for (int i = 1; i <= 12; i++)
        {
            Call(blake, "POST", "game/guildMessage", new { body = "Postcard " + i });
        }
        StartGame();
        Call(Me, "POST", "game/guildMember/" + club);
        Guilds.GetPlayerGuild();
        OpenHall();
        EventSystem.SimulateClick(Engine.Find(Hall + "/_tabs/Container/Chat"));
        const string chat = Hall + "/Chat/List/Container";
        // The first page holds ten rows with the newest message at Row0, so Row10 must not exist
        // yet.
        RunUntil(() => Engine.Find(chat + "/Row9") != null);
        Assert.Null(Engine.Find(chat + "/Row10"));
        Assert.Equal(" joined the club.", Text(chat + "/Row0/Default/Message"));
        Assert.Equal("Postcard 12", Text(chat + "/Row1/Default/Message"));
        Assert.Equal("Blake", Text(chat + "/Row1/Default/Name"));

        Engine.Find(Hall + "/Chat").SendMessage("OnOlderClick");
        // Loading older messages fills the list to thirteen rows, and the oldest post, Postcard 1,
        // ends up last at Row12.
        RunUntil(() => Engine.Find(chat + "/Row12") != null);
        Assert.Equal("Postcard 1", Text(chat + "/Row12/Default/Message"));

        EventSystem.SimulateType(Engine.Find(Hall + "/Chat/_message"), "Hello from Paris");
        Engine.Find(Hall + "/Chat").SendMessage("OnSendClick");
        RunUntil(() => Engine.Find(chat + "/Row13") != null);
        // A message the player posts goes to the top and is drawn with the Me template instead of
        // Default.
        Assert.Equal("Hello from Paris", Text(chat + "/Row0/Me/Message"));
        Assert.Null(Engine.Find(chat + "/Row0/Default"));
        Assert.Equal("Hello from Paris", Server.State.FindGuildOf(Me).Messages.Last().Body);
    }

    [Fact]
    public void DirectMessagesAreListedReadAndAnswered()
    {
        StartGame();
        string club = Found(Me, UniqueName("Pen Pals"));
        string blake = Player("Blake");
        Call(blake, "POST", "game/guildMember/" + club);
        Call(blake, "POST", "game/guildDirectMessage", new { recipientUserId = Me, body = "Coffee in Venice?" });
        Guilds.GetPlayerGuild();
        OpenHall();
        // Blake's direct message shows as one unread message on the hall.
        RunUntil(() => Text(Hall + "/_unreadCount") == "1");

        EventSystem.SimulateClick(Engine.Find(Hall + "/_tabs/Container/Messages"));
        const string summaries = Hall + "/Messages/Summaries/List/Container";
        RunUntil(() => Engine.Find(summaries + "/Row0") != null);
        Assert.Equal("Blake", Text(summaries + "/Row0/_name"));
        Assert.Equal("Coffee in Venice?", Text(summaries + "/Row0/_message"));
        Assert.Equal("1", Text(summaries + "/Row0/CountBacking/Count"));

        Engine.Find(Hall + "/Messages").SendMessage("OnSummaryClick", Engine.Find(summaries + "/Row0"));
        const string thread = Hall + "/Messages/Thread/List/Container";
        // Opening the thread marks it read, which brings the unread count to zero and removes the
        // hall's badge.
        RunUntil(() => Engine.Find(thread + "/Row0") != null && Guilds.UnreadDmCount == 0);
        Assert.Equal("Coffee in Venice?", Text(thread + "/Row0/Default/Message"));
        Assert.Null(Engine.Find(Hall + "/_unreadCount"));

        EventSystem.SimulateType(Engine.Find(Hall + "/Messages/Thread/Message"), "Yes, at noon");
        Engine.Find(Hall + "/Messages").SendMessage("OnSendClick");
        RunUntil(() => Engine.Find(thread + "/Row1") != null);
        Assert.Equal("Yes, at noon", Text(thread + "/Row0/Me/Message"));
        // The reply counts as one unread message on Blake's side of the server.
        Assert.Equal("1", (string)Call(blake, "GET", "game/guildDirectMessage/unreadCount"));

        // Back on the summaries, the read thread shows no unread count.
        Engine.Find(Hall + "/Messages").SendMessage("OnBackClick");
        // The summary shows the last message of the thread, which is now the reply.
        RunUntil(() => Text(summaries + "/Row0/_message") == "Yes, at noon");
        Assert.Null(Engine.Find(summaries + "/Row0/CountBacking/Count"));
    }
}
