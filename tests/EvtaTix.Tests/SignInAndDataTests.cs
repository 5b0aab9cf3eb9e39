/*
 * Runs sign-in and data flows against the local test server: region data that is fetched, cached
 * and read again; a Facebook login that sends the friends list and a logout that restarts
 * anonymous; server progress replaced only on confirmation; a login kept across a restart; and
 * failed logins that close the processing popup. Tests that change the server's files, environment
 * variables or the server itself restore them in finally blocks. StartAgain imitates a new program
 * start by resetting the engine and, through reflection, the static Events and Facebook state.
 */
using System.IO;
using System.Text;
using EvtaTix.TransactionServer;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

public class SignInAndDataTests : GameTest
{
    [Fact]
    public void ARegionChangedOnTheServerIsFetchedCachedAndThenReadFromTheCache()
    {
        // Both region files are read first so the finally block can put them back.
        byte[] original = Server.Bucket.Read("Regions/Region2"), eventRegion = Server.Bucket.Read("Regions/Region202");
        string changed = Encoding.UTF8.GetString(original).Replace("\"Region_2_Name\"", "\"Region_2_Renamed\"");
        Server.Bucket.Replace("Regions/Region2", Encoding.UTF8.GetBytes(changed));
        // A region set aside as a placeholder, without markers.
        Server.Bucket.Replace("Regions/Region202", Encoding.UTF8.GetBytes("{\"enabled\": false, \"sceneName\": \"Map_R202\"}"));
        try
        {
            StartGame();

            Assert.Empty(GameManager.Instance.RegionDataManager.GetDataById(202).MarkerDataById);
            Assert.Equal("Region_2_Renamed", GameManager.Instance.RegionDataManager.GetDataById(2).Name);
            Assert.Equal("Region_1_Name", GameManager.Instance.RegionDataManager.GetDataById(1).Name);
            // Only region 2, which changed on the server, is written to the cache folder; region 1
            // has no cache file.
            string cached = File.ReadAllText(Path.Combine(Application.persistentDataPath, "GameCaching", "Region2.bytes"));
            Assert.Contains("Region_2_Renamed", cached);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "GameCaching", "Region1.bytes")));

            // The next load takes the region from the cache while the server's hash still matches.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "GameCaching", "Region2.bytes"),
                cached.Replace("Region_2_Renamed", "Region_2_FromCache"));
            bool updated = false;
            // RegionDataUpdatedEvent marks the end of the reload.
            Events.Instance.AddListener<RegionDataUpdatedEvent>(e => updated = true);
            GameManager.Instance.RegionDataManager.LoadLatestData();
            RunUntil(() => updated);
            // The name matching the edited cache text shows the reload read the file and not the
            // server.
            Assert.Equal("Region_2_FromCache", GameManager.Instance.RegionDataManager.GetDataById(2).Name);
        }
        finally
        {
            Server.Bucket.Replace("Regions/Region2", original);
            Server.Bucket.Replace("Regions/Region202", eventRegion);
        }
    }

    [Fact]
    public void AFacebookLoginSendsTheFriendsAndALogoutRestartsAnonymous()
    {
        StartGame();
        AuthManager auth = GameManager.Instance.AuthManager;
        string anonymousIdentity = auth.IdentityId;
        bool loggedIn = false, restarted = false;
        // The or-assignment keeps loggedIn true once the completion arrives, whatever AuthEvents
        // follow.
        Events.Instance.AddListener<AuthEvent>(e => loggedIn |= e.EventType == AuthEvent.Type.FBLoginRequestComplete);
        Events.Instance.AddListener<ApplicationRestartEvent>(e => restarted = true);

        Assert.True(EventSystem.SimulateClick(Engine.Find("MapHUD/FacebookButton")));
        // OnLoginRequest goes to the incentive popup that the HUD button opened.
        Engine.Find("GameCanvas/FacebookIncentiveRewardPopupController").SendMessage("OnLoginRequest");
        RunUntil(() => loggedIn);

        Assert.True(auth.IsFacebookLoggedIn);
        Assert.Equal("Alex Traveler", SocialManager.Instance.PlayerName);
        // The server record is taken while logged in; after logout the new identity must differ
        // from it.
        var player = Server.State.FindPlayer(auth.IdentityId);
        Assert.Equal("100000000000001", player.FacebookId);
        Assert.Equal(new[] { "100000000000002", "100000000000003" }, player.FriendFacebookIds);
        Engine.Find("GameCanvas/FacebookIncentiveRewardPopupController").SendMessage("OnCancel");
        RunUntil(() => UIManager.Instance.PopupCount == 0);

        Assert.True(EventSystem.SimulateClick(Engine.Find("MapHUD/FacebookButton")));
        // Cancel keeps the login; Confirm below logs out and raises ApplicationRestartEvent.
        Engine.Find("GameCanvas/FacebookLogoutPopupController").SendMessage("Cancel");
        RunUntil(() => UIManager.Instance.PopupCount == 0);
        Assert.True(auth.IsFacebookLoggedIn);
        Assert.True(EventSystem.SimulateClick(Engine.Find("MapHUD/FacebookButton")));
        Engine.Find("GameCanvas/FacebookLogoutPopupController").SendMessage("Confirm");
        // Waits for the restart and the new anonymous sign-in together.
        RunUntil(() => restarted && auth.Authenticated);

        Assert.False(auth.IsFacebookLoggedIn);
        Assert.False(FB.IsLoggedIn);
        Assert.Null(SocialManager.Instance.FacebookId);
        Assert.NotEqual(player.IdentityId, auth.IdentityId);
    }

    [Fact]
    public void ProgressOnTheServerIsReplacedOnlyWhenThePlayerConfirms()
    {
        StartGame();
        PlayerPersistenceManager.Instance.ReportLevelCompleted(101, 1);
        // With local progress at level 101 and another device linked to the same Facebook id at
        // 102, a login request shows OverwritePlayerProgressController.
        var otherDevice = Server.State.GetOrAddPlayer("us-east-1:other-device");
        Server.State.LinkFacebook(otherDevice, "Alex Traveler", "100000000000001", new System.Collections.Generic.List<string>());
        otherDevice.HighestLevel = 102;
        bool loggedIn = false;
        Events.Instance.AddListener<AuthEvent>(e => loggedIn |= e.EventType == AuthEvent.Type.FBLoginRequestComplete);

        Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.FBLoginRequested });
        RunUntil(() => Object.FindObjectOfType<OverwritePlayerProgressController>() != null);
        // Cancelling leaves no popup, no completed login and no Facebook session.
        Object.FindObjectOfType<OverwritePlayerProgressController>().OnCancel();
        RunUntil(() => Object.FindObjectOfType<OverwritePlayerProgressController>() == null);
        Assert.Equal(0, UIManager.Instance.PopupCount);
        Assert.False(loggedIn);
        Assert.False(FB.IsLoggedIn);

        Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.FBLoginRequested });
        RunUntil(() => Object.FindObjectOfType<OverwritePlayerProgressController>() != null);
        Object.FindObjectOfType<OverwritePlayerProgressController>().Confirm();
        RunUntil(() => loggedIn);
        Assert.True(FB.IsLoggedIn);
        Assert.Equal(0, UIManager.Instance.PopupCount);
    }

    [Fact]
    public void AFacebookLoginIsKeptUntilLogoutSoTheNextStartIsLoggedIn()
    {
        StartGame();
        LogIn();
        string identity = GameManager.Instance.AuthManager.IdentityId;

        // StartAgain must come before the listener is added, since it replaces the Events
        // singleton and drops every listener registered earlier.
        StartAgain();
        bool loggedIn = false;
        Events.Instance.AddListener<AuthEvent>(e => loggedIn |= e.EventType == AuthEvent.Type.FBLoginRequestComplete);
        StartGame();
        RunUntil(() => loggedIn);
        Assert.True(GameManager.Instance.AuthManager.IsFacebookLoggedIn);
        Assert.Equal(identity, GameManager.Instance.AuthManager.IdentityId);

        GameManager.Instance.AuthManager.FacebookLogout();
        // Waiting for the identity to change makes sure the logout finished before the next start.
        RunUntil(() => GameManager.Instance.AuthManager.IdentityId != identity);
        StartAgain();
        StartGame();
        Assert.False(FB.IsLoggedIn);
    }

    [Fact]
    public void ALoginThatFailsPartWayClosesTheProcessingPopup()
    {
        StartGame();
        int errors = 0;
        Events.Instance.AddListener<TransactionErrorEvent>(e => errors++);
        // The Facebook profile comes without the player's names.
        string nameless = Path.Combine(DataPath, "NamelessUser.json");
        // EVTATIX_FB_USER names the profile file the test's Facebook login reads; this one has an
        // id and a single name only.
        File.WriteAllText(nameless, "{\"id\": \"100000000000001\", \"name\": \"Alex\"}");
        System.Environment.SetEnvironmentVariable("EVTATIX_FB_USER", nameless);
        try { RequestLoginUntilNoPopup(); }
        finally { System.Environment.SetEnvironmentVariable("EVTATIX_FB_USER", null); }
        // FB.LogOut clears the half-finished login before the next attempt.
        FB.LogOut();

        // Without the server, a new player's friends are not sent, and a player with progress gets no server progress.
        int port = Server.Port;
        Server.Stop();
        try
        {
            RequestLoginUntilNoPopup();
            // One TransactionErrorEvent from this login; the nameless login before it raised none.
            Assert.Equal(1, errors);
            FB.LogOut();
            PlayerPersistenceManager.Instance.ReportLevelCompleted(101, 1);
            RequestLoginUntilNoPopup();
            Assert.Equal(2, errors);
            Assert.False(FB.IsLoggedIn);
        }
        finally
        {
            // Restarting in finally keeps a running server for later tests.
            Server = StartServer(port);
        }
        Assert.False(GameManager.Instance.AuthManager.IsFacebookLoggedIn);
    }

    private static void RequestLoginUntilNoPopup()
    {
        // Raising the request opens one popup at once; waiting for zero popups shows a failed
        // login does not leave the processing popup open.
        Events.Instance.Raise(new AuthEvent { EventType = AuthEvent.Type.FBLoginRequested });
        Assert.Equal(1, UIManager.Instance.PopupCount);
        RunUntil(() => UIManager.Instance.PopupCount == 0);
    }

    // A new start of the program on this device: same data folder, nothing kept in memory.
    private static void StartAgain()
    {
        // Engine.Reset drops the scene objects; a new Events built through its non-public
        // constructor forgets all listeners, and clearing IsInitialized and the access token makes
        // the next start set up Facebook as on a first launch.
        Engine.Reset();
        typeof(Events).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
            .SetValue(null, System.Activator.CreateInstance(typeof(Events), true));
        typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
        typeof(AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
    }
}
