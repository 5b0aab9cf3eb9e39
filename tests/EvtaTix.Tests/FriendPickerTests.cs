/*
 * Opens the friend picker after start and login, then checks whom it lists for each request type
 * and what mail the server state holds after submitting. Listed reads the row names in child
 * order, and MailTo counts mail to a Facebook id.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class FriendPickerTests : GameTest
{
    private const string Blake = "100000000000002", Casey = "100000000000003";

    private MFSController LogInAndOpenPicker(RequestType type)
    {
        StartGame();
        LogIn();
        return OpenPicker(type);
    }

    private static MFSController OpenPicker(RequestType type)
    {
        MFSController picker = UIManager.Instance.OpenPopup<MFSController>();
        picker.Init(type);
        return picker;
    }

    private static int MailTo(string facebookId) => Server.State.Mail.Count(mail => mail.ToFacebookId == facebookId);

    private static string[] Listed(MFSController picker) =>
        picker.GetComponentsInChildren<TileViewComponent>().Select(row => row.PlayerName.text).ToArray();

    [Fact]
    public void AskingForLivesListsTheFriendsAndSendsARequestToThoseSelected()
    {
        // Counts are taken first so that earlier mail isn't taken for this submit's.
        int blakeBefore = MailTo(Blake), caseyBefore = MailTo(Casey);
        MFSController picker = LogInAndOpenPicker(RequestType.Ask);
        TileViewComponent[] rows = picker.GetComponentsInChildren<TileViewComponent>();
        Assert.Equal(new[] { "Blake R", "Casey H" }, Listed(picker));
        // Every friend starts ticked.
        Assert.All(rows, row => Assert.True(row.Checkmark.isOn));

        // Unticking Casey's checkmark, which calls ToggleOne as the row's toggle does in the scene.
        rows[1].Checkmark.isOn = false;
        picker.ToggleOne(rows[1]);
        picker.OnSubmit();
        RunUntil(() => MailTo(Blake) > blakeBefore && UIManager.Instance.PopupCount == 0);

        Assert.Equal("Ask", Server.State.Mail.Last(mail => mail.ToFacebookId == Blake).RequestType);
        Assert.Equal(caseyBefore, MailTo(Casey));
    }

    [Fact]
    public void FriendsSentALifeRequestAreNotOfferedLivesAgainThatDay()
    {
        LogInAndOpenPicker(RequestType.Send).OnSubmit();
        // Sending to both makes both of them excluded friends.
        RunUntil(() => SocialManager.Instance.ExcludedFriends().Count == 2);

        // Excluded friends are left out of an ask but are still offered a club invite.
        Assert.Empty(Listed(OpenPicker(RequestType.Ask)));
        Assert.Equal(new[] { "Blake R", "Casey H" }, Listed(OpenPicker(RequestType.GuildInvite)));
    }

    [Fact]
    public void AFriendWhoseNameEndsInASpaceIsListedAsTheOthersAre()
    {
        string user = Path.Combine(DataPath, "FacebookUser.json");
        // The data folder is made here, since the base class only names it.
        Directory.CreateDirectory(DataPath);
        // Copies the bundled user file with one name given a trailing space and points
        // EVTATIX_FB_USER at the copy.
        File.WriteAllText(user, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "FacebookUser.json"))
            .Replace("\"Blake Rivers\"", "\"Blake Rivers \""));
        Environment.SetEnvironmentVariable("EVTATIX_FB_USER", user);
        try
        {
            Assert.Equal(new[] { "Blake R", "Casey H" }, Listed(LogInAndOpenPicker(RequestType.Ask)));
        }
        finally
        {
            // Cleared in finally, since an environment variable outlives the test in the process.
            Environment.SetEnvironmentVariable("EVTATIX_FB_USER", null);
        }
    }
}
