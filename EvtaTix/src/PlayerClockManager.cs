using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's clock: the current server time, conversions from the server's epoch milliseconds,
/// countdown texts, and the time the player last played (kept in PlayerPrefs), from which
/// persistent PlayerClocks work out the time spent away.
/// </summary>
public class PlayerClockManager : SingletonGameObject<PlayerClockManager>
{
    private const string LAST_PLAYED_TIME_KEY = "LAST_PLAYED_TIME";

    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The server's current time, in UTC. The device clock stands in for it.
    /// </summary>
    public DateTime CurrentServerTime
    {
        get { return DateTime.UtcNow; }
    }

    /// <summary>
    /// Converts milliseconds since 1970-01-01 UTC to a UTC DateTime.
    /// </summary>
    public static DateTime DateTimeFromMillisFromEpoch(long millis)
    {
        return Epoch.AddMilliseconds(millis);
    }

    /// <summary>
    /// Formats a countdown as "mm:ss" under an hour, "hh:mm:ss" under a day, and "1d 02:03:04"
    /// beyond. A negative span shows as zero.
    /// </summary>
    public static string FormatTimeRemaining(TimeSpan timeRemaining)
    {
        if (timeRemaining < TimeSpan.Zero)
            timeRemaining = TimeSpan.Zero;

        if (timeRemaining.Days > 0)
            return string.Format("{0}d {1:00}:{2:00}:{3:00}", timeRemaining.Days, timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
        if (timeRemaining.Hours > 0)
            return string.Format("{0:00}:{1:00}:{2:00}", timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
        return string.Format("{0:00}:{1:00}", timeRemaining.Minutes, timeRemaining.Seconds);
    }

    /// <summary>
    /// The countdown text until the next life, given the server's time of the next life in epoch
    /// milliseconds.
    /// </summary>
    public static string GetFormattedTimeLeftForLives(long nextLifeTimeMillis)
    {
        DateTime now = Exists ? Instance.CurrentServerTime : DateTime.UtcNow;
        return FormatTimeRemaining(DateTimeFromMillisFromEpoch(nextLifeTimeMillis) - now);
    }

    /// <summary>
    /// When the player last played, as stored when the game last went to the background or quit.
    /// Without a stored time this is now, i.e. no time away.
    /// </summary>
    public DateTime GetLastPlayedTime()
    {
        long ticks;
        string stored = PlayerPrefs.GetString(LAST_PLAYED_TIME_KEY, string.Empty);
        if (long.TryParse(stored, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
            && ticks >= 0 && ticks <= DateTime.MaxValue.Ticks)
            return new DateTime(ticks, DateTimeKind.Utc);

        return CurrentServerTime;
    }

    private void StoreLastPlayedTime()
    {
        PlayerPrefs.SetString(LAST_PLAYED_TIME_KEY, CurrentServerTime.Ticks.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
            StoreLastPlayedTime();
    }

    private void OnApplicationQuit()
    {
        StoreLastPlayedTime();
    }
}
