using System;
using System.Linq;
using EvtaTix.TransactionServer;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Role checks against the player's own membership, role frames, relative times and the bad
/// language filter that the club screens share.
/// </summary>
public static class GuildUtils
{
    private const string BAD_LANGUAGE_RESOURCE = "BadLanguage";

    private static string[] _badWords;

    /// <summary>
    /// The backing tint of a text the player must change.
    /// </summary>
    public static readonly Color ErrorColor = new Color(1f, 0.55f, 0.55f);

    private static string MyRole
    {
        get
        {
            PlayerGuild playerGuild = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild;
            return playerGuild != null ? playerGuild.GuildMember.Role : null;
        }
    }

    public static bool IAmGuildAdmin()
    {
        return IAmGuildLeader() || MyRole == GuildRole.CO_LEADER.ToString();
    }

    public static bool IAmGuildLeader()
    {
        return MyRole == GuildRole.LEADER.ToString();
    }

    public static bool IsApplicant(GuildMember member)
    {
        return member.Role == GuildRole.APPLICANT.ToString();
    }

    /// <summary>
    /// An applicant can be approved and a member made co-leader; leadership passes only through
    /// the leader's hand-over.
    /// </summary>
    public static bool IsPromotable(GuildRole role)
    {
        return role == GuildRole.MEMBER || role == GuildRole.APPLICANT;
    }

    public static bool IsDemotable(GuildRole role)
    {
        return role == GuildRole.CO_LEADER;
    }

    /// <summary>
    /// Anyone but the player and the leader.
    /// </summary>
    public static bool IsKickable(GuildMember member)
    {
        return member.UserId != SingletonGameObject<GameManager>.Instance.AuthManager.IdentityId &&
               member.Role != GuildRole.LEADER.ToString();
    }

    /// <summary>
    /// Shows the frame of the role (frames in GuildRole order) and hides the others; an unknown
    /// role shows none.
    /// </summary>
    public static void SetFrame(string role, Image[] frames)
    {
        for (int i = 0; i < frames.Length; i++)
        {
            frames[i].gameObject.SetActive(role == ((GuildRole)i).ToString());
        }
    }

    /// <summary>
    /// How long before the server's now the time was, in the largest whole unit: "just now",
    /// "5m ago", "3h ago", "2d ago".
    /// </summary>
    public static string TimeAgo(DateTime time)
    {
        TimeSpan ago = SingletonGameObject<PlayerClockManager>.Instance.CurrentServerTime - time;
        if (ago.TotalDays >= 1)
            return string.Format(ScriptLocalization.Get("Club_Days_Ago"), (int)ago.TotalDays);
        if (ago.TotalHours >= 1)
            return string.Format(ScriptLocalization.Get("Club_Hours_Ago"), (int)ago.TotalHours);
        if (ago.TotalMinutes >= 1)
            return string.Format(ScriptLocalization.Get("Club_Minutes_Ago"), (int)ago.TotalMinutes);
        return ScriptLocalization.Get("Club_Just_Now");
    }

    /// <summary>
    /// True when a word of the text is on the list in Resources/BadLanguage (one word a line),
    /// whatever its case.
    /// </summary>
    public static bool HasBadLanguage(string text)
    {
        if (_badWords == null)
        {
            _badWords = Resources.Load<TextAsset>(BAD_LANGUAGE_RESOURCE).text
                .Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        }

        return text.Split(' ', '\t', '\n', '.', ',', '!', '?', ';', ':')
            .Any(word => _badWords.Contains(word, StringComparer.OrdinalIgnoreCase));
    }

    public static void SetBackingColor(Image backing, Color color)
    {
        backing.color = color;
    }
}
