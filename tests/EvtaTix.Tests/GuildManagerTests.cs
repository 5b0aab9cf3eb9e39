/*
 * Checks that a player in no club finishes startup with no club on the server, in saved player
 * data or in the guild manager, and with no popup open.
 */
using Xunit;

public class GuildManagerTests : GameTest
{
    [Fact]
    public void AtSignInThePlayersGuildIsFetchedAndAPlayerInNoGuildHasNone()
    {
        bool unset = false;
        // The listener is added before StartGame so that an unset raised during startup is not
        // missed.
        Events.Instance.AddListener<GuildUnsetEvent>(e => unset = true);
        StartGame();
        RunUntil(() => unset);

        Assert.Null(Server.State.FindGuildOf(GameManager.Instance.AuthManager.IdentityId));
        Assert.Null(PlayerPersistenceManager.Instance.PlayerGuild);
        Assert.Null(GameManager.Instance.GuildManager.GetCurrentGuildEvent());
        Assert.Equal(0, UIManager.Instance.PopupCount);
    }
}
