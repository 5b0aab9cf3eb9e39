/*
 * Client-side state and request hub for guild features. Most public methods pass a request to the
 * GuildTransactionManager singleton along with a callback. On failure the callback logs and raises
 * a TransactionErrorEvent in the Guild context; on success it stores the parsed JSON here or on
 * PlayerPersistenceManager.PlayerGuild and raises a matching event for the UI. SetGuild and
 * UnsetGuild are where guild membership is entered and left, and a guild-context 403 comes back
 * through OnTransactionError to re-read membership. Event lives, leaderboards, inventory and
 * member scores all read the current guild event, so FetchCurrentGuildEvent must have set it
 * first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using I2.Loc;
using Newtonsoft.Json;
using EvtaTix.Constants;
using EvtaTix.LocalDataCache;
using EvtaTix.Store;
using EvtaTix.TransactionServer;
using EvtaTix.Utilities;
using Cymetec;
using UnityEngine;

/// <summary>
/// The constructor subscribes to transaction errors and event expiry once, so an instance reacts to
/// those events from the moment it is created.
/// </summary>
public class GuildManager
{
    public static readonly int MAX_GUILD_SIZE = 30;
    /// <summary>
    /// Creator id that marks server-generated chat messages. Their bodies are rebuilt from
    /// templates in OnFetchGuildMessages, and they are left out of the member lookup, since no
    /// member has this id.
    /// </summary>
    public static readonly string GUILD_SYSTEM_MESSAGE = "SYSTEM";
    public static readonly int MAX_GUILD_ICON = 15;
    /// <summary>
    /// Joined with an icon name to form an icon key, in the same way the role prefix below forms
    /// role localization keys.
    /// </summary>
    public static readonly string GUILD_ICON_PREFIX = "GUILD_ICON_";
    /// <summary>
    /// Joined with a GuildRole name to make a localization key; for example a role of "LEADER"
    /// gives "GUILD_ROLE_LEADER".
    /// </summary>
    public static readonly string GUILD_ROLE_PREFIX = "GUILD_ROLE_";
    public static readonly int MIN_GUILD_LEVEL= 45;
    
    /// <summary>
    /// The handlers stay registered for the life of the instance, so guild errors and event expiry
    /// are handled even when no guild screen is open.
    /// </summary>
    public GuildManager()
    {
        Events.Instance.AddListener<TransactionErrorEvent>(OnTransactionError);
        Events.Instance.AddListener<GuildEventExpiredEvent>(OnGuildEventExpiredEvent);
    }

    /// <summary>
    /// Null until a member fetch or guild creation fills it, and set back to null by UnsetGuild and
    /// ClearMembers. GetGuildMember, PromoteGuildMemberToLeader, GuildLeaderQuitGuild,
    /// OnFetchGuildMember and the score update all dereference it without a null check, so members
    /// must be loaded before those are used.
    /// </summary>
    public List<GuildMember> GuildMembers { get; private set; }
    /// <summary>
    /// Kept newest first: merges re-sort by CreationTimeMillis descending, and posted messages are
    /// inserted at index 0.
    /// </summary>
    public List<GuildMessage> GuildMessages { get; private set; }
    public List<GuildDMSummary> GuildDMSummaries { get; private set; }
    public List<GuildDM> GuildDMs { get; private set; }
    public List<GuildData> SearchResults { get; private set; }
    public List<GuildRankData> GuildRanks { get; private set; }
    public GuildData SuggestedGuild { get; private set; }

    /// <summary>
    /// Null when there is no event. It is set either to the local tutorial event or to one parsed
    /// from the server, and it is cleared at the start of every FetchCurrentGuildEvent.
    /// </summary>
    private GuildEvent CurrentGuildEvent { get; set; }

    /// <summary>
    /// A value of 0 means guilds are not gated behind a level.
    /// </summary>
    public int OpenGuildsAtLevelId { get; set; }
    
    /// <summary>
    /// True only when the guild token balance is nonzero and either there is no gate level or the
    /// gate level is completed. For example, with a balance of 1 and OpenGuildsAtLevelId 0 this is
    /// true without checking any level.
    /// </summary>
    public bool CanPlayerParticipateInGuilds=>
            GameStoreData.Instance.GetItemBalance(Constants.GuildToken)!=0&&
            (OpenGuildsAtLevelId == 0 || SingletonGameObject<PlayerPersistenceManager>.Instance.HasPlayerCompletedLevel(OpenGuildsAtLevelId));

    /// <summary>
    /// The result goes to OnPlayerGetGuild, which sets or unsets the guild and raises the full set
    /// of guild events.
    /// </summary>
    public void GetPlayerGuild()
    {
        SingletonGameObject<GuildTransactionManager>.Instance.GetPlayerGuild(OnPlayerGetGuild);
    }

    /// <summary>
    /// Same request as GetPlayerGuild, but handled by OnRefreshPlayerGuild, which updates state
    /// without raising GuildSetEvent or GuildUnsetEvent and without fetching the event. The
    /// callback runs after the handler whether the request succeeded or not.
    /// </summary>
    public void RefreshPlayerGuild(Action callback)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.GetPlayerGuild((result) =>
        {
            OnRefreshPlayerGuild(result);
            callback?.Invoke();
        });
    }

    public void FetchGuildMembers(string guildID)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildMembers(guildID, OnFetchGuildMembers);
    }
    
    /// <summary>
    /// Reads PlayerGuild.Guild.ID directly, so the player must already have a guild set.
    /// </summary>
    public void FetchGuild()
    {
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuild(SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild.ID, OnFetchGuild);
    }

    public void FetchGuildMember(string guildID, string memberID)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildMember(guildID, memberID, OnFetchGuildMember);
    }

    /// <summary>
    /// The offset is a message creation time in milliseconds. OnFetchGuildMessages may call back
    /// into this with an earlier offset to fetch the next page.
    /// </summary>
    public void FetchGuildMessages(long messageOffset)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildMessages(messageOffset, OnFetchGuildMessages);
    }
    
    public void FetchGuildDirectMessageSummaries()
    {
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildDirectMessageSummaries(OnFetchGuildDirectMessageSummaries);
    }

    public void FetchGuildDirectMessages(string recipientID)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildDirectMessages(recipientID, OnFetchGuildDirectMessages);
    }
    
    public void MarkReadGuildDirectMessages(List<string> messageIds)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.MarkReadGuildDirectMessages(messageIds, OnMarkReadGuildDirectMessages);
    }

    public void ChangeGuildMemberRole(string memberID, string role)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.ChangeGuildMemberRole(memberID, role, OnChangeGuildMemberRole);
    }

    /// <summary>
    /// On success the player is demoted to CO_LEADER both on PlayerGuild and in the cached member
    /// list, and the target becomes LEADER. Roles are stored as GuildRole names, such as
    /// "CO_LEADER". Both members must be present in GuildMembers, because Find's result is written
    /// to without a null check.
    /// </summary>
    public void PromoteGuildMemberToLeader(string memberID)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.PromoteGuildLeader(memberID, (result) =>
        {
            if (!result.Successful)
            {
                string message = "Error updating promoting member to guild leader:" + result.StatusCode + " - " + result.Data;
                DebugLog.LogError(message);
                Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
            }
            else
            {
                //  set our member role to CoLeader
                SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.GuildMember.Role = Enum.GetName(typeof(GuildRole), GuildRole.CO_LEADER);

                var thisMember = GuildMembers.Find((GuildMember member) => member.UserId == SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.GuildMember.UserId);
                thisMember.Role = Enum.GetName(typeof(GuildRole), GuildRole.CO_LEADER);

                var newLeader = GuildMembers.Find((GuildMember member) => member.UserId == memberID);
                newLeader.Role = Enum.GetName(typeof(GuildRole), GuildRole.LEADER);
                Events.Instance.Raise(new GuildMemberRoleEvent { GuildMember = newLeader });
            }
        });
    }

    /// <summary>
    /// CurrentGuildEvent must be set; offline events have no server leaderboard, so no request is
    /// made for them.
    /// </summary>
    public void FetchGuildEventLeaderboard(String eventId)
    {
        if (CurrentGuildEvent.IsOfflineEvent)
            return;
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildEventLeaderboard(eventId, OnFetchGuildEventLeaderboard);
    }

    /// <summary>
    /// Same gate as the leaderboard fetch: an event must be set, and offline events skip the
    /// request.
    /// </summary>
    public void FetchGuildEventLeaderboardRank(String eventId)
    {
        if (CurrentGuildEvent.IsOfflineEvent)
            return;
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildEventLeaderboardRank(eventId, OnFetchGuildEventLeaderboardRank);
    }
    
    public void FetchGuildDirectMessagesCount()
    {
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildDirectMessagesCount(OnFetchGuildDirectMessagesCount);
    }

    /// <summary>
    /// On success the body is the count as text. Assigning UnreadDmCount also raises
    /// GuildDMCountUpdateEvent.
    /// </summary>
    private void OnFetchGuildDirectMessagesCount(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error fetching guild direct message count:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            UnreadDmCount = Convert.ToInt32(result.Data);
        }
    }

    /// <summary>
    /// After a successful mark-read, the unread count is requested again so the badge reflects the
    /// server's count, not a local guess.
    /// </summary>
    private void OnMarkReadGuildDirectMessages(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error marking guild direct messages as read:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            FetchGuildDirectMessagesCount();
        }
    }
    
    /// <summary>
    /// Replaces GuildRanks wholesale. GuildRankEvent is raised before PlayerGuild.Rank is updated,
    /// so listeners reading that rank at that moment still see the previous value. A guild missing
    /// from the list gets rank 0 and score 0.
    /// </summary>
    private void OnFetchGuildEventLeaderboard(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error fetching guild event leaderboard:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            GuildRanks = JsonConvert.DeserializeObject<List<GuildRankData>>(result.Data);
            Events.Instance.Raise(new GuildRankEvent());
            int guildRank = GetGuildRank(SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild.ID);
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Rank = guildRank;
            AnalyticsService.Instance.SetDeviceProperty("guild_score", GetGuildScore(SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild.ID));
            AnalyticsService.Instance.SetDeviceProperty("guild_rank", guildRank);
        }
    }

    /// <summary>
    /// A successful response may be 204 with no body; in that case the stored rank is left as it
    /// was rather than parsed from empty data.
    /// </summary>
    private void OnFetchGuildEventLeaderboardRank(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error fetching guild event leaderboard rank:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            if (result.StatusCode == 204) //  NO CONTENT
                return;
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Rank = Convert.ToInt32(result.Data);
            AnalyticsService.Instance.SetDeviceProperty("guild_rank", result.Data);
        }
    }

    /// <summary>
    /// The callback receives false after the error event on failure, and true only after the new
    /// life count is applied. ParseEventLivesResponse needs CurrentGuildEvent to be set.
    /// </summary>
    public void ConsumeEventLife(Action<bool> successCallback)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.ConsumeGuildEventLife((result) =>
        {
            if (!result.Successful)
            {
                string message = "Failed to consume life:" + result.StatusCode + " - " + result.Data;
                DebugLog.LogError(message);
                Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
                successCallback(false);
            }
            else
            {
                ParseEventLivesResponse(result.Data);
                successCallback(true);
            }
        });
    }

    /// <summary>
    /// Clearing first means a gated player, a 204, a parse failure or an event that has not started
    /// all leave no current event. The tutorial event, when available, wins and no server request
    /// is made.
    /// </summary>
    public void FetchCurrentGuildEvent()
    {
        CurrentGuildEvent = null;
        
        if (!CanPlayerParticipateInGuilds)
            return;

        GuildEvent tutorialGuildEvent = GetTutorialEvent();
        if (tutorialGuildEvent != null)
        {
            CurrentGuildEvent = tutorialGuildEvent;
            Events.Instance.Raise(new UpdatedGuildEventListEvent());
            return;
        }

        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildEvent((result) =>
        {
            if (!result.Successful)
            {
                string message = "Error fetching guild event:" + result.StatusCode + " - " + result.Data;
                DebugLog.LogError(message);
                Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
            }
            else
            {
                // A 204 returns before analytics are touched and without raising
                // UpdatedGuildEventListEvent.
                if (result.StatusCode == 204) //  NO CONTENT
                    return;

                // Event analytics are reset before parsing, so any early return below leaves them
                // reporting no active event.
                AnalyticsService.Instance.SetDeviceProperty("guild_event_active", false);
                AnalyticsService.Instance.ClearDeviceProperty("guild_event_expires");
                AnalyticsService.Instance.ClearDeviceProperty("guild_event_id");
                AnalyticsService.Instance.ClearDeviceProperty("guild_event_region_id");
                AnalyticsService.Instance.ClearDeviceProperty("guild_event_name");
                
                try
                {
                    // Any exception while parsing or building the event lands in the catch below.
                    // Every return inside this try exits the callback, so
                    // UpdatedGuildEventListEvent is raised only when an event was set.
                    EvtaTix.TransactionServer.GuildEvent remoteGuildEvent = JsonConvert.DeserializeObject<EvtaTix.TransactionServer.GuildEvent>(result.Data);

                    int regionId;
                    // The server sends the region id as text; it must parse as an int to look up
                    // localized region names.
                    if (!int.TryParse(remoteGuildEvent.RegionId, out regionId))
                    {
                        DebugLog.LogError("Error parsing region id for remote event: " + result.Data);
                        return;
                    }
                    
                    RegionData eventRegion = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(regionId);
                    if (eventRegion == null)
                    {
                        DebugLog.LogError("Error getting region id for remote event: " + regionId);
                        return;
                    }

                    // Start and end are epoch milliseconds, converted through PlayerClockManager
                    // and compared with DateTime.UtcNow.
                    DateTime startTime = PlayerClockManager.DateTimeFromMillisFromEpoch(remoteGuildEvent.StartTimeMillis);
                    DateTime endTime = PlayerClockManager.DateTimeFromMillisFromEpoch(remoteGuildEvent.EndTimeMillis);

                    if (DateTime.UtcNow < startTime)
                    {
                        //  event has not started yet
                        return;
                    }
                    // This branch does nothing, so an event already past its end time is still set
                    // as current, and its end time is passed to the expiration check below.
                    if (DateTime.UtcNow > endTime)
                    {
                        //  event has expired    
                    }
                    
                    CurrentGuildEvent = new GuildEvent(remoteGuildEvent, ScriptLocalization.Get(eventRegion.Name), ScriptLocalization.Get(eventRegion.Description));

                    AnalyticsService.Instance.SetDeviceProperty("guild_event_active", true);
                    AnalyticsService.Instance.SetDeviceProperty("guild_event_expires", CurrentGuildEvent.ExpirationTime.ToString("o"));
                    AnalyticsService.Instance.SetDeviceProperty("guild_event_id", CurrentGuildEvent.ID);
                    AnalyticsService.Instance.SetDeviceProperty("guild_event_region_id", CurrentGuildEvent.RegionID);
                    AnalyticsService.Instance.SetDeviceProperty("guild_event_name", CurrentGuildEvent.Name);

                    // Hands the end time to PlayerPersistenceManager, which owns the expiration
                    // check for this event.
                    SingletonGameObject<PlayerPersistenceManager>.Instance.CheckForGuildEventExpiration(endTime);
                    // The server's event comes without its lives (0 here), so they are asked for at once.
                    FetchCurrentGuildEventLives();
                }
                catch (Exception e)
                {
                    DebugLog.LogError("Error parsing guild event:" + e.Message);
                    return;
                }
                Events.Instance.Raise(new UpdatedGuildEventListEvent());
            }
        });
    }

    /// <summary>
    /// Returns null when the tutorial quest is completed, expired, or its region is unknown, and
    /// FetchCurrentGuildEvent then falls back to the server. A completed tutorial has its quest
    /// claim reported if it is not already claimed.
    /// </summary>
    private GuildEvent GetTutorialEvent()
    {
        if (HasPlayerCompletedTutorialEvent())
        {
            if(!SingletonGameObject<PlayerPersistenceManager>.Instance.HasClaimedQuest(Constants.GuildTutorialEventQuestId))
                SingletonGameObject<PlayerPersistenceManager>.Instance.ReportClaimQuest(Constants.GuildTutorialEventQuestId);
            
            return null;
        }
        
        //  check for expiration date
        DateTime expiration;
        // The expiration is stored the first time it is checked, so the tutorial window counts
        // from the player's first check, not from each launch. It is written and read in the
        // invariant culture, so a change of the device's locale reads the same date.
        if (PlayerKeyValue.HasDataForKey(PlayerKeyValue.Key.TutorialEventExpiration))
        {
            expiration = Convert.ToDateTime(PlayerKeyValue.GetStringValue(PlayerKeyValue.Key.TutorialEventExpiration), CultureInfo.InvariantCulture);    
        }
        else
        {
            expiration = DateTime.UtcNow + Constants.GuildTutorialEventDuration;
            PlayerKeyValue.SetStringValue(PlayerKeyValue.Key.TutorialEventExpiration, expiration.ToString(CultureInfo.InvariantCulture));
        }

        // Once the stored window has passed, the tutorial is no longer offered, even if its quest
        // was never completed.
        if (DateTime.UtcNow > expiration)
            return null;
        
        // Without region data there are no localized names to show, so no tutorial event is built.
        RegionData eventRegion = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(Constants.GuildTutorialEventRegionId);
        if (eventRegion == null)
            return null;

        GuildEvent localGuildEvent = new GuildEvent(
            Constants.GuildTutorialEventId, 
            ScriptLocalization.Get(eventRegion.Name), 
            ScriptLocalization.Get(eventRegion.Description),
            Constants.GuildTutorialEventRegionId,
            expiration);
        return localGuildEvent;
    }

    private bool HasPlayerCompletedTutorialEvent()
    {
        return SingletonGameObject<PlayerPersistenceManager>.Instance.HasCompletedQuest(Constants.GuildTutorialEventQuestId);
    }

    /// <summary>
    /// Returns null while the guild feature gate is off, even when CurrentGuildEvent holds an
    /// event.
    /// </summary>
    public GuildEvent GetCurrentGuildEvent()
    {
        if (!SingletonGameObject<GameManager>.Instance.FeatureGates.EnableGuilds)
            return null;

        return CurrentGuildEvent;
    }

    /// <summary>
    /// CurrentGuildEvent must be set. On success the server's inventory is applied, lives are set
    /// to the maximum locally, and the refill time is reset to DateTime.MinValue.
    /// </summary>
    public void RequestRefillLivesBundle()
    {
        SingletonGameObject<GuildTransactionManager>.Instance.RequestRefillGuildEventLife(result =>
        {
            if (!result.Successful)
            {
                DebugLog.LogError("Failed to apply refill guild lives bundle");
                Events.Instance.Raise(new TransactionErrorEvent());
                return;
            }
                
            // Template for DeserializeAnonymousType; only playerInventory is read, and it is
            // serialized back to JSON because ParsePlayerInventory takes a string.
            var definition = new { playerInventory = new Dictionary<string, object>() };
            var response = JsonConvert.DeserializeAnonymousType(result.Data, definition);
            SingletonGameObject<PlayerPersistenceManager>.Instance.ParsePlayerInventory(JsonConvert.SerializeObject(response.playerInventory));
            
            CurrentGuildEvent.CurrentLives = Constants.GuildEventMaxLives;
            CurrentGuildEvent.NextLifeRefillTime = DateTime.MinValue;
            Events.Instance.Raise(new GuildLivesUpdatedEvent());
            
            AnalyticsManager.TrackGameTransaction("guild_refill_lives", Constants.RefillEventLivesBundleId, result.ID, Constants.RefillEventLivesBundleId, 1, 0);
        });
    }
    
    /// <summary>
    /// Logs and returns instead of sending a request, because the response handler writes into
    /// CurrentGuildEvent.
    /// </summary>
    public void FetchCurrentGuildEventLives()
    {
        if (CurrentGuildEvent == null)
        {
            DebugLog.LogError("Trying to fetch current event lives but no event set");
            return;
        }
        
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildEventLives(result =>
        {
            if (!result.Successful)
            {
                DebugLog.LogError("Failed to update guild event lives: " + result.StatusCode);
                Events.Instance.Raise(new TransactionErrorEvent());
                return;
            }
            
            ParseEventLivesResponse(result.Data);
        });
    }

    /// <summary>
    /// The MinValue fields in the template only fix the property types for
    /// DeserializeAnonymousType. The refill time is updated only for a positive timestamp; for
    /// example, 0 leaves the previous NextLifeRefillTime in place while the life count is still
    /// replaced.
    /// </summary>
    public void ParseEventLivesResponse(string json)
    {
        var definition = new { currentNumLives = int.MinValue, nextLifeTimeMillis = long.MinValue };
        var response = JsonConvert.DeserializeAnonymousType(json, definition);

        CurrentGuildEvent.CurrentLives = response.currentNumLives;
        if (response.nextLifeTimeMillis > 0)
        {
            CurrentGuildEvent.NextLifeRefillTime = PlayerClockManager.DateTimeFromMillisFromEpoch(response.nextLifeTimeMillis);
        }
        
        Events.Instance.Raise(new GuildLivesUpdatedEvent());
    }

    /// <summary>
    /// The suggestion is requested for the player's current localization language code.
    /// </summary>
    public void FetchSuggestedGuild()
    {
        SingletonGameObject<GuildTransactionManager>.Instance.FetchSuggestedGuild(LocalizationManager.CurrentLanguageCode, OnFetchSuggestedGuild);
    }

    public void CreateGuild(string guildName, string description, string icon, string language, bool isOpen)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.CreateGuild(guildName, description, icon, language, isOpen, OnCreateGuild);
    }

    public void Search(string guildName)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.SearchGuild(guildName, OnSearch);
    }

    public void PostGuildMessage(string message)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.PostGuildMessage(message, OnPostGuildMessage);
    }

    public void PostGuildDirectMessage(string recipientID, string message)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.PostGuildDirectMessage(recipientID, message, OnPostGuildDirectMessage);
    }

    public void JoinGuild(string guildID)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.JoinGuild(guildID, OnJoinGuild);
    }

    /// <summary>
    /// Deletes the given member, and on success clears the whole local guild. It is therefore meant
    /// for the player's own id; KickFromGuild uses the same server call but keeps the guild.
    /// </summary>
    public void QuitGuild(string memberID)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.DeleteGuildMember(memberID, OnQuitGuild);
    }

    /// <summary>
    /// The guild is deleted when the leader is the only member, or when everyone else is an
    /// applicant. For example, 4 members with 3 applicants gives 3 + 1 == 4, so the guild is
    /// deleted. Otherwise the server picks a new leader first, and the player then quits with their
    /// identity id.
    /// </summary>
    public void GuildLeaderQuitGuild()
    {
        if (GuildMembers.Count == 1 || //  member is only member
                //  member is the only non applicant
                GuildMembers.Count(x => x.Role == Enum.GetName(typeof(GuildRole), GuildRole.APPLICANT)) + 1 == GuildMembers.Count)
        {
            SafeDeleteGuild();
        }
        else
        {
            SingletonGameObject<GuildTransactionManager>.Instance.AutoPromoteGuildLeader(promoteResult =>
            {
                if (!promoteResult.Successful)
                {
                    // A 412 from auto-promotion means only applicants remain, so deletion is used
                    // instead of reporting an error.
                    if (promoteResult.StatusCode == 412) //  only applicants left, delete guild
                        SafeDeleteGuild();
                    else
                    {
                        string message = "Error auto promoting guild leader:" + promoteResult.StatusCode + " - " + promoteResult.Data;
                        DebugLog.LogError(message);
                        Events.Instance.Raise(new TransactionErrorEvent(message, promoteResult.StatusCode, ErrorContext.Guild));    
                    }
                }
                else
                {
                    QuitGuild(SingletonGameObject<GameManager>.Instance.AuthManager.IdentityId);
                }
                
            });
        }
    }

    /// <summary>
    /// On success this clears local guild state exactly like a normal delete.
    /// </summary>
    public void SafeDeleteGuild()
    {
        SingletonGameObject<GuildTransactionManager>.Instance.SafeDeleteGuild(deleteResult =>
        {
            if (!deleteResult.Successful)
            {
                string message = "Error safe deleting guild:" + deleteResult.StatusCode + " - " + deleteResult.Data;
                DebugLog.LogError(message);
                Events.Instance.Raise(new TransactionErrorEvent(message, deleteResult.StatusCode, ErrorContext.Guild));
            }
            else
            {
                UnsetGuild();
            }
        });
    }

    public void DeleteGuild()
    {
        SingletonGameObject<GuildTransactionManager>.Instance.DeleteGuild(OnDeleteGuild);
    }

    public void KickFromGuild(string memberID)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.DeleteGuildMember(memberID, OnKickFromGuild);
    }

    public void UpdateMemberDescription(string input)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.UpdateGuildMemberDescription(input, OnUpdateMemberDescription);
    }

    public void UpdateGuild(string description, string icon, string languageCode, bool isOpen, string motd)
    {
        SingletonGameObject<GuildTransactionManager>.Instance.EditGuild(description, icon, languageCode, isOpen, motd, OnUpdateGuild);
    }

    private void OnUpdateGuild(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error updating guild:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            // The response is the full updated guild, which replaces the stored one.
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild = JsonConvert.DeserializeObject<GuildData>(result.Data);
            Events.Instance.Raise(new GuildUpdateEvent());
        }
    }

    private void OnUpdateMemberDescription(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error updating guild member description:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            // The response replaces the player's whole GuildMember object, not just its
            // description.
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.GuildMember = JsonConvert.DeserializeObject<GuildMember>(result.Data);
        }
    }

    private void OnChangeGuildMemberRole(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error updating guild member role:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            // The cached GuildMembers list is not changed here; listeners get the updated member
            // from the event.
            GuildMember member = JsonConvert.DeserializeObject<GuildMember>(result.Data);
            Events.Instance.Raise(new GuildMemberRoleEvent { GuildMember = member });
        }
    }

    private void OnQuitGuild(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error deleting guild member:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            UnsetGuild();
        }
    }

    private void OnDeleteGuild(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error deleting guild:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            UnsetGuild();
        }
    }

    private void OnKickFromGuild(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error kicking guild member:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            // The event carries no member and GuildMembers is not modified, so listeners need to
            // refetch or adjust the list themselves.
            Events.Instance.Raise(new GuildMemberRoleEvent());
        }
    }

    private void OnJoinGuild(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error joining guild:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            // Joining goes through SetGuild with events enabled, which also triggers the event
            // fetch outside the startup scene.
            var playerGuild = JsonConvert.DeserializeObject<PlayerGuild>(result.Data);
            SetGuild(playerGuild);
        }
    }

    private void OnFetchSuggestedGuild(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error fetching suggested guild:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            // 204 means there is no suggestion, so any earlier suggestion is cleared.
            if (result.StatusCode == 204) // no suggestion
                SuggestedGuild = null;
            else
                SuggestedGuild = JsonConvert.DeserializeObject<GuildData>(result.Data);
        }
    }

    private void OnFetchGuild(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error fetching guild:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            var guild = JsonConvert.DeserializeObject<GuildData>(result.Data);
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild = guild;
            Events.Instance.Raise(new GuildUpdateEvent());
        }
    }

    private void OnPostGuildMessage(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error posting message:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            var guildMessage = JsonConvert.DeserializeObject<GuildMessage>(result.Data);
            // Inserting at the front keeps the newest-first order. GuildMessages must already be
            // loaded.
            GuildMessages.Insert(0, guildMessage);
            Events.Instance.Raise(new GuildMessageEvent { Message = guildMessage });
        }
    }

    private void OnPostGuildDirectMessage(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error posting message:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            var guildMessage = JsonConvert.DeserializeObject<GuildDM>(result.Data);
            // Inserted at the front of the DM list; GuildDMs must already be loaded.
            GuildDMs.Insert(0, guildMessage);
            Events.Instance.Raise(new GuildDMEvent { Message = guildMessage });
        }
    }

    private void OnSearch(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Search failed:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            SearchResults = JsonConvert.DeserializeObject<List<GuildData>>(result.Data);
            Events.Instance.Raise(new GuildSearchEvent());
        }
    }

    private void OnCreateGuild(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error creating Guild:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            // Template for DeserializeAnonymousType. The inventory is nested one level under
            // playerInventory and is serialized back to JSON for ParsePlayerInventory.
            var definition = new
                { guild = new GuildData(), guildMember = new GuildMember(), playerInventory = new { inventory = new Dictionary<string, int>() } };
            var response = JsonConvert.DeserializeAnonymousType(result.Data, definition);
            
            // The creation bundle is applied locally before the server's inventory is parsed.
            GameStoreData.Instance.ApplyBundle(Constants.GuildCreateBundleId);
            AnalyticsManager.TrackGameTransaction("create_club", Constants.GuildCreateBundleId, result.ID, Constants.GuildCreateBundleId, 1, 0);
            SingletonGameObject<PlayerPersistenceManager>.Instance.ParsePlayerInventory(JsonConvert.SerializeObject(response.playerInventory));
            
            // The creator is the only member, so the list is seeded here and member lookups work
            // without a fetch.
            GuildMembers = new List<GuildMember> { response.guildMember };
            SetGuild(new PlayerGuild { GuildMember = response.guildMember, Guild = response.guild });
        }
    }

    private void OnFetchGuildMessages(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error fetching messages for " + SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild.ID + ":" +
                             result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            List<GuildMessage> newMessages = JsonConvert.DeserializeObject<List<GuildMessage>>(result.Data);
            foreach (GuildMessage messageData in newMessages)
            {
                // Only system messages are rewritten; member messages keep their text as sent.
                if (messageData.CreatorUserID != GUILD_SYSTEM_MESSAGE)
                    continue;

                // The template comes either pre-parsed or as JSON in Body. Its id is a
                // localization key, and its tokens are replaced with parameter values.
                MessageTemplate messageTemplate = messageData.BodyTemplate ?? JsonConvert.DeserializeObject<MessageTemplate>(messageData.Body);

                string newBody = ScriptLocalization.Get(messageTemplate.TemplateId);
                if (messageTemplate.Parameters.TryGetValue("MEMBER_NAME", out string memberName))
                    newBody = newBody.Replace(Constants.PLAYER_NAME_TOKEN, memberName);
                // NEW_ROLE and MEMBER_ROLE both fill GUILD_ROLE_TOKEN. Replace changes every
                // occurrence, so when both are present NEW_ROLE wins and MEMBER_ROLE finds nothing
                // left to replace.
                if (messageTemplate.Parameters.TryGetValue("NEW_ROLE", out string newRole))
                    newBody = newBody.Replace(Constants.GUILD_ROLE_TOKEN, ScriptLocalization.Get(GUILD_ROLE_PREFIX + newRole));
                if (messageTemplate.Parameters.TryGetValue("MEMBER_ROLE", out string memberRole))
                    newBody = newBody.Replace(Constants.GUILD_ROLE_TOKEN, ScriptLocalization.Get(GUILD_ROLE_PREFIX + memberRole));
                
                messageData.Body = newBody;
            }
            
            // Pages are merged by message ID, so overlapping pages do not duplicate entries, and
            // the merged list is re-sorted newest first.
            if (GuildMessages == null)
            {
                GuildMessages = newMessages;
            }
            else
            {
                foreach (GuildMessage entry in newMessages)
                {
                    if (!GuildMessages.Exists(item => item.ID == entry.ID))
                        GuildMessages.Add(entry);
                }

                GuildMessages = GuildMessages.OrderByDescending(item => item.CreationTimeMillis).ToList();
            }

            bool listComplete;
            
            // An empty page ends paging: the offset is reset, the UI is told not to scroll to the
            // end, and the member check is skipped.
            if (newMessages.Count == 0)
            {
                _messageOffset = 0;
                Events.Instance.Raise(new GuildMessageEvent
                {
                    ScrollToEnd = false
                });
                return;
            }

            // A bound of 0 means it has not been set yet, so the first non-empty merge seeds both
            // bounds from the newest and oldest held messages.
            if (_latestOffset == 0)
            {
                _latestOffset = GuildMessages[0].CreationTimeMillis;
            }

            if (_earliestOffset == 0)
            {
                _earliestOffset = GuildMessages[GuildMessages.Count - 1].CreationTimeMillis;
            }

            // If a full page still ends newer than the newest message held before, the page may
            // not reach the held messages. Another page is requested from that last message's
            // time; MessageOffset's setter only lets it move earlier.
            if (_latestOffset < newMessages[newMessages.Count - 1].CreationTimeMillis &&
                newMessages.Count >= GuildTransactionManager.GUILD_MESSAGE_PAGE_SIZE)
            {
                MessageOffset = newMessages[newMessages.Count - 1].CreationTimeMillis;
                FetchGuildMessages(_messageOffset);
            }
            else
            {
                // Paging is done, so the offset is cleared and both bounds are recomputed from the
                // merged list.
                _messageOffset = 0;
                _latestOffset = GuildMessages[0].CreationTimeMillis;
                _earliestOffset = GuildMessages[GuildMessages.Count - 1].CreationTimeMillis;

                // Authors missing from GuildMembers trigger a member fetch. In that case
                // GuildMessageEvent is raised by OnRefreshFromMessages instead of here.
                CheckForMissingMembers(
                    GuildMessages
                        .Select(x => x.CreatorUserID)
                        .Where(x => x != GUILD_SYSTEM_MESSAGE)
                        .Distinct()
                        .ToList(),
                    OnRefreshFromMessages, out listComplete);

                if (listComplete)
                    Events.Instance.Raise(new GuildMessageEvent());
            }
        }
    }
    
    private void OnFetchGuildDirectMessages(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error fetching direct message for " + SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.GuildMember.UserId + ":" +
                             result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            GuildDMs = JsonConvert.DeserializeObject<List<GuildDM>>(result.Data);
            Events.Instance.Raise(new GuildDMEvent());
        }
    }
    
    private void OnFetchGuildDirectMessageSummaries(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error fetching direct message summary for " + SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.GuildMember.UserId + ":" +
                             result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            GuildDMSummaries = JsonConvert.DeserializeObject<List<GuildDMSummary>>(result.Data);
            // The unread total is the sum over conversations; for example, summaries with 2 and 3
            // unread give 5. The setter raises the count event.
            UnreadDmCount = GuildDMSummaries.Aggregate(0, (current, summary) => current + summary.unreadMessageCount);

            // Friends missing from the member list trigger a fetch, and GuildDMEvent then comes
            // from OnRefreshFromSummary.
            CheckForMissingMembers(
                GuildDMSummaries.Select(x => x.FriendID).ToList(),
                OnRefreshFromSummary,
                out bool listComplete);
            if(listComplete)
                Events.Instance.Raise(new GuildDMEvent());
        }
    }

    /// <summary>
    /// listComplete is true only when every id in userIds is already in GuildMembers. Otherwise a
    /// one-shot GuildMemberEvent listener is added and the full member list is fetched; the
    /// listener removes itself when it runs. If members are unknown (null), a fetch always happens.
    /// </summary>
    private void CheckForMissingMembers(List<string> userIds, Events.EventDelegate<GuildMemberEvent> callback, out bool listComplete)
    {
        // Null members means nothing is known, so no comparison is made.
        if (GuildMembers == null)
        {
            listComplete = false;
            Events.Instance.AddListener(callback);
            FetchGuildMembers(SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild.ID);
        }
        else
        {
            // Ids are compared with Except, so duplicates in userIds count once.
            List<string> missings = userIds.Except(GuildMembers.Select(x => x.UserId).ToList()).ToList();
            if (missings.Count == 0)
            {
                listComplete = true;
                    
            }
            else
            {
                listComplete = false;
                Events.Instance.AddListener(callback);
                FetchGuildMembers(SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild.ID);
            }
        }
    }

    /// <summary>
    /// Removes itself first so that later GuildMemberEvents, such as from a single-member fetch, do
    /// not raise the DM event again.
    /// </summary>
    private void OnRefreshFromSummary(GuildMemberEvent msg)
    {
        Events.Instance.RemoveListener<GuildMemberEvent>(OnRefreshFromSummary);
        Events.Instance.Raise(new GuildDMEvent());
    }
    
    /// <summary>
    /// The same one-shot pattern for chat messages: raised once after the member list has arrived.
    /// </summary>
    private void OnRefreshFromMessages(GuildMemberEvent msg)
    {
        Events.Instance.RemoveListener<GuildMemberEvent>(OnRefreshFromMessages);
        Events.Instance.Raise(new GuildMessageEvent());
    }
    
    /// <summary>
    /// Creation time used as the next page's offset; 0 means no paging is in progress.
    /// </summary>
    private long _messageOffset;

    /// <summary>
    /// Creation times of the oldest and newest held messages; 0 means not yet seeded.
    /// </summary>
    private long _earliestOffset;
    private long _latestOffset;

    /// <summary>
    /// The setter accepts a value only when the offset is 0 or the value is earlier. For example,
    /// from 0 setting 5000 sticks, a later 6000 is ignored, and 4000 is accepted.
    /// </summary>
    public long MessageOffset
    {
        get => _messageOffset;
        private set
        {
            if (_messageOffset == 0 || _messageOffset > value)
                _messageOffset = value;
        }
    }

    public long EarliestOffset
    {
        get { return _earliestOffset; }
    }

    private int _unreadDMCount;

    /// <summary>
    /// Every assignment raises GuildDMCountUpdateEvent, even when the value does not change.
    /// </summary>
    public int UnreadDmCount
    {
        get => _unreadDMCount;
        set
        {
            _unreadDMCount = value;
            Events.Instance.Raise(new GuildDMCountUpdateEvent());
        }
    }
    
    private void OnFetchGuildMembers(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error fetching guild members:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            // Replaces the whole list, then raises the GuildMemberEvent that one-shot listeners
            // from CheckForMissingMembers wait for.
            GuildMembers = JsonConvert.DeserializeObject<List<GuildMember>>(result.Data);
            Events.Instance.Raise(new GuildMemberEvent());
        }
    }

    private void OnFetchGuildMember(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error fetching guild member:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            var guildMember = JsonConvert.DeserializeObject<GuildMember>(result.Data);
            // Appends without checking for an existing entry with the same UserId, and needs
            // GuildMembers to be non-null.
            GuildMembers.Add(guildMember);
            Events.Instance.Raise(new GuildMemberEvent());
        }
    }

    private void OnPlayerGetGuild(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error getting user guild:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            // 204 means the player has no guild, so local guild state is cleared with events.
            if (result.StatusCode == 204) //  NO CONTENT
            {
                UnsetGuild();
            }
            else
            {
                var playerGuild = JsonConvert.DeserializeObject<PlayerGuild>(result.Data);
                SetGuild(playerGuild);
            }
        }
    }

    private void OnRefreshPlayerGuild(TransactionResult result)
    {
        if (!result.Successful)
        {
            string message = "Error getting user guild:" + result.StatusCode + " - " + result.Data;
            DebugLog.LogError(message);
            Events.Instance.Raise(new TransactionErrorEvent(message, result.StatusCode, ErrorContext.Guild));
        }
        else
        {
            // Same handling as OnPlayerGetGuild, but with events suppressed.
            if (result.StatusCode == 204) //  NO CONTENT
            {
                UnsetGuild(false);
            }
            else
            {
                var playerGuild = JsonConvert.DeserializeObject<PlayerGuild>(result.Data);
                SetGuild(playerGuild, false);
            }
        }
    }

    /// <summary>
    /// With no PlayerGuild yet, the given object is stored. Otherwise only Guild and GuildMember
    /// are copied into the existing object, so its other fields, such as Rank, are kept.
    /// </summary>
    private void SetGuild(PlayerGuild playerGuild, bool willDispatchEvent = true)
    {
        if (SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild == null)
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild = playerGuild;
        else
        {
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.Guild = playerGuild.Guild;
            SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild.GuildMember = playerGuild.GuildMember;
        }

        if (willDispatchEvent)
        {
            Events.Instance.Raise(new GuildSetEvent());

            // The event fetch is skipped in the startup scene.
            if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType != GameSceneManager.SceneType.Startup)
                FetchCurrentGuildEvent();
        }

        // Analytics are updated whether or not events are dispatched.
        AnalyticsService.Instance.SetDeviceProperty("in_guild", true);
        AnalyticsService.Instance.SetDeviceProperty("guild_id", playerGuild.Guild.ID);
        AnalyticsService.Instance.SetDeviceProperty("guild_size", playerGuild.Guild.Size);
        AnalyticsService.Instance.SetDeviceProperty("guild_language", playerGuild.Guild.LanguageCode);
        AnalyticsService.Instance.SetDeviceProperty("guild_name", playerGuild.Guild.Name);
    }

    /// <summary>
    /// Clears analytics and every cached list. Setting UnreadDmCount raises its count event even
    /// when dispatch is off. GuildEventExpiredEvent is always raised with IsGuildMember false, so a
    /// player inside an event region gets the no-guild popup.
    /// </summary>
    private void UnsetGuild(bool willDispatchEvent = true)
    {
        AnalyticsService.Instance.SetDeviceProperty("in_guild", false);
        AnalyticsService.Instance.ClearDeviceProperty("guild_id");
        AnalyticsService.Instance.ClearDeviceProperty("guild_size");
        AnalyticsService.Instance.ClearDeviceProperty("guild_score");
        AnalyticsService.Instance.ClearDeviceProperty("guild_language");
        AnalyticsService.Instance.ClearDeviceProperty("guild_rank");
        AnalyticsService.Instance.ClearDeviceProperty("guild_name");
        AnalyticsService.Instance.ClearDeviceProperty("guild_event_active");
        AnalyticsService.Instance.ClearDeviceProperty("guild_event_expires");
        AnalyticsService.Instance.ClearDeviceProperty("guild_event_id");
        AnalyticsService.Instance.ClearDeviceProperty("guild_event_region_id");
        AnalyticsService.Instance.ClearDeviceProperty("guild_event_name");
        
        SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerGuild = null;
        GuildMembers = null;
        GuildMessages = null;
        GuildDMSummaries = null;
        GuildDMs = null;
        CurrentGuildEvent = null;
        SuggestedGuild = null;
        GuildRanks = null;
        UnreadDmCount = 0;
        
        if (willDispatchEvent)
        {
            Events.Instance.Raise(new GuildUnsetEvent());
            Events.Instance.Raise(new UpdatedGuildEventListEvent());
        }

        Events.Instance.Raise(new GuildEventExpiredEvent {IsGuildMember = false});
    }

    /// <summary>
    /// Returns null for an unknown id. GuildMembers must be loaded.
    /// </summary>
    public GuildMember GetGuildMember(string id)
    {
        return GuildMembers.Find(item => item.UserId == id);
    }
    
    public void ClearMembers()
    {
        GuildMembers = null;
    }
    
    public void ClearDMs()
    {
        GuildDMs = null;
    }
    
    /// <summary>
    /// Only guild-context errors are handled. A 403 is taken to mean the player lost access, so
    /// guild membership is re-read; other codes are ignored here.
    /// </summary>
    private void OnTransactionError(TransactionErrorEvent msg)
    {
        if (msg.Context != ErrorContext.Guild)
            return;

        switch (msg.StatusCode)
        {
            case 403: // No Access - no longer in guild
                GetPlayerGuild();
                break;
        }
    }

    /// <summary>
    /// Needs an active event, since GetCurrentGuildEvent's result is dereferenced. Quests already
    /// completed or claimed are skipped. A quest counts as met when every required item balance is
    /// at least its count; for example, {"A": 3} with a balance of 2 is not met, and a quest with
    /// no requirements is reported right away.
    /// </summary>
    public void RefreshPlayerRewardsState()
    {
        string eventId = GetCurrentGuildEvent().ID;
        
        foreach (GuildEvent.EventQuest quest in GetCurrentGuildEvent().UserQuests)
        {
            if (SingletonGameObject<PlayerPersistenceManager>.Instance.HasCompletedEventQuest(eventId, quest.Id) ||
                SingletonGameObject<PlayerPersistenceManager>.Instance.HasClaimedEventQuest(eventId, quest.Id))
                continue;
            
            bool metRequirements = true;
            foreach (KeyValuePair<string, int> item in quest.Requirements.Inventory)
            {
                string itemId = item.Key;
                int itemCount = item.Value;

                if (GameStoreData.Instance.GetItemBalance(itemId) < itemCount)
                {
                    metRequirements = false;
                    break;
                }
            }

            if (metRequirements)
                SingletonGameObject<PlayerPersistenceManager>.Instance.ReportCompletedEventQuest(eventId, quest.Id);
        }
    }

    /// <summary>
    /// Raises the count of the current event's item from the guild inventory, or 0 when the item is
    /// absent. CurrentGuildEvent must be set.
    /// </summary>
    public void RefreshGuildInventory()
    {
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildInventory(result =>
        {
            if (!result.Successful)
            {
                string message = "Failed to fetch guild inventory: " + result.StatusCode + " " + result.Data;
                DebugLog.LogError(message);
                Events.Instance.Raise(new TransactionErrorEvent(message));
            }
            else
            {
                var definition = new {inventory = new Dictionary<string, int>()};
                var response = JsonConvert.DeserializeAnonymousType(result.Data, definition);

                foreach (KeyValuePair<string,int> entry in response.inventory)
                {
                    if (entry.Key == CurrentGuildEvent.ItemId)
                    {
                        Events.Instance.Raise(new GuildInventoryUpdatedEvent(entry.Value));
                        return;
                    }
                }
                
                Events.Instance.Raise(new GuildInventoryUpdatedEvent(0));
            }
        });
    }
    
    public void FetchGuildMemberEventItemCount()
    {
        // The listener is added before the raise below, so the event raised right away is still
        // caught, which sorts and ranks members. Without an event there are no scores to fetch.
        Events.Instance.AddListener<GuildMemberItemUpdatedEvent>(OnGuildMemberItemUpdatedEvent);
        if (CurrentGuildEvent == null || CurrentGuildEvent.IsOfflineEvent)
        {
            Events.Instance.Raise(new GuildMemberItemUpdatedEvent());
            return;
        }
        
        // Scores are fetched per event id. Members not present in the response keep the score they
        // had before.
        SingletonGameObject<GuildTransactionManager>.Instance.FetchGuildInventoryItem(CurrentGuildEvent.ID, result =>
        {
            if (!result.Successful)
            {
                string message = "Failed to fetch guild member item count: " + result.StatusCode + " " + result.Data;
                DebugLog.LogError(message);
                Events.Instance.Raise(new TransactionErrorEvent(message));
            }
            else
            {
                // Template for an array of entries, each with the member's user id and the item
                // quantity used as their score.
                var definition = new[] {new {guildMemberStub = new {userId = string.Empty, context = string.Empty}, quantity = int.MinValue}};
                var response = JsonConvert.DeserializeAnonymousType(result.Data, definition);

                foreach (var entry in response)
                {
                    // GuildMembers must be loaded. Entries for users who are not in the list are
                    // logged and skipped.
                    GuildMember member = GuildMembers.Find(m => m.UserId == entry.guildMemberStub.userId);

                    if (member == null)
                    {
                        DebugLog.LogWarning("Received guild member score for user not guild in guild member list");
                    }
                    else
                    {
                        member.Score = entry.quantity;
                    }
                }
                
                Events.Instance.Raise(new GuildMemberItemUpdatedEvent());
            }
        });
    }
    
    /// <summary>
    /// Removes itself so that one fetch produces one sort and one rank event.
    /// </summary>
    private void OnGuildMemberItemUpdatedEvent(GuildMemberItemUpdatedEvent msg)
    {
        Events.Instance.RemoveListener<GuildMemberItemUpdatedEvent>(OnGuildMemberItemUpdatedEvent);
        SortMembers();
        Events.Instance.Raise(new GuildMembersRankEvent());
    }

    /// <summary>
    /// Ordered by score descending, then by the role's numeric GuildRole value, then by name, then
    /// by user id, so ties always resolve the same way. Ranks are then numbered from 1; for
    /// example, scores 10, 10 and 5 give ranks 1 and 2 split by role, and 3 for the 5. Enum.Parse
    /// throws if a Role string is not a GuildRole name.
    /// </summary>
    public void SortMembers()
    {
        if (GuildMembers == null)
            return;
        
        GuildMembers = GuildMembers
                .OrderByDescending(x => x.Score)
                .ThenBy(x => (int)Enum.Parse(typeof(GuildRole), x.Role))
                .ThenBy(x => x.PlayerName)
                .ThenBy(x => x.UserId)
                .ToList();

        int i = 1;
        foreach(GuildMember m in GuildMembers)
            m.Rank = i++;
    }

    /// <summary>
    /// Returns 0 when no leaderboard is loaded or the guild is not listed.
    /// </summary>
    public int GetGuildScore(String guildID)
    {
        if (GuildRanks == null)
            return 0;
        GuildRankData entry = GuildRanks.Find(x => x.GuildID== guildID);
        
        return entry == null? 0 : entry.Score;
    }
    
    /// <summary>
    /// Rank 0 means unranked: either no leaderboard is loaded or the guild is absent from it.
    /// </summary>
    public int GetGuildRank(String guildID)
    {
        if (GuildRanks == null)
            return 0;
        
        GuildRankData entry = GuildRanks.Find(x => x.GuildID== guildID);

        return entry == null? 0 : entry.Ordinal;
    }

    private void OnGuildEventExpiredEvent(GuildEventExpiredEvent msg)
    {
        //  Player is not in an event (but could have event lives)
        if (SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion == null)
            return;
        
        //  Player is not in an event
        if (!SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentRegion.IsEvent)
            return;
        
        // IsGuildMember true means the event itself ended. False comes from UnsetGuild, where the
        // player lost the guild, and the popup's button loads the highest available map scene.
        if (msg.IsGuildMember)
            SingletonGameObject<UIManager>.Instance.OpenPopup<EventEndedPopupController>();
        else
        {
            SingletonGameObject<UIManager>.Instance.OpenPopup<ErrorPopupController>(null, true)
                .Init(ScriptLocalization.Get("No_Guild_Error"), ScriptLocalization.Get("Okay"), ()=>
                {
                    SingletonGameObject<GameSceneManager>.Instance.LoadHighestAvailableMapScene();
                });
        }
    }
}
